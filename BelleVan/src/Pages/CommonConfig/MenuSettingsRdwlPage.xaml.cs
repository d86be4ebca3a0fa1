/*
 * A settings menu page whose constructor labels five buttons and wires each one to push a child
 * page: configuration, firmware update selector, markers configuration, and two sensor
 * configuration pages, each initialised with the current device, its settings and a firmware
 * prefix. Init runs the base setup, then subscribes to the device's connection-change event, so
 * the loading view hides while connected and shows a connect message otherwise. Dispose clears
 * child pages and unsubscribes.
 */
using BelleVan.Pages.ReceiverPages;
using BelleVan.Resources.Strings;

using MauiLibrary;

using JalroLio;
using JalroLio.Devices;
using JalroLio.Events;

using PrineraConsts;


namespace BelleVan.Pages.CommonConfig;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MenuSettingsRdwlPage : BaseContentPage
{
  public MenuSettingsRdwlPage()
  {

    InitializeComponent();

    bConfiguration.TextButton = AGResources.StringConfiguration.ToUpper();
    bUpdateFw.TextButton = AGResources.StringUpdatingFirmware.ToUpper();

    bConfiguration.callback = () =>
    {
      NavigationPushAsync<ConfigurationPage>();
    };

    // Shared prefix for the three per-type buttons; each label appends the device type name
    // derived from its firmware prefix.
    string begStr = AGResourcesTkrd.StringDeviceSettingsFor.ToUpper();
    var lswl = DeviceBaseParam.TypeDeviceFromPrefix(TypePrefixFw.LSWL);
    bListLswl.TextButton = $"{begStr} {lswl}";
    bListLswl.callback = () =>
    {
      // The device and settings fields are read at tap time, not at construction, so they carry
      // whatever Init stored.
      NavigationPushAsync<ReceiverSensorsConfigurationPage>(sender =>
      {
        sender.Init(_deviceBle, _individualSensorSettings, TypePrefixFw.LSWL);
      });
    };
    var amwl = DeviceBaseParam.TypeDeviceFromPrefix(TypePrefixFw.AMWL);
    bListAmwl.TextButton = $"{begStr} {amwl}";
    bListAmwl.callback = () =>
    {
      NavigationPushAsync<ReceiverSensorsConfigurationPage>(sender =>
      {
        sender.Init(_deviceBle, _individualSensorSettings, TypePrefixFw.AMWL);
      });
    };
    bListMkwl.TextButton = $"{begStr} {DeviceBaseParam.TypeDeviceFromPrefix(TypePrefixFw.MKWL)}";
    bListMkwl.callback = () =>
    {
      NavigationPushAsync<ReceiverMarkersConfigurationPage>();
    };
    bUpdateFw.callback = () =>
    {
      NavigationPushAsync<UpdateFwSelectorPage>();
    };
  }

  internal override void Init
  (
      BaseDeviceBle deviceBle,
      IndividualSensorSettings individualSensorSettings
  )
  {
    base.Init(deviceBle, individualSensorSettings);

    // If no manager is found for this device, no connection updates arrive and the loading view
    // keeps its current state.
    var _managerConnectEvent = BluetoothService.GetManagerConnectEvent(deviceBle);

    if (_managerConnectEvent != null)
    {
      _managerConnectEvent.UpdateFormConfig += UpdateConfigForm;
    }

  }
  private void UpdateConfigForm(object? sender, UpdateConnectEventArgs e)
  {
    _isConnect = e.IsConnect;

    if (_isConnect == true)
    {
      vwLoading.IsVisible = false;
    }
    else
    {
      // While disconnected, the loading view stays visible until a later event reports a
      // connection.
      vwLoading.SetActivityIndicator(AGResources.StringConnectToPRINERA, TypeActivityIndicator.StatusClose);
      vwLoading.IsVisible = true;
    }

  }

  public override void Dispose()
  {
    if (!_disposable)
    {
      // Setting the flag first turns repeated Dispose calls into no-ops.
      _disposable = true;

      ClearChildPage();
      var _managerConnectEvent = BluetoothService.GetManagerConnectEvent(_deviceBle);

      if (_managerConnectEvent != null)
      {
        // Removing the handler stops the manager from holding a reference to this page.
        _managerConnectEvent.UpdateFormConfig -= UpdateConfigForm;
      }

    }
  }

}
