/*
 * List row for one entry stored in a receiver. It copies the number, name and type text from the
 * entry at construction and keeps the entry itself for later use through Data.
 */
using JalroLio;

namespace BelleVan.ViewModels.Cells.Receiver
{
    /// <summary>
    /// Класс для списка объектов в приемнике (список меток)
    /// </summary>
    public class ReceiverEditListCellItem : CheckedBaseCellItem
    {
        /// <summary>
        /// The same instance that was passed to the constructor, returned unchanged by Data.
        /// </summary>
        private MarkerItemInReceiver _markerItemInReceiver;

        /// <summary>
        /// Порядковый номер
        /// </summary>
        public string Number { get; private set; }

        /// <summary>
        /// Имя
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Описание
        /// </summary>
        public string Description { get; private set; }

        internal MarkerItemInReceiver Data => _markerItemInReceiver;

        /// <summary>
        /// New rows start unchecked.
        /// </summary>
        internal ReceiverEditListCellItem(MarkerItemInReceiver markerItemInReceiver)
        {
            _markerItemInReceiver = markerItemInReceiver;
            // The texts are read once, so later changes to the entry's properties do not show in
            // the row.
            Number = markerItemInReceiver.Number;
            Name = markerItemInReceiver.SerialNumberOrGroup;
            Description = markerItemInReceiver.TypeSerialNumberOrGroup;

            _isChecked = false;
        }

        /// <summary>
        /// Same as the other constructor, but the check state is given by the caller.
        /// </summary>
        internal ReceiverEditListCellItem(MarkerItemInReceiver markerItemInReceiver, bool isChecked)
        {
            _markerItemInReceiver = markerItemInReceiver;
            Number = markerItemInReceiver.Number;
            Name = markerItemInReceiver.SerialNumberOrGroup;
            Description = markerItemInReceiver.TypeSerialNumberOrGroup;
            _isChecked = isChecked;
        }
    }
}
