/*
 * Contract for a page that exposes the BLE device object it works with.
 */
using JalroLio.Devices;

namespace BelleVan.Classes
{
    internal interface IBaseBlePage
    {
        public BaseDeviceBle DeviceBlePage { get;  }
    }
}
