using System.Collections.Generic;
using System.ComponentModel;

namespace LANBEREX.BLE.Mobile.Util
{
    /// <summary>
    /// Base for objects that raise PropertyChanged when one of their values changes.
    /// </summary>
    public class BleNotifyingObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// True when something listens to PropertyChanged.
        /// </summary>
        public bool IsEventHandlerRegistered()
        {
            return PropertyChanged != null;
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged, only when the value differs.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}
