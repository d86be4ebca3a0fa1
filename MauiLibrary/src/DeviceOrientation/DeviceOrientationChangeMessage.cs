/*
 * Defines three orientation states and a message that carries one of them under a fixed message
 * id.
 */
namespace MauiLibrary.DeviceOrientation
{
    public enum DeviceOrientations
    {
        Undefined = 0,
        Landscape = 1,
        Portrait = 2
    }

    public class DeviceOrientationChangeMessage
    {
        public static string MessageId
        {
            get
            {
                // The interpolated string has no placeholders, so every read returns the same id.
                return $"DeviceOrientation.Forms.Plugin.OrientationChangeMessage";
            }
        }
        public DeviceOrientations Orientation { get; set; }
    }
}
