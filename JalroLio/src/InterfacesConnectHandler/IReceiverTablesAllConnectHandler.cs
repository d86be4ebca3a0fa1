/*
 * Declares reading a receiver table's point count and a range of points.
 */
namespace JalroLio.InterfacesConnectHandler
{
    public interface IReceiverTablesAllConnectHandler
    {
        void ReadCountTableReceiver();
        void ReadPointTableReceiver(int indexPoint, int countPoints);
    }
}
