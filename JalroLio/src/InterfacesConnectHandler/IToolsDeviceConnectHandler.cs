/*
 * Declares a single call that resets the device.
 */
namespace JalroLio.InterfacesConnectHandler
{
    public interface IToolsDeviceConnectHandler
    {
        void ResetDevice();
    }
}
