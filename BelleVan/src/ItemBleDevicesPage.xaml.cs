/*
 * Drives the detail page for one Bluetooth sensor: it connects to the device, keeps a two-page
 * carousel (a main page and a configuration page) matched to the reported firmware prefix, and
 * shows or hides a loading overlay as connection and write state changes. Init stores the device,
 * loads its saved settings, builds the carousel, starts the connection with InitForm as the
 * callback and subscribes to password, write-result and RSSI events that Dispose later detaches.
 * Password handling runs through prompts, writes and write results, and saved settings are updated
 * along the way. Reaching the settings menu depends on a successful password step.
 */
using BelleVan.Classes;
using BelleVan.Pages.CommonConfig;
using BelleVan.ViewModels.CarouselView;
using BelleVan.ViewModels.Classes;
using MauiLibrary;
using JalroLio;
using JalroLio.Devices;
using JalroLio.Events;
using System.Collections.ObjectModel;
using PrineraConsts;

namespace BelleVan;

public partial class ItemBleDevicesPage : BaseContentPage, IIBDActionsPage
{
    public ObservableCollection<CarouselViewIndexPage> CarouselViewPages { get; set; }

    /// <summary>
    /// Set on the first connected callback and cleared on the first disconnected one, so connect
    /// and disconnect are each logged once per transition rather than on every data packet.
    /// </summary>
    private bool _isConnectLog;
    /// <summary>
    /// Starts from the device's stored error and is only refreshed from non-configuration packets,
    /// so a configuration response keeps the last measured error for display.
    /// </summary>
    private sbyte _deviceError;

    private ItemBleMain _itemBleMain;
    private ItemBleConfiguration _itemBleConfiguration;

    public ItemBleDevicesPage()
	{
		InitializeComponent();

        _isConnect = false;

        // Placeholder pages with an unknown prefix and no settings or device; SetCarouselView
        // later swaps in pages built for the real firmware.
        _itemBleMain = ItemBleMain.FromPrefixFw(this, TypePrefixFw.IUnknown, null, null);
        _itemBleConfiguration = new ItemBleConfiguration(this, TypePrefixFw.IUnknown, null);

        CarouselViewPages = new ObservableCollection<CarouselViewIndexPage>()
        {
            _itemBleMain,
            _itemBleConfiguration
        };

        carouselView.BindingContext = this;

        // The overlay starts visible with the connecting text until the first configuration
        // response hides it.
        vwLoading.SetActivityIndicator(BelleVan.Resources.Strings.AGResources.StringConnectToPRINERA, TypeActivityIndicator.CLASSIC);
    }

    public override void Dispose()
    {
        // The flag makes repeated Dispose calls do nothing after the first.
        if (!_disposable)
        {
            _disposable = true;
            ClearChildPage();
            // Detaches the same three handlers Init attached, so a closed page no longer reacts to
            // events from the device's connection manager.
            if (BluetoothService.GetManagerConnectEvent(_deviceBle) is ManagerConnectEvent managerConnectEvent)
            {
                managerConnectEvent.ErrorPasswordConfig -= ErrorPasswordConfig;
                managerConnectEvent.ResultWriteConfig -= ResultWriteSettings;
                managerConnectEvent.UpdateRssiBle -= UpdateRssiBle;
            }
        }
    }

    internal void Init(BaseDeviceBle deviceBle)
    {
        _deviceBle = deviceBle;

        _deviceError = deviceBle.Error;

        Title = deviceBle.NameLLS;

        // Must run before SetCarouselView, which passes these settings into the new carousel
        // pages.
        _individualSensorSettings = SettingsClass.GetIndividualSensorSettings(deviceBle.NameLLS);

        SetCarouselView(deviceBle.TypeDeviceBle);

        // InitForm is the callback for connection state and received parameters, handling both
        // connected and disconnected states.
        BluetoothService.ConnectToDevice(deviceBle, InitForm);

        if (BluetoothService.GetManagerConnectEvent(deviceBle) is ManagerConnectEvent managerConnectEvent)
        {
            managerConnectEvent.ErrorPasswordConfig += ErrorPasswordConfig;
            managerConnectEvent.ResultWriteConfig += ResultWriteSettings;
            managerConnectEvent.UpdateRssiBle += UpdateRssiBle;
        }
    }

