/*
 * Holds a cell's checked flag and raises PropertyChanged when it changes, putting the new value in
 * the event arguments so listeners need not read the property back.
 */
using System;

namespace BelleVan.ViewModels.Cells
{
    using System.ComponentModel;
    public class CheckedBaseCellItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        
        // Backing field for the IsChecked property
        protected bool _isChecked = false;

        // Property with change notification
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                // Assigning the current value raises nothing, so setting true twice notifies once.
                if (_isChecked != value)
                {
                    _isChecked = value;
                    // Listeners can cast the args to PropertyCheckedChangedEventArgs to read the
                    // new state.
                    PropertyChanged?.Invoke(this, new PropertyCheckedChangedEventArgs(nameof(IsChecked), value));
                }
            }
        }

        // These methods will be used to subscribe/unsubscribe
        internal void RemoveValueChanged(EventHandler handler)
        {
            // Detaching needs the same delegate instance that was given to AddValueChanged.
            TypeDescriptor.GetProperties(this)[nameof(IsChecked)].RemoveValueChanged(this, handler);
        }
        
        internal void AddValueChanged(EventHandler handler)
        {
            // Finds the IsChecked descriptor by name on every call and attaches the handler for
            // this instance only.
            TypeDescriptor.GetProperties(this)[nameof(IsChecked)].AddValueChanged(this, handler);
        }
        
        public class PropertyCheckedChangedEventArgs : PropertyChangedEventArgs
        {
            public bool IsChecked { get; private set; }
        
            public PropertyCheckedChangedEventArgs(string propertyName, bool isChecked) : base(propertyName)
            {
                this.IsChecked = isChecked;
            }
        }
    }
}
