/*
 * Declares one request for a tare point, chosen by a byte.
 */
namespace JalroLio.InterfacesConnectHandler
{
    public interface IAutoCalibrationConnectHandler
    {
        void GetTarePoint(byte readNumber);
    }
}
