/*
 * Holds a carrier's name, type and signal level, which default to ERROR and -1 until set, and
 * prints all three on one line.
 */
namespace MauiLibrary
{
    public class CarrierOptions
    {
        public string CarrierName = string.Empty;
        public CarrierType Type = CarrierType.ERROR;
        public int LevelSignal = -1;

        public override string ToString()
        {
            return string.Format("CarrierName: {0} Type: {1} LevelSignal: {2:d}", CarrierName, Type.ToString(), LevelSignal);
        }
    }
}
