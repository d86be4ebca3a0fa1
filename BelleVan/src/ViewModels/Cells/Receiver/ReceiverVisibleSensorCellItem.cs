/*
 * Receiver row for a sensor device. The checked and enabled flags are changed by building modified
 * copies through the copy constructor, so the original row is never altered.
 */
using JalroLio.Devices;

namespace BelleVan.ViewModels.Cells.Receiver
{
    /// <summary>
    /// Элемент в приемнике (датчик)
    /// </summary>
    public class ReceiverVisibleSensorCellItem : ReceiverVisibleBaseCellItem
    {
        /// <summary>
        /// The device's SerialNumber text becomes the shown Number. Its SerialNumberLLS becomes the
        /// matching key.
        /// </summary>
        internal ReceiverVisibleSensorCellItem(BaseDeviceBle baseDeviceBle, bool enableChecked, bool isChecked = false)
            : base(baseDeviceBle.SerialNumber, baseDeviceBle.SerialNumberLLS, enableChecked, isChecked)
        {
        }

        /// <summary>
        /// Copies all four base values, including both flags.
        /// </summary>
        internal ReceiverVisibleSensorCellItem(ReceiverVisibleSensorCellItem cellItem)
            : base(cellItem.Number, cellItem.SerialNumber, cellItem.IsEnableChecked, cellItem.IsChecked)
        {
        }

        /// <summary>
        /// Returns a new row with only the checked flag changed. The current row keeps its old
        /// value.
        /// </summary>
        internal override ReceiverVisibleBaseCellItem ChangeChecked(bool isChecked)
        {
            return new ReceiverVisibleSensorCellItem(this)
            {
                _isChecked = isChecked
            };
        }

        /// <summary>
        /// Same copy-and-change pattern, here for the enabled flag only.
        /// </summary>
        internal override ReceiverVisibleBaseCellItem ChangeEnableChecked(bool isEnableChecked)
        {
            return new ReceiverVisibleSensorCellItem(this)
            {
                IsEnableChecked = isEnableChecked
            };
        }

        internal override ReceiverVisibleBaseCellItem GetCopy()
        {
            return new ReceiverVisibleSensorCellItem(this);
        }
    }
}
