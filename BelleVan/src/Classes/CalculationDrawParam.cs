using JalroLio;
using JalroLio.DevicesParam;
using PrineraConsts;

namespace BelleVan.Classes
{
    /// <summary>
    /// Turns the level a sensor reports into the percentage the tank graphic shows, using the
    /// output range from the sensor's configuration reply.
    /// </summary>
    internal class CalculationDrawParam
    {
        private readonly int _levelEmpty;
        private readonly int _levelFull;

        internal CalculationDrawParam(IndividualSensorSettings individualSensorSettings, DeviceBaseParam deviceBaseParam)
        {
            if (deviceBaseParam is DeviceLlsParam deviceLlsParam)
            {
                // The min/max levels bound the output when set; otherwise the full scale of the
                // selected range (tag 0: 0 - 4095, tag 1: 0 - 1023).
                if (deviceLlsParam.rangeOutFull > deviceLlsParam.rangeOutEmpty)
                {
                    _levelEmpty = deviceLlsParam.rangeOutEmpty;
                    _levelFull = deviceLlsParam.rangeOutFull;
                }
                else
                {
                    _levelFull = deviceLlsParam.rangeOut == 0 ? 4095 : 1023;
                }
            }
        }

        internal int GetLevelPercent(int levelTank)
        {
            if (_levelFull <= _levelEmpty)
                return 0;

            int percent = (levelTank - _levelEmpty) * 100 / (_levelFull - _levelEmpty);
            return Math.Clamp(percent, 0, 100);
        }
    }
}
