/*
 * Static extension methods that pull bit fields out of a single status byte for the advertisement,
 * stabilization and hardware-error readers.
 */
using static PrineraConsts.DeviceBaseParam;

namespace JalroLio;

static class Extensions
{
    /// <summary>
    /// Bit 2 (mask 4) alone decides the result, so 0x04 and 0xFF both give true.
    /// </summary>
    internal static bool CheckingEncryption(this byte bInfo) => (bInfo & 4) == 4;
    /// <summary>
    /// Bits 3 and 4 become a value from 0 to 3; for example 0x18 gives 3, and 0x08 gives 1. The
    /// next three methods read the same two bits into their own enums.
    /// </summary>
    internal static ReadAdvertisement.SubTypeAdvertisementLswl GetSubTypeAdvertisementLswl(this byte bInfo) => (ReadAdvertisement.SubTypeAdvertisementLswl)((bInfo >> 3) & 0x3);
    internal static ReadAdvertisement.SubTypeAdvertisementAmwl GetSubTypeAdvertisementAmwl(this byte bInfo) => (ReadAdvertisement.SubTypeAdvertisementAmwl)((bInfo >> 3) & 0x3);
    internal static ReadAdvertisement.SubTypeAdvertisementMkwl GetSubTypeAdvertisementMkwl(this byte bInfo) => (ReadAdvertisement.SubTypeAdvertisementMkwl)((bInfo >> 3) & 0x3);
    internal static ReadAdvertisement.SubTypeAdvertisementRdwl GetSubTypeAdvertisementRdwl(this byte bInfo) => (ReadAdvertisement.SubTypeAdvertisementRdwl)((bInfo >> 3) & 0x3);
    /// <summary>
    /// Only the two lowest bits are used, so the result is always in the range 0 to 3.
    /// </summary>
    internal static StatusStabilization GetStatusStabilization(this byte bInfo) => (StatusStabilization)(bInfo & 0x3);
    /// <summary>
    /// The top three bits stay in place and are not shifted, so 0xFF gives 0xE0 and the flag values
    /// must be defined at those positions.
    /// </summary>
    internal static AdvErrorHardwareFlags GetErrorHardwareFlags(this byte bInfo) => (AdvErrorHardwareFlags)(bInfo & 0xE0);
}
