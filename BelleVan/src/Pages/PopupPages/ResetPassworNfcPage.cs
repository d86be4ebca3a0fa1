/*
 * Hosts an NFC password-reset popup, which shows a ResetPassworView bound to this popup's commands
 * and hash above a cancel button, centred between fixed side gutters. The view's commands pass the
 * work to NfcGaltevioService, which requests the sensor's hash or sends a reset, and the results
 * come back later through ManagerNfcEvent events. Init must be called after construction to store
 * the serial name and settings and to subscribe to those events, and Dispose removes the
 * subscriptions. After a successful reset, the settings are saved under the serial name, and the
 * popup closes once the alert is dismissed.
 */
using BelleVan.Classes;
using BelleVan.MyElements;
using BelleVan.Resources.Strings;
using CommunityToolkit.Maui.Views;
using MauiLibrary;
using MauiLibraryNfc.CoreGaltevio;
using JalroLio;
using static BelleVan.MyElements.ResetPassworView;

namespace BelleVan.Pages.PopupPages
{
    public class ResetPassworNfcPage : Popup, IDisposable
    {
        private bool _disposable;
        private string _serialNameNfc;

        private IndividualSensorSettings _individualSensorSettings;
        public Command GetHash { get; set; }
        public Command<ResetPasswordArgs> ResetPassword { get; set; }
        public IEnumerable<byte> CurrentHash { get; set; }
        readonly ResetPassworView _resetPassworView = new ResetPassworView();
        /// <summary>
        /// Obtained once per popup when the field is initialised. Init and Dispose both use it to
        /// attach and detach the result handlers.
        /// </summary>
        private readonly ManagerNfcEvent? _managerNfcEvent = NfcGaltevioService.GetManagerEvent();

        public ResetPassworNfcPage()
        {
            // Only starts the hash request. The hash itself arrives later in
            // ManagerNfcEvent_UpdateGetHash.
            GetHash = new Command(() =>
            {
                NfcGaltevioService.GetHash();
            });
            // The hash is taken from the arguments the view supplies, not from CurrentHash. The
            // outcome arrives in ManagerNfcEvent_ResultResetPassword.
            ResetPassword = new Command<ResetPasswordArgs>((e) =>
            {
                NfcGaltevioService.ResetPassword(e.Hash);
            });

            // These bindings refer to property names on this popup, and they resolve only after
            // the view's BindingContext is set to this near the end of the constructor.
            _resetPassworView.SetBinding(ResetPassworView.GetHashProperty, nameof(GetHash));
            _resetPassworView.SetBinding(ResetPassworView.ResetPasswordProperty, nameof(ResetPassword));
            _resetPassworView.SetBinding(ResetPassworView.CurrentHashProperty, nameof(CurrentHash));

            _resetPassworView.Margin = new Thickness(2);
            _resetPassworView.HorizontalOptions = new LayoutOptions(LayoutAlignment.Fill, true);
            AnimatedButton ClosePopupButton = new AnimatedButton()
            {
                TextButton = AGResources.StringCancel.ToUpper(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = (double)Application.Current.Resources["ButtonFontSize"],
                HeightRequest = 40
            };
            // CloseAsync is not awaited, so the callback returns before the popup has finished
            // closing.
            ClosePopupButton.callback = new Action(() =>
            {
                CloseAsync();
            });
            Grid grid = new Grid
            {
                Padding = new Thickness(5, 12, 5, 5),
                ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition{ Width = new GridLength(1,GridUnitType.Star) },
                },
                RowDefinitions = new RowDefinitionCollection()
                {
                    new RowDefinition{ Height = new GridLength(0, GridUnitType.Auto)}
                },
            };
            grid.Add(ClosePopupButton, 0, 0);

            Thickness thickness = new Thickness(20, 30);
            var stackLayout = new StackLayout()
            {
                Spacing = 0,
                BackgroundColor = (Color)Application.Current.Resources["BarBackgroundColor"],
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = new LayoutOptions(LayoutAlignment.Fill, true),
                Children =
                {
                    _resetPassworView,
                    grid
                }
            };

            // Each side column is thickness.HorizontalThickness wide, which is 20 + 20 = 40, so
            // the content fills the star column between two 40-unit gutters.
            var Grid2 = new Grid
            {
                BackgroundColor = Colors.Transparent,
                HorizontalOptions = new LayoutOptions(LayoutAlignment.Fill, true),
                VerticalOptions = LayoutOptions.Center,
                ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition{ Width = new GridLength(thickness.HorizontalThickness,GridUnitType.Absolute) },
                    new ColumnDefinition{ Width = new GridLength(1,GridUnitType.Star) },
                    new ColumnDefinition{ Width = new GridLength(thickness.HorizontalThickness,GridUnitType.Absolute) }
                },
                RowDefinitions = new RowDefinitionCollection()
                {
                    new RowDefinition{ Height = new GridLength(0, GridUnitType.Auto)}
                },
            };
            Grid2.Add(stackLayout, 1, 0);
            Content = Grid2;
            Color = Colors.Transparent;
            HorizontalOptions = Microsoft.Maui.Primitives.LayoutAlignment.Start;
            _resetPassworView.BindingContext = this;
            // Tapping outside is disabled, so the popup closes only through the cancel button or
            // the success alert's action.
            CanBeDismissedByTappingOutsideOfPopup = false;
        }

