/*
 * Two enums, one for password-check outcomes and one for device-list categories; Ok and DeviceAll
 * are the defaults because they have the value zero.
 */
namespace BelleVan.Classes
{
    internal enum ResultCheckValidPassword
    {
        Ok,
        ShortPassword,
        TesttestPassword,
        SerialNumberPassword
    }

    internal enum TypeDevicesList
    {
        DeviceAll,
        DeviceLls,
        DeviceAngle,
        DeviceMarker,
        DeviceReceiver
    }
}
