/*
 * Platform contract reporting the current orientation as one of the three enum values.
 */
namespace MauiLibrary.DeviceOrientation
{
    public interface IDeviceOrientation
    {
        DeviceOrientations GetOrientation();
    }
}
