namespace BelleVan.ViewModels.Configurations
{
    /// <summary>
    /// PRINERA firmware numbers (major * 100 + minor, e.g. "PRINERA-1.52" is 152) from which a
    /// field is read or written.
    /// </summary>
    internal static class CMD
    {
        internal const int READ_RANGE_OUT_V1_3_6 = 136;
        internal const int READ_MODE_AUTO_ISSUE_DATA_V1_5_0 = 150;
        internal const int READ_ADVERT_FLAG_V1_5_2 = 152;
        internal const int READ_PINENABLE_MIN_MAX_LVL_WRITE_LOGS_BUZER_V1_5_5 = 155;
        internal const int WRITE_VISCOSITY_FILTR_V1_6_0 = 160;
    }

    /// <summary>
    /// Lengths of the level sensor's password and PIN, in bytes.
    /// </summary>
    internal static class LSConst
    {
        internal const int SIZE_PASSWORD = 8;
        internal const int SIZE_PIN = 4;
    }
}
