/*
 * Shows a level sensor's readings on screen. SetMeasuringParam stores calculation settings when
 * the parameter object carries a config request. SetInfo then uses those settings to turn the raw
 * tank level into a percentage, drives the tank and angle controls, and fills the text labels. A
 * nonzero error code replaces the percent and stability text with placeholders. Init only passes
 * the firmware prefix to the angle control, and the RSSI and version methods do nothing.
 */
using BelleVan.Classes;
using JalroLio;
using JalroLio.DevicesParam;
using BelleVan.Resources.Strings;
using BelleVan.SKControls;
using System;
using PrineraConsts;

namespace BelleVan.MyElements.ItemBleDevices;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ItemBleDevicesPrineraView : ItemBleDevicesBaseView, IItemBleLsView
{
    /// <summary>
    /// Stays null until SetMeasuringParam gets a parameter with IsConfigRequest set, so until then
    /// SetInfo shows 0%.
    /// </summary>
    CalculationDrawParam _calculationDrawParam;//param for calculated level percent

    public View Control => this;


    public ItemBleDevicesPrineraView()
    {
        InitializeComponent();

        labelError.Text = AGResources.StringNoErrorIsFound.ToUpper();
        labelError.TextColor = _colorG;
    }

    public void SetInfo(DeviceBaseParam deviceBaseParam, sbyte deviceLlsError)
    {
        if (deviceBaseParam is DeviceLlsParam device)
        {
            // Falls back to 0 when no calculation settings have arrived yet.
            int levelPercent = _calculationDrawParam != null ? _calculationDrawParam.GetLevelPercent(device.levelTank) : 0;

            tankControl.SetPercentLevel(levelPercent);

            angleControl.SetAngle(device.roll, device.tangage);
            ltextAngleTangage.Text = device.tangage.ToString();
            ltextAngleRoll.Text = device.roll.ToString();

            ltextTemperature.Text = $"{device.Temperature}";
            ltextFr.Text = $"{device.outFreq}";
            ltextLevelFirst.Text = $"{device.rawFreq}";
            ltextLevelAdc.Text = $"{device.levelTank}";

            // The raw values above are shown whatever the error; only the percent and stability
            // labels depend on the error being zero.
            if (deviceLlsError == 0)
            {
                lLevelPercent.Text = $"{levelPercent:d}%";

                if (device.IsStableStatus)
                {
                    lStatusStable.TextColor = _colorG;
                    lStatusStable.Text = AGResources.StringStable;
                }
                else
                {
                    lStatusStable.TextColor = _colorR;
                    lStatusStable.Text = AGResources.StringStabilization;
                }



            }
            else
            {
                lLevelPercent.Text = $"--%";
                lStatusStable.TextColor = _colorY;
                lStatusStable.Text = $"----------";


            }
        }

        // Runs even when the parameter is not DeviceLlsParam, so the error label is updated for
        // any device type.
        ViewErrorToLabel(labelError, deviceLlsError);
    }

    public void SetMeasuringParam(IndividualSensorSettings individualSensorSettings, DeviceBaseParam deviceBaseParam)
    {
        if (deviceBaseParam.IsConfigRequest)
        {
            // Replaces any earlier calculation object; a parameter without a config request keeps
            // the previous one.
            _calculationDrawParam = new CalculationDrawParam(individualSensorSettings, deviceBaseParam);
        }
    }

    public void UpdateRssi(int rssi) { }

    public void Init(TypePrefixFw prefixFw, Action updateIndicatorVisible, JalroLio.Devices.BaseDeviceBle deviceBle, IndividualSensorSettings individualSensorSettings)
    {
        angleControl.Init(prefixFw);
    }

    public void SetDeviceVersion(IndividualSensorSettings individualSensorSettings) { }

    public sbyte GetDeviceError(DeviceBaseParam deviceBaseParam)
    {
        if (deviceBaseParam is DeviceLlsParam device)
            return device.DeviceError;

        // Parameters of other types report no error.
        return 0;
    }
}