        /// <summary>
        /// Call this once per instance, before any NFC command runs. A second call would subscribe
        /// each handler again, and every result would then be handled twice.
        /// </summary>
        internal void Init(string serialNameNfc, IndividualSensorSettings individualSensorSettings)
        {
            this._serialNameNfc = serialNameNfc;
            this._individualSensorSettings = individualSensorSettings;
            _managerNfcEvent.UpdateGetHash += ManagerNfcEvent_UpdateGetHash;
            _managerNfcEvent.ResultResetPassword += ManagerNfcEvent_ResultResetPassword;
        }
        private void ManagerNfcEvent_ResultResetPassword(object sender, PrineraConsts.ELoaderCmd e)
        {
            // Any code other than lcOk is treated as a failure and leaves the stored settings
            // untouched.
            if (e == PrineraConsts.ELoaderCmd.lcOk)
            {
                _individualSensorSettings!.password = "testtest";
                SettingsClass.SaveIndividualSensorSettings(_serialNameNfc, _individualSensorSettings);
                // Closing happens in the alert's callback, so the popup stays open until the user
                // acknowledges the success message.
                ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringPasswordSuccessfullyReset, string.Empty, new Action(() =>
                {
                    CloseAsync();
                }));
            }
            else
            {
                // The enum name itself is used as the message, with the error string as the title,
                // and the same text is logged.
                ManagerUserDialogs.UserDialogsInstanceAlert(e.ToString(), AGResources.StringError);
                App.LoggingService.Error($"ResultResetPassword: {e.ToString()}");
            }
        }

        private void ManagerNfcEvent_UpdateGetHash(object sender, byte[] e)
        {
            if (e != null)
            {
                // CurrentHash raises no change notification, so clearing and restoring the context
                // forces the view to re-read the bound properties and pick up the new hash.
                _resetPassworView.BindingContext = null;
                CurrentHash = e;
                _resetPassworView.BindingContext = this;
            }
            else
            {
                ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringError);
            }
        }

        public void Dispose()
        {
            // The flag makes repeated Dispose calls no-ops, so the handlers are removed only once.
            if (!_disposable)
            {
                _disposable = true;
                _managerNfcEvent.UpdateGetHash -= ManagerNfcEvent_UpdateGetHash;
                _managerNfcEvent.ResultResetPassword -= ManagerNfcEvent_ResultResetPassword;
            }
        }
    }
}
