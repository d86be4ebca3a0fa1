using JalroLio.Devices;

namespace JalroLio.Events
{
    /// <summary>
    /// Events of the scan: a device in the list was added or refreshed.
    /// </summary>
    public class ManagerHandlerEvent
    {
        public event EventHandler<BaseDeviceBle> UpdateCurrentListForm;

        internal void CallUpdateCurrentListForm(BaseDeviceBle deviceBle) => UpdateCurrentListForm?.Invoke(this, deviceBle);
    }
}
