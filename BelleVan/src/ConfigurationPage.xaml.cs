/*
 * Shows a sensor's configuration as a list and writes edited settings back to the device over
 * Bluetooth. Init chooses a configuration model from the firmware prefix, binds it to the list,
 * subscribes to three connection events and requests a read. UpdateConfigForm then fills the model
 * when the device is connected, or shows a reconnect indicator when it is not. The write button
 * asks the model for parameters and sends them with the stored password. The loading overlay stays
 * until ResultWriteSettings reports the outcome and saves any changed password or PIN. Tapping an
 * item pushes an edit page supplied by the model, and Dispose removes the handlers added in Init.
 */
using BelleVan.Classes;
using BelleVan.Resources.Strings;
using BelleVan.ViewModels.Configurations;
using MauiLibrary;
using JalroLio;
using JalroLio.Devices;
using JalroLio.Events;
using JalroLioPages;
using PrineraConsts;

namespace BelleVan;

public partial class ConfigurationPage : BaseContentPage
{
    private LsConfigurationBase _lsConfiguration;



	public ConfigurationPage()
    {
        InitializeComponent();
        abWriteSettings.TextButton = AGResources.StringWriteSettings.ToUpper();
        // Write validates the edited values. On success, the parameters are sent with their
        // NeedUpdate flag and the stored password, and the overlay stays until a result event
        // hides it. On failure, the model's error message is shown.
        abWriteSettings.callback = () =>
        {
            DeviceBaseParamForWrite dbpfw = _lsConfiguration.Write();
            if (dbpfw.IsOk)
            {
                DeviceBaseParam deviceBaseParam = dbpfw.DeviceBaseParam;
                BluetoothService.WriteParam(_deviceBle, deviceBaseParam.GetToWrite(true, deviceBaseParam.NeedUpdate, _individualSensorSettings.password));
                vwLoading.SetActivityIndicator(AGResources.StringSavingParameters);
                vwLoading.IsVisible = true;
            }
            else
            {
                ManagerUserDialogs.UserDialogsInstanceAlert(dbpfw.ErrorMessage, AGResources.StringError);
            }
        };
        // The page starts as disconnected, so the result handlers ignore events until
        // UpdateConfigForm reports a connection.
        _isConnect = false;
    }


    /// <summary>
    /// Must run before the page is shown: it picks the configuration model by firmware prefix
    /// (unknown prefixes use PRINERA), subscribes to connection events and starts reading the config.
    /// </summary>
    internal override void Init(BaseDeviceBle deviceBle, IndividualSensorSettings individualSensorSettings)
    {
        base.Init(deviceBle, individualSensorSettings);
        switch (individualSensorSettings.prefixFW)
        {
            case TypePrefixFw.AMWL:
                _lsConfiguration = new AMWLConfiguration(individualSensorSettings);
                break;
            case TypePrefixFw.LSWL:
                _lsConfiguration = new LSWLConfiguration(individualSensorSettings);
                break;
            case TypePrefixFw.AGLS:
                _lsConfiguration = new AGLSConfiguration(individualSensorSettings);
                break;
            case TypePrefixFw.MKWL:
                _lsConfiguration = new MKWLConfiguration(individualSensorSettings);
                break;
            case TypePrefixFw.RDWL:
                _lsConfiguration = new RDWLConfiguration(individualSensorSettings);
                break;
            default:
                _lsConfiguration = new PRINERAConfiguration(individualSensorSettings);
                break;
        }
        // The list is bound before the read starts, so later model updates appear in it.
        listView.BindingContext = _lsConfiguration;
        vwLoading.SetActivityIndicator(AGResources.StringUpdate);
        vwLoading.IsVisible = true;
        // Handlers are attached only when the service returns a manager for this device; Dispose
        // detaches the same three.
        ManagerConnectEvent? managerConnectEvent = BluetoothService.GetManagerConnectEvent(deviceBle);
        if (managerConnectEvent != null)
        {
            managerConnectEvent.ErrorPasswordConfig += ErrorPasswordConfig;
            managerConnectEvent.ResultWriteConfig += ResultWriteSettings;
            managerConnectEvent.UpdateFormConfig += UpdateConfigForm;
        }
        BluetoothService.ReadConfig(deviceBle);
    }


    private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        // Clearing the selection lets the same row be tapped again.
        listView.SelectedItem = null;
        // A recorded edit page blocks further pushes until ClearChildPage drops it when this page
        // reappears. The model may return null for a row, and then nothing is pushed.
        if (_childEditPage == null)
        {
            if (e.Item is ConfigurationCellItem cellItem)
            {
                _childEditPage = _lsConfiguration.ItemTapped(cellItem, _deviceBle);
                if (_childEditPage != null)
                {
                    NavigationPushAsync(_childEditPage);
                }
            }
        }
    }


    private void ErrorPasswordConfig(object sender, ResultWriteEventArgs e)
    {
        // Only a failed password check received while connected hides the overlay and alerts the
        // user.
        if (_isConnect && !e.IsSuccess)
        {
            vwLoading.IsVisible = false;
            ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringInvalidPassword, AGResources.StringError);
        }
    }


    private void ResultWriteSettings(object sender, ResultWriteEventArgs e)
    {
        if (_isConnect)
        {
            if (e.IsSuccess)
            {
                DeviceBaseParam lastDeviceBaseParam = e.LastDeviceBaseParam;
                bool needSave = false;
                // Either change marks the settings for saving, and they are saved once even if
                // both changed. A new PIN is also passed to BluetoothService.
                if (_individualSensorSettings.SetNewPassword(lastDeviceBaseParam)) needSave = true;
                if (_individualSensorSettings.SetNewPin(lastDeviceBaseParam))
                {
                    needSave = true;
                    BluetoothService.SetPin(_deviceBle.NameLLS, _individualSensorSettings.pin);
                }
                if (needSave) SettingsClass.SaveIndividualSensorSettings(_deviceBle.NameLLS, _individualSensorSettings);
            }
            // The alert is shown for both success and failure before the overlay is hidden.
            ManagerUserDialogs.UserDialogsInstanceAlert(e.IsSuccess ? AGResources.StringSettingsHaveBeenSaved : AGResources.StringAnErrorOccuredWhenSavingSettings, AGResources.StringSavingParameters);
            vwLoading.IsVisible = false;
        }
    }
    
    
    private void UpdateConfigForm(object sender, UpdateConnectEventArgs e)
    {
        // The connection state is forwarded to any open edit page before this page reacts to it.
        _isConnect = e.IsConnect;
        _childEditPage?.UpdateConnect(_isConnect);
        if (_isConnect)
        {
            vwLoading.IsVisible = false;
            _lsConfiguration.Update(e.DeviceBaseParam);
        }
        else
        {
            vwLoading.IsVisible = true;
            vwLoading.SetActivityIndicator(AGResources.StringConnectToPRINERA);
        }
    }


    public override void Dispose()
    {
        // This repeats the base guard and child cleanup instead of calling base.Dispose, and then
        // detaches the event handlers.
        if (!_disposable)
        {
            _disposable = true;
            ClearChildPage();
            ManagerConnectEvent? managerConnectEvent = BluetoothService.GetManagerConnectEvent(base._deviceBle);
            if (managerConnectEvent != null)
            {
                managerConnectEvent.ErrorPasswordConfig -= ErrorPasswordConfig;
                managerConnectEvent.ResultWriteConfig -= ResultWriteSettings;
                managerConnectEvent.UpdateFormConfig -= UpdateConfigForm;
            }
        }
    }
}
