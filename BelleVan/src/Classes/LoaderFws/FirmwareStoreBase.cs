/*
 * Base holding the device type string; the header subclass only sets it from its constructor
 * argument.
 */
namespace BelleVan.Classes.LoaderFws
{
    public class FirmwareStoreBase
    {
        public string TypeDevice { get; protected set; }
    }
    public class FirmwareStoreHeader : FirmwareStoreBase
    {
        internal FirmwareStoreHeader(string typeDevice)
        {
            TypeDevice = typeDevice;
        }
    }
}
