using JalroLio.Devices;

namespace BelleVan.ViewModels.Cells.Receiver
{
    /// <summary>
    /// Элемент в списке приемника (метка)
    /// </summary>
    public class ReceiverVisibleMarkerCellItem : ReceiverVisibleBaseCellItem
    {
        /// <summary>
        /// Номер группы метки (для поиска, для добавления в приемник)
        /// </summary>
        public string Group { get; private set; }

        /// <summary>
        /// Number is the 7-digit marker ID; SerialNumber keeps the numeric serial used for matching.
        /// </summary>
        internal ReceiverVisibleMarkerCellItem(DeviceMarker deviceMarker, bool enableChecked, bool isChecked = false)
            : base($"{deviceMarker.MarkerID:d7}", deviceMarker.SerialNumberLLS, enableChecked, isChecked)
        {
            Group = deviceMarker.Group.ToString();
        }

        /// <summary>
        /// Copy constructor used by ChangeChecked, ChangeEnableChecked and GetCopy. Group is copied
        /// together with the base fields.
        /// </summary>
        internal ReceiverVisibleMarkerCellItem(ReceiverVisibleMarkerCellItem cellItem)
            : base(cellItem.Number, cellItem.SerialNumber, cellItem.IsEnableChecked, cellItem.IsChecked)
        {
            Group = cellItem.Group;
        }

        /// <summary>
        /// Returns a changed copy instead of mutating this item, so the caller must replace the
        /// item in its list.
        /// </summary>
        internal override ReceiverVisibleBaseCellItem ChangeChecked(bool isChecked)
        {
            return new ReceiverVisibleMarkerCellItem(this)
            {
                _isChecked = isChecked
            };
        }

        /// <summary>
        /// Same copy-and-replace rule as ChangeChecked. Only the enable flag differs from the
        /// source.
        /// </summary>
        internal override ReceiverVisibleBaseCellItem ChangeEnableChecked(bool isEnableChecked)
        {
            return new ReceiverVisibleMarkerCellItem(this)
            {
                IsEnableChecked = isEnableChecked
            };
        }

        internal override ReceiverVisibleBaseCellItem GetCopy()
        {
            return new ReceiverVisibleMarkerCellItem(this);
        }
    }
}
