/*
 * Declares counting tare points, reading them from a start point, and writing a range of points
 * under the current password.
 */
namespace JalroLio.InterfacesConnectHandler
{
    public interface ITareTableConnectHandler
    {
        void ReadCountTareTableDevice();
        void ReadTareTableDevice(uint startPoint);
        void WriteTareTableDevice(string currentPass, TarePoint[] arrayPoint, uint startPoint, uint countPoint);
    }
}
