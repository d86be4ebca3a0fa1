/*
 * Flag class for MKWL firmware, decoded entirely by the base constructor.
 */
namespace JalroLio.DeviceFlags
{
    public class DeviceFlagsMarker : DeviceFlagsBase
    {
        internal DeviceFlagsMarker(uint devFlags)
            : base(devFlags)
        {
        }
    }
}
