namespace MauiLibrary
{
    public enum CarrierType
    {
        /// <summary>
        /// UNKNOWN and ERROR are separate values so a failed lookup can be told apart from an
        /// unrecognized network.
        /// </summary>
        TYPE_2G, TYPE_3G, TYPE_4G, TYPE_5G, UNKNOWN, ERROR
    }

    public enum DialogsInputType
    {
        Default,
        Email,
        Name,
        Number,
        DecimalNumber,
        Password,
        NumericPassword,
        Phone,
        Url,
    }

    public enum TypeActivityIndicator { CLASSIC, BLE }

    /// <summary>
    /// Tells subscribers which volume key raised the event.
    /// </summary>
    public enum TypeVolumeButton { Down, Up }
}
