namespace BelleVan.MyElements.ItemBleDevices
{
    /// <summary>
    /// Error codes a level sensor reports in bits 16..23 of its status (DeviceLlsParam.DeviceError); 0 is no error.
    /// </summary>
    public enum PrineraErrorLevelStatus : sbyte
    {
        ErrorQMeasurShortCircuit = 1,
        ErrorQmeasurDisconnection = 2,
        ErrorGeneratorFrequencyOutOfRange = 3,
        ErrorAccelerometerFailure = 4,
    }
}