    /// <summary>
    /// Each call either updates the pages from received data when connected, or shows the
    /// connecting overlay again when the link is lost.
    /// </summary>
    private void InitForm(bool IsConnect, DeviceBaseParam deviceBaseParam)
    {
        _isConnect = IsConnect;

        if (IsConnect)
        {
            if (!_isConnectLog)
            {
                _isConnectLog = true;
                App.LoggingService.Info($"ItemBle Connect-True: {_deviceBle.NameLLS}");
            }
            if (deviceBaseParam is not null)
            {
                if (deviceBaseParam.IsParsContainsVersion)
                {
                    _individualSensorSettings.InitDeviceHardwareInfo(deviceBaseParam);

                    // Rebuilds the carousel only when the firmware reports a prefix different from
                    // the one the pages were built with, for example when the device type guessed
                    // in Init differs from the reported firmware.
                    if (_itemBleMain.PrefixFw != deviceBaseParam.prefixFW)
                    {
                        SetCarouselView(deviceBaseParam.prefixFW);
                    }

                    _itemBleMain.SetDeviceVersion();

                    App.LoggingService.Info($"ItemBle Connect-True: {_deviceBle.NameLLS}, version FW: {deviceBaseParam.GetStringNumberFW()}");
                    App.LoggingService.Info(PRINERAConfigConst.BytesToHexString(deviceBaseParam.RawDataFw));
                }

                // A configuration response hides the overlay and feeds the configuration page; any
                // other packet is treated as measurement data for the error code.
                if (deviceBaseParam.IsConfigRequest)
                {
                    vwLoading.IsVisible = false;
                    if (deviceBaseParam.NeedUpdateParsContains((byte)EParamCommonWrite.GetSetPin))
                    {
                        try
                        {
                            string PIN = deviceBaseParam.GetStringBtPin();
                            // The PIN is stored and saved only when the device reports a non-empty
                            // PIN that differs from the saved one, which avoids a save on every
                            // configuration response.
                            if (!string.IsNullOrEmpty(PIN) && _individualSensorSettings.pin != PIN)
                            {
                                _individualSensorSettings.pin = PIN;
                                BluetoothService.SetPin(_deviceBle.NameLLS, PIN);
                                SettingsClass.SaveIndividualSensorSettings(_deviceBle.NameLLS, _individualSensorSettings);
                            }
                        }
                        catch
                        {
                        }
                    }

                    _itemBleConfiguration.CallConfigurationReceived(deviceBaseParam);
                }
                else
                {
                    _deviceError = _itemBleMain.GetDeviceError(deviceBaseParam);
                }

                _itemBleMain.SetMeasuringParam(deviceBaseParam);

                // The main page info is refreshed only while this page is showing; measuring
                // parameters above are updated regardless.
                if (_isAppearing)
                {
                    _itemBleMain.SetInfo(deviceBaseParam, _deviceError);
                }
            }
        }
        else
        {
            if (_isConnectLog)
            {
                _isConnectLog = false;
                App.LoggingService.Info($"ItemBle Connect-False: {_deviceBle.NameLLS}");
            }

            vwLoading.SetActivityIndicator(BelleVan.Resources.Strings.AGResources.StringConnectToPRINERA, TypeActivityIndicator.CLASSIC);
            vwLoading.IsVisible = true;
        }
    }

    /// <summary>
    /// Opens at most one settings page at a time; the firmware checks run in order and the first
    /// match picks the page, with the generic menu as the fallback.
    /// </summary>
    private void CallConfig()
    {
        if (_childPage is null)
        {
            if (_individualSensorSettings.CheckFW(TypePrefixFw.LSWL))
            {
                _childPage = new MenuSettingsLswlPage();
            }
            else if (_individualSensorSettings.CheckFW(TypePrefixFw.AMWL))
            {
                _childPage = new MenuSettingsAmwlPage();
            }
            else if (_individualSensorSettings.CheckFW(TypePrefixFw.MKWL))
            {
                _childPage = new MenuSettingsMkwlPage();
            }
            else if (_individualSensorSettings.CheckFW(TypePrefixFw.RDWL))
            {
                _childPage = new MenuSettingsRdwlPage();
            }
            else
            {
                _childPage = new MenuSettingsPage();
            }
            _childPage.Init(_deviceBle, _individualSensorSettings);
            NavigationPushAsync(_childPage);
        }
    }

    private void UpdateIndicatorVisible()
    {
        vwLoading.SetActivityIndicator(BelleVan.Resources.Strings.AGResources.StringUpdate, TypeActivityIndicator.CLASSIC);
        vwLoading.IsVisible = true;
    }

