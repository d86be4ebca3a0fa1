/*
 * Decodes a raw device flag word into typed flags; GetDeviceFlags picks the flag class from the
 * firmware prefix and returns null for any prefix other than MKWL.
 */
namespace JalroLio.DeviceFlags
{
    public class DeviceFlagsBase
    {
        public bool IsAccelerometer;

        internal DeviceFlagsBase(uint devFlags)
        {
            // True unless every DeviceDisableSensors bit is set.
            IsAccelerometer = ((devFlags & (uint)PrineraConsts.DeviceFlags.DeviceDisableSensors) != (uint)PrineraConsts.DeviceFlags.DeviceDisableSensors) ? true : false;
        }


        public static DeviceFlagsBase? GetDeviceFlags(PrineraConsts.TypePrefixFw prefixFW, uint devFlags)
        {
            if (prefixFW == PrineraConsts.TypePrefixFw.MKWL)
            {
                return new DeviceFlagsMarker(devFlags);
            }
            else
            {
                return null;
            }
        }
    }
}
