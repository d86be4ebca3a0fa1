/*
 * Gives device list items shared label logic. It turns a signed device error code into uppercase
 * localized text and a red or green colour, and it shows or hides a battery replacement label only
 * after battery readings stay on one side of the threshold. That debounce is counted in one field
 * per view instance, so it works only when each new reading is passed in by repeated calls.
 */
using BelleVan.Resources.Strings;

namespace BelleVan.MyElements.ItemBleDevices
{
    public class ItemBleDevicesBaseView : ContentView
    {
        protected const int CRITICAL_V_BAT_MV = 2900;
        private const int CNT_REPLACE_SENSOR_BATTERY = 30;
        /// <summary>
        /// Counts consecutive readings that disagree with the label's current visibility, and is
        /// reset to zero whenever a reading agrees with it.
        /// </summary>
        private int _cntReplaceSensorBattery;

        /// <summary>
        /// These resources are looked up when the view is constructed, so Application.Current must
        /// be set and each key must exist with a Color value, or construction throws.
        /// </summary>
        protected Color _colorR = (Color)Application.Current!.Resources["ColorFullEmptyNoStable"];
        protected Color _colorG = (Color)Application.Current!.Resources["ColorFullEmptyStable"];
        protected Color _colorY = (Color)Application.Current!.Resources["TextColor"];

        //Обработка ошибок
        internal void ViewErrorToLabel(Label lError, sbyte deviceError)
        {
            switch (deviceError)
            {
                case (sbyte)PrineraErrorLevelStatus.ErrorQMeasurShortCircuit:
                    lError.Text = AGResources.StringShortCircuitOfTubes.ToUpper();
                    lError.TextColor = _colorR;
                    break;

                case (sbyte)PrineraErrorLevelStatus.ErrorQmeasurDisconnection:
                    lError.Text = AGResources.StringDisconnectionOfTubes.ToUpper();
                    lError.TextColor = _colorR;
                    break;

                case (sbyte)PrineraErrorLevelStatus.ErrorGeneratorFrequencyOutOfRange:
                    lError.Text = AGResources.StringFrequencyIsOutOfTheRange.ToUpper();
                    lError.TextColor = _colorR;
                    break;

                case (sbyte)PrineraErrorLevelStatus.ErrorAccelerometerFailure:
                    lError.Text = AGResources.StringAccelerometerFailure.ToUpper();
                    lError.TextColor = _colorR;
                    break;

                // Only a zero code counts as no error and is shown in green; every other code is
                // shown in red.
                case 0x00:
                    lError.Text = AGResources.StringNoErrorIsFound.ToUpper();
                    lError.TextColor = _colorG;
                    break;
                //Неизвестная ошибка
                default:
                    // An unrecognised code is appended as a signed decimal, so -5 gives the
                    // unknown-error text followed by ": -5".
                    lError.Text = (AGResources.StringUnknownError + @": " + deviceError).ToUpper();
                    lError.TextColor = _colorR;
                    break;
            }
        }
        protected void InitLabelReplaceSensorBattery(Label label, ushort vbatMv)
        {
            // A reading of exactly 2900 mV counts as low.
            if (vbatMv > CRITICAL_V_BAT_MV)
            {
                //Если напряжение батареи стало больше критического 
                if (label.IsVisible) // И лейбл смены батареи виден, то скрываем его, когда счётчик превысит CNT_REPLACE_SENSOR_BATTERY
                {
                    if (_cntReplaceSensorBattery > CNT_REPLACE_SENSOR_BATTERY)
                    { label.IsVisible = false; _cntReplaceSensorBattery = 0; }
                    else _cntReplaceSensorBattery++;
                }
                else
                    _cntReplaceSensorBattery = 0;
            }
            else
            {
                //Если напряжение батареи  меньше критического 
                if (label.IsVisible) // И лейбл смены батареи уже виден, то сбрасываем счётчик
                    _cntReplaceSensorBattery = 0;
                else
                {
                    // Starting from zero with the label hidden, 31 low readings raise the counter
                    // to 31 and the 32nd one shows the label. Any high reading before then resets
                    // the count.
                    if (_cntReplaceSensorBattery > CNT_REPLACE_SENSOR_BATTERY)
                    { label.IsVisible = true; _cntReplaceSensorBattery = 0; }
                    else _cntReplaceSensorBattery++;
                }
            }

        }
    }
}
