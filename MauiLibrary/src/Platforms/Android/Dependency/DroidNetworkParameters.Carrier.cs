/*
 * Builds a snapshot of the mobile network from Android's TelephonyManager: the operator name, the
 * generation that GetCarrierType derives from the data network type, and the signal level. When
 * any read fails, a default CarrierOptions is returned instead.
 */
using Android.Content;
using Android.Telephony;

namespace MauiLibrary.Platforms.Android.Dependency
{
    public partial class DroidNetworkParameters
    {
        /// <summary>
        /// Reads the carrier's name, network generation and signal level from the telephony
        /// service. Without an activity or on any failure it returns ERROR and -1.
        /// </summary>
        public CarrierOptions GetCarrierOptions()
        {
            try
            {
                // A null _activity, or a missing telephony service, skips straight to the default
                // result.
                if (_activity?.GetSystemService(Context.TelephonyService) is TelephonyManager telephonyManager)
                {
                    return new CarrierOptions()
                    {
                        CarrierName = telephonyManager.NetworkOperatorName ?? string.Empty,
                        Type = GetCarrierType(telephonyManager.DataNetworkType),
                        LevelSignal = telephonyManager.SignalStrength?.Level ?? -1,
                    };
                }
            }
            catch { }

            // Reached when no telephony service is found, and also when any read above throws.
            return new CarrierOptions();
        }

        /// <summary>
        /// Groups each radio technology by generation; Iwlan counts as 4G, and any type not listed,
        /// such as Unknown, maps to UNKNOWN.
        /// </summary>
        static CarrierType GetCarrierType(NetworkType networkType) => networkType switch
        {
            NetworkType.Gprs or NetworkType.Edge or NetworkType.Cdma or NetworkType.OneXrtt
                or NetworkType.Iden or NetworkType.Gsm => CarrierType.TYPE_2G,
            NetworkType.Umts or NetworkType.Evdo0 or NetworkType.EvdoA or NetworkType.Hsdpa
                or NetworkType.Hsupa or NetworkType.Hspa or NetworkType.EvdoB or NetworkType.Ehrpd
                or NetworkType.Hspap or NetworkType.TdScdma => CarrierType.TYPE_3G,
            NetworkType.Lte or NetworkType.Iwlan => CarrierType.TYPE_4G,
            NetworkType.Nr => CarrierType.TYPE_5G,
            _ => CarrierType.UNKNOWN,
        };
    }
}
