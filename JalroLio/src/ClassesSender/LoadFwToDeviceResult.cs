namespace JalroLio.ClassesSender
{
    public class LoadFwToDeviceResult
    {
        public PrineraConsts.ELoaderCmd ELoaderCmd { get; set; }
        /// <summary>
        /// Offset of the next piece, as the device asks for it.
        /// </summary>
        public int OffsetStepFw { get; set; }
        /// <summary>
        /// Command of the next piece, as the device asks for it.
        /// </summary>
        public PrineraConsts.TypeCmdOperationWithFw ModeReadWrite { get; set; }
    }
}
