/*
 * Holds the single status byte parsed from a device restart reply.
 */
namespace JalroLio.ClassesSender
{
    public class ReloaderDeviceResult
    {
        public PrineraConsts.ELoaderCmd eLoaderCmd;
    }
}
