/*
 * Hosts one firmware-specific device panel inside a carousel item and forwards the bound item's
 * display calls to it. When the binding context becomes an ItemBleMain, the view compares the
 * item's firmware prefix with the prefix of the panel it shows. It builds a new panel only when
 * they differ, and otherwise re-initialises the existing one. It then registers itself with the
 * item, and from then on the item drives RSSI, version, measuring and info updates through this
 * view.
 */
using Microsoft.Maui.Controls;
using BelleVan.Resources.Strings;
using BelleVan.ViewModels;
using BelleVan.ViewModels.CarouselView;
using BelleVan.MyElements.ItemBleDevices;
using PrineraConsts;
using JalroLio;
using BelleVan.ViewModels.Classes;

namespace BelleVan.MyElements.CarouselViews;

public partial class ItemBleDevicesMain : ContentView, IIBDActionsViewMain
{
    /// <summary>
    /// Panel currently in the grid; the constructor creates one, so it is set from then on.
    /// </summary>
    private IItemBleLsView? _itemBleLsView;
    /// <summary>
    /// Prefix of the shown panel, compared with each newly bound item's prefix to decide whether to
    /// rebuild.
    /// </summary>
    private TypePrefixFw _prefixFw;
    /// <summary>
    /// Bound item, or null when the binding context is not an ItemBleMain.
    /// </summary>
    private ItemBleMain? _itemBleMain;

    public ItemBleDevicesMain()
	{
		InitializeComponent();

        buttonConfig.TextButton = AGResources.StringSettings.ToUpper();
        // The placeholder panel here is the default PRINERA panel, since IUnknown falls through to
        // the default case.
        ChangeView(TypePrefixFw.IUnknown);

        // Does nothing until an item is bound.
        buttonConfig.callback = () =>
		{
            _itemBleMain?.CallCheckPassword();
        };
	}

    /// <summary>
    /// Records the prefix, swaps the grid's panel for a new one of the matching type, and
    /// initialises it if an item is bound.
    /// </summary>
    private void ChangeView(TypePrefixFw prefixFw)
    {
        _prefixFw = prefixFw;

        if (_itemBleLsView != null)
        {
            // Removing the old panel first keeps a single panel in cell 0,0.
            gItemBle.Children.Remove(_itemBleLsView.Control);
        }

        switch (prefixFw)
        {
            case TypePrefixFw.PRINERA:
                _itemBleLsView = new ItemBleDevicesPrineraView()
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                };
                break;
            case TypePrefixFw.LSWL:
                _itemBleLsView = new ItemBleDevicesLswlView()
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                break;
            case TypePrefixFw.AMWL:
                _itemBleLsView = new ItemBleDevicesAmwlView()
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                break;
            case TypePrefixFw.MKWL:
                _itemBleLsView = new ItemBleDevicesMkwlView()
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                break;
            case TypePrefixFw.RDWL:
                _itemBleLsView = new ItemBleDevicesRdwlView()
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                break;
            // Any prefix not listed above, IUnknown included, gets the PRINERA panel.
            default:
                _itemBleLsView = new ItemBleDevicesPrineraView()
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                break;
        }

        // While there is no binding context, the panel is added without Init. It receives its data
        // once a context is bound.
        if (_itemBleMain != null)
        {
            _itemBleLsView.Init(prefixFw, _itemBleMain.SavingIndicatorVisible, _itemBleMain.DeviceBle, _itemBleMain.IndividualSettings);
        }

        gItemBle.Add(_itemBleLsView.Control, 0, 0);
    }

    private void ContentView_BindingContextChanged(object sender, EventArgs e)
    {
        // For any other context type this yields null, and the current panel and registration are
        // left as they were.
        _itemBleMain = BindingContext as ItemBleMain;

        if (_itemBleMain != null)
        {
            // A view reused for a different item with the same firmware prefix keeps its panel and
            // passes it the new item's device and settings. Only an item with a different prefix
            // gets a new panel.
            if (_prefixFw != _itemBleMain.PrefixFw)
            {
                // ChangeView runs Init itself, because _itemBleMain is already set here.
                ChangeView(_itemBleMain.PrefixFw);
            }
            else
            {
                _itemBleLsView.Init(_prefixFw, _itemBleMain.SavingIndicatorVisible, _itemBleMain.DeviceBle, _itemBleMain.IndividualSettings);
            }

            // Registration comes after the panel is ready, so the item's later calls reach the
            // panel that matches its prefix.
            _itemBleMain.SetActionsView(this);
        }
    }

    public void UpdateRssi(int rssi)
    {
        _itemBleLsView?.UpdateRssi(rssi);
    }

    public void SetDeviceVersion(IndividualSensorSettings individualSensorSettings)
    {
        _itemBleLsView?.SetDeviceVersion(individualSensorSettings);
    }

    /// <summary>
    /// Returns the panel's error code, or 0 when there is no panel.
    /// </summary>
    public sbyte GetDeviceError(DeviceBaseParam deviceBaseParam)
    {
        if (_itemBleLsView != null)
        {
            return _itemBleLsView.GetDeviceError(deviceBaseParam);
        }

        return 0;
    }

    public void SetMeasuringParam(IndividualSensorSettings individualSensorSettings, DeviceBaseParam deviceBaseParam)
    {
        _itemBleLsView?.SetMeasuringParam(individualSensorSettings, deviceBaseParam);
    }

    public void SetInfo(DeviceBaseParam deviceBaseParam, sbyte error)
    {
        _itemBleLsView?.SetInfo(deviceBaseParam, error);
    }
}
