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

    /// <summary>
    /// Kind of loading symbol; only BLE differs (the rotating image), every other kind shows the
    /// platform spinner.
    /// </summary>
    public enum TypeActivityIndicator { CLASSIC, BLE, Wait, Waiting, Loading, Info, WriteSettings, DataBalance, Side, Text, small, StatusClose, Connecting, Onlow }

    /// <summary>
    /// Tells subscribers which volume key raised the event.
    /// </summary>
    public enum TypeVolumeButton { Down, Up }
}
