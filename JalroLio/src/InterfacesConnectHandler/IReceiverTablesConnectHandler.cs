/*
 * Declares the same count and range reads as IReceiverTablesAllConnectHandler, plus clearing the
 * table and writing points.
 */
namespace JalroLio.InterfacesConnectHandler
{
    public interface IReceiverTablesConnectHandler
    {
        void ReadCountTableReceiver();
        void ReadPointTableReceiver(int indexPoint, int countPoints);
        void WriteClearTableReceiver();
        void WritePointTableReceiver(BaseItemInReceiver[] points);
    }
}
