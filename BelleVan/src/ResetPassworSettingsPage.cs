/*
 * Connects a ResetPassworView to the Bluetooth reset-password handler of one device. Init has to
 * run before the commands do anything: it looks up the handler and subscribes to the device's
 * connection events, and Dispose removes those subscriptions. The GetHash command asks the sensor
 * for its hash, which comes back through UpdateGetHash and is pushed into the view. ResetPassword
 * sends the code carried in the view's arguments, and ResultResetPassword acts on the sensor's
 * answer.
 */
using BelleVan.Classes;
using BelleVan.MyElements;
using BelleVan.Resources.Strings;
using JalroLio;
using JalroLio.Devices;
using JalroLio.Events;
using JalroLio.InterfacesConnectHandler;
using MauiLibrary;
using static BelleVan.MyElements.ResetPassworView;

namespace BelleVan
{
    /// <summary>
    /// Password reset over Bluetooth, the counterpart of ResetPassworNfcPage: the sensor gives a
    /// hash, support answers it with a reset code, and a code the sensor accepts sets its password
    /// back to "testtest".
    /// </summary>
    public class ResetPassworSettingsPage : BaseContentPage
    {
        public Command GetHash { get; set; }
        public Command<ResetPasswordArgs> ResetPassword { get; set; }
        public IEnumerable<byte> CurrentHash { get; set; }

        private readonly ResetPassworView _resetPassworView = new ResetPassworView();
        private IResetPasswordConnectHandler? _resetPasswordConnectHandler;

        public ResetPassworSettingsPage()
        {
            Title = AGResources.StringResetPassword;
            BackgroundImageSource = "background_image.png";

            // Both commands call the handler through ?., so they do nothing until Init has set it.
            GetHash = new Command(() => _resetPasswordConnectHandler?.GetHash());
            // The value sent is e.Hash from the arguments the view passes in, not CurrentHash.
            ResetPassword = new Command<ResetPasswordArgs>(e => _resetPasswordConnectHandler?.ResetPassword(e.Hash));

            // These bindings find the page's properties by name. Renaming GetHash, ResetPassword
            // or CurrentHash breaks them silently, without a compile error.
            _resetPassworView.SetBinding(ResetPassworView.GetHashProperty, nameof(GetHash), BindingMode.OneWay);
            _resetPassworView.SetBinding(ResetPassworView.ResetPasswordProperty, nameof(ResetPassword), BindingMode.OneWay);
            _resetPassworView.SetBinding(ResetPassworView.CurrentHashProperty, nameof(CurrentHash), BindingMode.OneWay);
            _resetPassworView.Margin = new Thickness(2, 10, 2, 2);
            _resetPassworView.VerticalOptions = LayoutOptions.Start;
            _resetPassworView.BindingContext = this;
            Content = _resetPassworView;
        }

        internal override void Init(BaseDeviceBle deviceBle, IndividualSensorSettings individualSensorSettings)
        {
            base.Init(deviceBle, individualSensorSettings);
            // When GetManagerConnectEvent returns no ManagerConnectEvent, nothing is subscribed,
            // and hash or reset results never reach this page.
            _resetPasswordConnectHandler = BluetoothService.GetResetPasswordConnectHandler(deviceBle);
            if (BluetoothService.GetManagerConnectEvent(deviceBle) is ManagerConnectEvent managerConnectEvent)
            {
                managerConnectEvent.UpdateGetHash += UpdateGetHash;
                managerConnectEvent.ResultResetPassword += ResultResetPassword;
            }
        }

        private void UpdateGetHash(object? sender, UpdateGetHashEventArgs e)
        {
            byte[] hash = e.Hash;
            if (hash != null)
            {
                // CurrentHash raises no change notification: the binding context is set again.
                _resetPassworView.BindingContext = null;
                CurrentHash = hash;
                _resetPassworView.BindingContext = this;
            }
            else
            {
                // A null hash only triggers a generic error alert; CurrentHash keeps its previous
                // value.
                ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringError);
            }
        }

        private void ResultResetPassword(object? sender, ResultResetPasswordEventArgs args)
        {
            PrineraConsts.ELoaderCmd e = args.ELoaderCmd;
            if (e == PrineraConsts.ELoaderCmd.lcOk)
            {
                // The stored password is changed to match the sensor and saved under the device
                // name, so later writes that use these settings send the new password.
                _individualSensorSettings.password = "testtest";
                SettingsClass.SaveIndividualSensorSettings(_deviceBle.NameLLS, _individualSensorSettings);
                // The page is popped from the callback handed to the alert, not straight after
                // saving.
                ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringPasswordSuccessfullyReset, string.Empty, new Action(() =>
                {
                    Navigation.PopAsync();
                }));
            }
            else
            {
                // For any other status, the alert shows the enum name and the status is logged;
                // the page stays open and the saved settings are not changed.
                ManagerUserDialogs.UserDialogsInstanceAlert(e.ToString(), AGResources.StringError);
                App.LoggingService.Error($"ResultResetPassword: {e}");
            }
        }

        public override void Dispose()
        {
            if (!_disposable)
            {
                base.Dispose();
                // The handlers are removed from the manager of the same device that Init
                // subscribed to, so the page stops getting hash and reset results once disposed.
                if (BluetoothService.GetManagerConnectEvent(_deviceBle) is ManagerConnectEvent managerConnectEvent)
                {
                    managerConnectEvent.UpdateGetHash -= UpdateGetHash;
                    managerConnectEvent.ResultResetPassword -= ResultResetPassword;
                }
            }
        }
    }
}
