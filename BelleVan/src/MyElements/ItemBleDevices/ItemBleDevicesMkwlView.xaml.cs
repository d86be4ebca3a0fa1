/*
 * Displays readings from one BLE marker sensor and lets the user send a zero-level command for its
 * angle. Init must run first: it stores the indicator callback, the device and the per-sensor
 * settings that the zero button uses later. SetInfo fills the labels from each new parameter
 * packet, UpdateRssi refreshes the signal strength, and SetDeviceVersion decides whether the angle
 * and output rows are shown.
 */
using BelleVan.Resources.Strings;
using JalroLio;
using JalroLio.DevicesParam;

namespace BelleVan.MyElements.ItemBleDevices;

public partial class ItemBleDevicesMkwlView : ItemBleDevicesBaseView, IItemBleLsView {
    public View Control => this;
    
    /// <summary>
    /// These are assigned only in Init, so pressing the zero button before Init would dereference a
    /// null _individualSensorSettings.
    /// </summary>
    Action _updateIndicatorVisible = null!;
    JalroLio.Devices.BaseDeviceBle _deviceBle = null!;
    IndividualSensorSettings _individualSensorSettings = null!;
    
    public ItemBleDevicesMkwlView() {
        InitializeComponent();

        bSetAngleZero.TextButton = AGResourcesTkam.StringSetZeroLevel.ToUpper();
        bSetAngleZero.callback = () => {
            // The indicator callback runs before the write is issued, and only if Init supplied
            // one.
            _updateIndicatorVisible?.Invoke();
            BluetoothService.WriteParam(_deviceBle, DeviceAngleBaseParam.OnlyWriteLevelZero(_individualSensorSettings.password));
        };
    }
    
    public void SetInfo(PrineraConsts.DeviceBaseParam deviceBaseParam, sbyte deviceLlsError) {
        // Packets of any other parameter type are ignored, so the labels keep their previous
        // values.
        if(deviceBaseParam is not DeviceMarkerParam deviceMarkerParam) return;
        
        lTextTemperature.Text = deviceMarkerParam.Temperature.ToString();
        lTextLevelBattery.Text = deviceMarkerParam.VbatMv.ToString();
        lTextAngle.Text = deviceMarkerParam.AngleVert.ToString();
        lTextOutput.Text = Convert.ToInt32(deviceMarkerParam.LevelOutput).ToString();
            
        // A reading equal to CRITICAL_V_BAT_MV is not above it, so it gets _colorR.
        if(deviceMarkerParam.VbatMv > CRITICAL_V_BAT_MV) {
            lTextLevelBattery.TextColor = _colorY;
            lTextMv.TextColor = _colorY;
        }
        else {
            lTextLevelBattery.TextColor = _colorR;
            lTextMv.TextColor = _colorR;
        }
        InitLabelReplaceSensorBattery(lReplaceSensorBattery, deviceMarkerParam.VbatMv);
    }

    public void SetMeasuringParam(IndividualSensorSettings individualSensorSettings, PrineraConsts.DeviceBaseParam deviceBaseParam) {
    }

    public void UpdateRssi(int rssi) {
        lTextRssi.Text = rssi.ToString();
    }

    public void Init(PrineraConsts.TypePrefixFw prefixFw, Action updateIndicatorVisible, JalroLio.Devices.BaseDeviceBle deviceBle, IndividualSensorSettings individualSensorSettings) {
        _updateIndicatorVisible = updateIndicatorVisible;
        _deviceBle = deviceBle;
        _individualSensorSettings = individualSensorSettings;
        
        if(deviceBle is JalroLio.Devices.DeviceMarker deviceMarker) {
            // The d7 format pads the ID to seven digits, so 42 shows as 0000042.
            tMarkerId.Text = $"{deviceMarker.MarkerID:d7}";
        }
    }

    public void SetDeviceVersion(IndividualSensorSettings individualSensorSettings) {
        // The angle view appears only if CheckFW passes for MKWL with 114 and the flags report an
        // accelerometer; null DeviceFlags fails the pattern and hides it.
        if(individualSensorSettings.CheckFW(PrineraConsts.TypePrefixFw.MKWL, 114)) {
            if(individualSensorSettings.DeviceFlags is { IsAccelerometer: true }) {
                SetAngleView(true);
                return;
            }
        }

        SetAngleView(false);
    }

    private void SetAngleView(bool enable) {
        if(enable) {
            // With Auto the 0 is ignored and the row fits its content, while Absolute 0 below
            // collapses the row to nothing.
            rowAngle.Height = new GridLength(0, GridUnitType.Auto);
            rowOutput.Height = new GridLength(0, GridUnitType.Auto);
                    
            bSetAngleZero.IsVisible = true;
            gridAngleText.IsVisible = true;
        }
        else {
            rowAngle.Height = new GridLength(0, GridUnitType.Absolute);
            rowOutput.Height = new GridLength(0, GridUnitType.Absolute);
                    
            bSetAngleZero.IsVisible = false;
            gridAngleText.IsVisible = false;
        }
    }

    public sbyte GetDeviceError(PrineraConsts.DeviceBaseParam deviceBaseParam) => 0;
}
