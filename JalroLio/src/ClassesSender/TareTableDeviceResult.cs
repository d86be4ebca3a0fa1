/*
 * Bundles one tare-table exchange with a device: the command, operation kind, mode byte,
 * approximation type, point count, start point and point array.
 */
namespace JalroLio.ClassesSender
{
    public class TareTableDeviceResult
    {
        public PrineraConsts.ELoaderCmd eLoaderCmd;
        public TypeOperationTareTableDevice TypeOperation = TypeOperationTareTableDevice.Unknown;
        public byte modeReadWrite = 248;

        public byte typeApproximation;
        public uint countPoint;
        public uint startPoint;
        public TarePoint[] arrayPoint;

    }
}
