/*
 * Shows the live readings of an angle sensor and has a button that makes the sensor's current
 * position its zero level. Init has to run first: it stores the device, its settings and a
 * callback that the button handler uses, and sets up the angle control for the firmware prefix.
 * After that, SetInfo refreshes the labels from each DeviceAngleParam it is given, and UpdateRssi
 * refreshes the signal strength.
 */
using BelleVan.Resources.Strings;
using JalroLio;
using JalroLio.Devices;
using JalroLio.DevicesParam;
using PrineraConsts;

namespace BelleVan.MyElements.ItemBleDevices;

/// <summary>
/// Live values of an AMWL tilt sensor: angles, temperature, battery, outputs and RSSI.
/// </summary>
public partial class ItemBleDevicesAmwlView : ItemBleDevicesBaseView, IItemBleLsView {
    public View Control => this;

    Action _updateIndicatorVisible = null!;
    BaseDeviceBle _deviceBle = null!;
    IndividualSensorSettings _individualSensorSettings = null!;

    public ItemBleDevicesAmwlView() {
        InitializeComponent();

        lReplaceSensorBattery.Text = AGResources.StringReplaceSensorBattery.ToUpper();
        bSetAngleZero.TextButton = AGResourcesTkam.StringSetZeroLevel.ToUpper();
        // The handler first runs the indicator callback and then writes the zero-level command
        // with the stored password. Init must come before any tap, because the handler reads
        // _individualSensorSettings and that field is null until Init sets it.
        bSetAngleZero.callback = () => {
            _updateIndicatorVisible?.Invoke();
            BluetoothService.WriteParam(_deviceBle, DeviceAngleBaseParam.OnlyWriteLevelZero(_individualSensorSettings.password));
        };
    }

    public void SetInfo(DeviceBaseParam deviceBaseParam, sbyte deviceError) {
        // A parameter of any other type is ignored, so every label keeps its previous value.
        if(deviceBaseParam is not DeviceAngleParam angleParam) return;

        angleControl.SetAngle(angleParam.Roll, angleParam.Tangage);
        lTextRoll.Text = angleParam.Roll.ToString();
        lTextTangage.Text = angleParam.Tangage.ToString();
        lTextAngle.Text = angleParam.AngleVert.ToString();
        lTextTemperature.Text = angleParam.Temperature.ToString();
        lTextLevelBattery.Text = angleParam.VbatMv.ToString();
        // Both output levels go through Convert.ToInt32 before display, so they are shown as
        // integers.
        lTextOutput1.Text = Convert.ToInt32(angleParam.LevelOutput1).ToString();
        lTextOutput2.Text = Convert.ToInt32(angleParam.LevelOutput2).ToString();

        // The comparison is strict, so a reading exactly at CRITICAL_V_BAT_MV is already treated
        // as critical and drawn in _colorR; the millivolt unit label takes the same colour.
        Color colorBattery = angleParam.VbatMv > CRITICAL_V_BAT_MV ? _colorY : _colorR;
        lTextLevelBattery.TextColor = colorBattery;
        lTextMv.TextColor = colorBattery;
        InitLabelReplaceSensorBattery(lReplaceSensorBattery, angleParam.VbatMv);
    }

    public void SetMeasuringParam(IndividualSensorSettings individualSensorSettings, DeviceBaseParam deviceBaseParam) {
    }

    public void UpdateRssi(int rssi) {
        lTextRssi.Text = rssi.ToString();
    }

    public void Init(TypePrefixFw prefixFw, Action updateIndicatorVisible, BaseDeviceBle deviceBle, IndividualSensorSettings individualSensorSettings) {
        _updateIndicatorVisible = updateIndicatorVisible;
        _deviceBle = deviceBle;
        _individualSensorSettings = individualSensorSettings;
        angleControl.Init(prefixFw);
    }

    public void SetDeviceVersion(IndividualSensorSettings individualSensorSettings) {
    }

    public sbyte GetDeviceError(DeviceBaseParam deviceBaseParam) => 0;
}
