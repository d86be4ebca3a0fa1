/*
 * Displays live readings of a level sensor in a list item: tank fill percent, temperature, raw
 * frequency and level, battery voltage, tilt, RSSI and an error line. SetMeasuringParam must run
 * with a config-request packet before SetInfo can show a real percent, because SetInfo reads the
 * _calculationDrawParam it builds and falls back to 0 without it. SetInfo fills the readings only
 * for DeviceLlsParam packets, but it updates the error label for any packet. GetDeviceError reads
 * the error code from the same packet type that SetInfo takes.
 */
using BelleVan.Classes;
using BelleVan.Resources.Strings;
using BelleVan.SKControls;
using JalroLio;
using JalroLio.Devices;
using JalroLio.DevicesParam;
using PrineraConsts;

namespace BelleVan.MyElements.ItemBleDevices
{
    public partial class ItemBleDevicesLswlView : ItemBleDevicesBaseView, IItemBleLsView
    {
        /// <summary>
        /// Null until a config-request packet arrives, and replaced on each later config request.
        /// </summary>
        private CalculationDrawParam? _calculationDrawParam;

        public View Control => this;

        public ItemBleDevicesLswlView()
        {
            InitializeComponent();
            lReplaceSensorBattery.Text = AGResources.StringReplaceSensorBattery.ToUpper();
            labelError.Text = AGResources.StringNoErrorIsFound.ToUpper();
            labelError.TextColor = _colorG;
        }

        public void SetInfo(DeviceBaseParam deviceBaseParam, sbyte deviceLlsError)
        {
            if (deviceBaseParam is DeviceLlsParam lswlParam)
            {
                // Without calculation settings the tank shows empty, as 0 and "0%".
                int percentLevel = _calculationDrawParam?.GetLevelPercent(lswlParam.levelTank) ?? 0;
                tankControl.SetPercentLevel(percentLevel);

                ltextTemperature.Text = lswlParam.Temperature.ToString();
                ltextLevelFirst.Text = lswlParam.rawFreq.ToString();
                ltextLevelAdc.Text = lswlParam.levelTank.ToString();
                ltextLevelBattery.Text = lswlParam.VbatMv.ToString();
                ltextVerticalDeviation.Text = lswlParam.AngleVert.ToString();

                // A nonzero error replaces percent and stability with dash placeholders, while the
                // raw readings set above still show.
                if (deviceLlsError == 0)
                {
                    // The "d" format prints the int as a plain number, so 57 becomes "57%".
                    lLevelPercent.Text = string.Format("{0:d}%", percentLevel);
                    if (lswlParam.IsStableStatus)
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
                    lLevelPercent.Text = "--%";
                    lStatusStable.TextColor = _colorY;
                    lStatusStable.Text = "----------";
                }

                // A voltage equal to the critical value counts as low and turns red.
                if (lswlParam.VbatMv > CRITICAL_V_BAT_MV)
                {
                    ltextLevelBattery.TextColor = _colorY;
                    ltextmv.TextColor = _colorY;
                }
                else
                {
                    ltextLevelBattery.TextColor = _colorR;
                    ltextmv.TextColor = _colorR;
                }

                InitLabelReplaceSensorBattery(lReplaceSensorBattery, lswlParam.VbatMv);
            }

            // Runs for any packet type, so the error text updates even when no readings were
            // shown.
            ViewErrorToLabel(labelError, deviceLlsError);
        }

        public void SetMeasuringParam(IndividualSensorSettings individualSensorSettings, DeviceBaseParam deviceBaseParam)
        {
            // Other packets are ignored, so the existing settings are kept.
            if (deviceBaseParam.IsConfigRequest)
            {
                _calculationDrawParam = new(individualSensorSettings, deviceBaseParam);
            }
        }

        public void UpdateRssi(int rssi)
        {
            ltextRssi.Text = rssi.ToString();
        }

        public void Init(TypePrefixFw prefixFw, Action updateIndicatorVisible, BaseDeviceBle deviceBle, IndividualSensorSettings individualSensorSettings)
        {
        }

        public void SetDeviceVersion(IndividualSensorSettings individualSensorSettings)
        {
        }

        public sbyte GetDeviceError(DeviceBaseParam deviceBaseParam)
        {
            // Packets of any other type report 0, the code SetInfo treats as no error.
            return deviceBaseParam is DeviceLlsParam lswlParam ? lswlParam.DeviceError : (sbyte)0;
        }
    }
}
