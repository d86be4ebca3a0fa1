/*
 * Declares counting device logs, reading them from a start point, and clearing them with a
 * password and device number.
 */
namespace JalroLio.InterfacesConnectHandler
{
    public interface ILogsDeviceConnectHandler
    {
        void ReadCountLogsDevice();
        void ReadLogsDevice(uint startPoint = 0);
        void ClearLogsDevice(string currentPass, uint numberDevice);
    }
}
