/*
 * Base row for a sensor or marker shown in a receiver list. It holds display text, a serial number
 * used for matching, and check flags. Changes go through the virtual methods, which in the
 * subclasses return new rows instead of changing the existing one. FindByDevice locates a row by a
 * device's serial number.
 */
using System.Collections.Generic;
using JalroLio.Devices;

namespace BelleVan.ViewModels.Cells.Receiver
{
    /// <summary>
    /// Базовый класс для элемента в приемнике (отображать в приемнике)
    /// </summary>
    public class ReceiverVisibleBaseCellItem : CheckedBaseCellItem
    {
        /// <summary>
        /// Намер для конфигурации (полный текст)
        /// </summary>
        public string Number { get; private set; }

        /// <summary>
        /// Активно ли чек в приемнике
        /// </summary>
        public bool IsEnableChecked { get; protected set; }

        /// <summary>
        /// Серийный номер Lls
        /// </summary>
        internal int SerialNumber { get; private set; }

        /// <summary>
        /// Number is the text shown in the row. serialNumberLLS is the key that FindByDevice
        /// compares.
        /// </summary>
        internal ReceiverVisibleBaseCellItem(string number, int serialNumberLLS, bool enableChecked, bool isChecked)
        {
            Number = number;
            _isChecked = isChecked;
            IsEnableChecked = enableChecked;
            SerialNumber = serialNumberLLS;
        }

        /// <summary>
        /// The base versions of ChangeChecked, ChangeEnableChecked and GetCopy return null. Only
        /// subclass overrides produce rows.
        /// </summary>
        internal virtual ReceiverVisibleBaseCellItem ChangeChecked(bool isChecked)
        {
            return null;
        }

        internal virtual ReceiverVisibleBaseCellItem ChangeEnableChecked(bool isEnableChecked)
        {
            return null;
        }

        internal virtual ReceiverVisibleBaseCellItem GetCopy()
        {
            return null;
        }

        /// <summary>
        /// Linear scan that returns the first row whose SerialNumber equals the device's
        /// SerialNumberLLS. It returns null for an empty list or when there is no match.
        /// </summary>
        internal static ReceiverVisibleBaseCellItem FindByDevice(IList<ReceiverVisibleBaseCellItem> list, BaseDeviceBle baseDeviceBle)
        {
            int serialNumberLLS = baseDeviceBle.SerialNumberLLS;
            for (int i = 0; i < list.Count; i++)
            {
                ReceiverVisibleBaseCellItem receiverVisibleBaseCellItem = list[i];
                if (receiverVisibleBaseCellItem.SerialNumber == serialNumberLLS)
                {
                    return receiverVisibleBaseCellItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the numeric serial, not the Number text shown in the row.
        /// </summary>
        public override string ToString()
        {
            return SerialNumber.ToString();
        }
    }
}