    public void SavingIndicatorVisible()
    {
        vwLoading.SetActivityIndicator(BelleVan.Resources.Strings.AGResources.StringSavingParameters, TypeActivityIndicator.CLASSIC);
        vwLoading.IsVisible = true;
    }

    /// <summary>
    /// Acts only while the page is showing and connected. Depending on the result and the current
    /// password value, it either asks for a new password, records the accepted password, or asks
    /// for the password again.
    /// </summary>
    private void ErrorPasswordConfig(object sender, ResultWriteEventArgs e)
    {
        if (_isAppearing && _isConnect)
        {
            vwLoading.IsVisible = false;

            DialogPasswordParam dialogPasswordParam = new()
            {
                OkText = BelleVan.Resources.Strings.AGResources.StringOK,
                CancelText = BelleVan.Resources.Strings.AGResources.StringCancel,
                Text = string.Empty,
                ForgotPassword = string.Empty,
                ShowPassword = SettingsClass.GetShowDialogPassword(),
                MaxLength = 8,
            };

            if (e.IsSuccess)
            {
                DeviceBaseParam deviceBaseParam = e.LastDeviceBaseParam;

                // A confirmed password equal to the reserved default value must be replaced before
                // configuration: the new one is checked against the serial number and written with
                // the reset request.
                if (deviceBaseParam.CurrentPass == "testtest")
                {
                    dialogPasswordParam.Title = BelleVan.Resources.Strings.AGResources.StringChangePassword;
                    ManagerUserDialogs.GetPromptConfigPassword(dialogPasswordParam, new Action<bool, string>((Ok, str_password) =>
                    {
                        if (Ok)
                        {
                            ResultCheckPasswordParam resultCheckPasswordParam = PrineraUtility.CheckValidPasswordParam(str_password, _deviceBle.SerialNumber);
                            if (resultCheckPasswordParam.IsOk)
                            {
                                SavingIndicatorVisible();
                                DeviceBaseParam writeParam = _itemBleMain.ResetNullPassword(str_password, deviceBaseParam);
                                BluetoothService.WriteParam(_deviceBle, writeParam);
                            }
                            else
                            {
                                ManagerUserDialogs.UserDialogsInstanceAlert(resultCheckPasswordParam.ErrorMessage, BelleVan.Resources.Strings.AGResources.StringError);
                            }
                        }
                    }), null, ChangeShowPassword);
                }
                else
                {
                    // The accepted password is remembered for this sensor; the settings menu opens
                    // right away only when no other parameter write is pending.
                    _individualSensorSettings.password = deviceBaseParam.CurrentPass;
                    SettingsClass.SaveIndividualSensorSettings(_deviceBle.NameLLS, _individualSensorSettings);
                    if (deviceBaseParam.NeedUpdateEmpty())
                    {
                        CallConfig();
                    }
                }
            }
            else
            {
                // The toast is suppressed when the rejected password was the default value, so
                // first use shows only the prompt; the stored password is then reset to the
                // default.
                if (e.LastDeviceBaseParam.CurrentPass != "testtest")
                {
                    PrineraUtility.ShowToast(BelleVan.Resources.Strings.AGResources.StringInvalidPassword);
                }
                _individualSensorSettings.password = "testtest";
                SettingsClass.SaveIndividualSensorSettings(_deviceBle.NameLLS, _individualSensorSettings);

                dialogPasswordParam.Title = BelleVan.Resources.Strings.AGResources.StringEnterSensorPassword;

                ManagerUserDialogs.GetPromptConfigPassword(dialogPasswordParam, new Action<bool, string>((Ok, str_password) =>
                {
                    if (Ok)
                    {
                        // Entries under 8 characters are rejected before any write, for example a
                        // 7-character password shows the short-password alert and the prompt
                        // closes without sending anything.
                        if (string.IsNullOrEmpty(str_password) || str_password.Length < 8)
                        {
                            ManagerUserDialogs.UserDialogsInstanceAlert(BelleVan.Resources.Strings.AGResources.StringShortPassword, BelleVan.Resources.Strings.AGResources.StringError);
                            return;
                        }
                        else if (str_password == "testtest")
                        {
                            ManagerUserDialogs.UserDialogsInstanceAlert(BelleVan.Resources.Strings.AGResources.StringTesttestPasswordCannotBeUsed, BelleVan.Resources.Strings.AGResources.StringError);
                            return;
                        }
                        UpdateIndicatorVisible();
                        // The entered password is written as a check request built from the last
                        // received parameters; the outcome comes back through the subscribed
                        // device events.
                        DeviceBaseParam writeParam = _itemBleMain.CheckPass(str_password, e.LastDeviceBaseParam);
                        BluetoothService.WriteParam(_deviceBle, writeParam);
                    }
                }), null, ChangeShowPassword);
            }
        }
    }

