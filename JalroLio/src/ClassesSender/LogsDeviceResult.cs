namespace JalroLio.ClassesSender
{
    public class LogsDeviceResult
    {
        public PrineraConsts.ELoaderCmd eLoaderCmd;
        public TypeOperationLogsDevice TypeOperation = TypeOperationLogsDevice.Unknown;
        /// <summary>
        /// The reply type: 0xFA for reads, 0xF2 for clearing.
        /// </summary>
        public byte modeReadWrite;

        public uint countPoint;
        public uint startPoint;
        public LogsDeviceItem[] arrayLogsDeviceItem;
    }
}
