/*
 * INotifyPropertyChanged base whose setters raise PropertyChanged only when object.Equals reports
 * a change. The event is marked NonSerialized, so subscribers are not serialized with the object.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RENDANOR.TUI.Shared.Base
{
    [Serializable()]
    public abstract class PropertyChangedBase : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Returns false and stays silent when equal. Otherwise it stores the value and notifies
        /// under the caller's property name.
        /// </summary>
        protected bool SetProperty<T>(ref T oldValue, T newValue, [CallerMemberName] string propertyName = null)
        {
            if (object.Equals(oldValue, newValue))
                return false;

            oldValue = newValue;
            this.OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Same as SetProperty, but the name is passed explicitly and newValue comes by ref. It is
        /// only read, never written.
        /// </summary>
        protected bool ChangePropertyValue<T>(string propertyName, ref T oldValue, ref T newValue)
        {
            if (object.Equals(oldValue, newValue))
                return false;

            oldValue = newValue;
            this.OnPropertyChanged(propertyName);
            return true;
        }
    }
}