    private void ResultWriteSettings(object sender, ResultWriteEventArgs e)
    {
        if (_isAppearing && _isConnect)
        {
            vwLoading.IsVisible = false;

            DeviceBaseParam deviceBaseParam = e.LastDeviceBaseParam;
            // A write that includes the password is reported as a password change. On success, the new
            // password is saved.
            if (deviceBaseParam.NeedUpdateContains((byte)EParamCommonWrite.GetSetPass))
            {
                if (e.IsSuccess)
                {
                    try
                    {
                        _individualSensorSettings.password = deviceBaseParam.NewPassStr;
                        SettingsClass.SaveIndividualSensorSettings(_deviceBle.NameLLS, _individualSensorSettings);
                    }
                    catch (Exception ex)
                    {
                        ManagerUserDialogs.UserDialogsInstanceAlert(ex.Message, BelleVan.Resources.Strings.AGResources.StringErrorSettingPassword);
                    }
                }
                else
                {
                    ManagerUserDialogs.UserDialogsInstanceAlert(BelleVan.Resources.Strings.AGResources.StringErrorSettingPassword, BelleVan.Resources.Strings.AGResources.StringError);
                }
            }
            else
            {
                // Writes that do not include the password report plain success or failure under
                // the saving-parameters title.
                ManagerUserDialogs.UserDialogsInstanceAlert(e.IsSuccess ? BelleVan.Resources.Strings.AGResources.StringSettingsHaveBeenSaved : BelleVan.Resources.Strings.AGResources.StringAnErrorOccuredWhenSavingSettings, BelleVan.Resources.Strings.AGResources.StringSavingParameters);
            }

            // Settings open only after a successful write whose sole pending item was the password.
            if (deviceBaseParam.NeedUpdateContainsOnly((byte)EParamCommonWrite.GetSetPass) && e.IsSuccess)
            {
                CallConfig();
            }
        }
    }

    /// <summary>
    /// RSSI updates are dropped while the page is not showing.
    /// </summary>
    private void UpdateRssiBle(object sender, UpdateRssiBleEventArgs e)
    {
        if (_isAppearing)
        {
            _itemBleMain.UpdateRssi(e.Rssi);
        }
    }

    /// <summary>
    /// Replaces carousel entries by index, which relies on the collection holding exactly the main
    /// page at 0 and the configuration page at 1 as built in the constructor.
    /// </summary>
    private void SetCarouselView(TypePrefixFw prefixFw)
    {
        _itemBleMain = ItemBleMain.FromPrefixFw(this, prefixFw, _individualSensorSettings, _deviceBle);
        _itemBleConfiguration = new ItemBleConfiguration(this, prefixFw, _individualSensorSettings);
        CarouselViewPages[0] = _itemBleMain;
        CarouselViewPages[1] = _itemBleConfiguration;
    }

    public void CheckPassword()
    {
        // Skipped while the overlay is visible so a new password check is not sent while another
        // operation is already shown as in progress.
        if(_isConnect && !vwLoading.IsVisible)
        {
            UpdateIndicatorVisible();
            BluetoothService.WriteParam(_deviceBle, DeviceBaseParam.OnlyCheckPass(_individualSensorSettings.password));
        }
    }

    private void ChangeShowPassword(bool show)
    {
        SettingsClass.SaveShowDialogPassword(show);
    }

    /// <summary>
    /// The supported flag comes from the caller; the reset page is opened only if no other child
    /// page is already open, otherwise an unsupported-firmware alert is shown.
    /// </summary>
    public void ResetPassword(bool supported)
    {
        if(supported)
        {
            if(_childPage is null)
            {
                _childPage = new ResetPassworSettingsPage();
                _childPage.Init(_deviceBle, _individualSensorSettings);
                NavigationPushAsync(_childPage);
            }
        }
        else
        {
            ManagerUserDialogs.UserDialogsInstanceAlert(BelleVan.Resources.Strings.AGResources.StringNotSupportedCurrentFirmware, BelleVan.Resources.Strings.AGResources.StringError);
        }
    }
}
