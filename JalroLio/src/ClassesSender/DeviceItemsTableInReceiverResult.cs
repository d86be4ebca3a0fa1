namespace JalroLio.ClassesSender
{
    public class DeviceItemsTableInReceiverResult
    {
        public PrineraConsts.ELoaderCmd eLoaderCmd;
        public TypeOperationReceiverTable TypeOperation = TypeOperationReceiverTable.Unknown;
        /// <summary>
        /// Entries in the device's table (count read), or after the write.
        /// </summary>
        public int CountPoints;
        public BaseItemInReceiver[] Points;
    }
}
