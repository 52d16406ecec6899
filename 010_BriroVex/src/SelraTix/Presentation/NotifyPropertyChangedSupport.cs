/*
 * Base for view models that raise PropertyChanged, either with plain event args or with a subclass
 * that also carries the previous and new value.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SelraTix.Presentation
{
    public abstract class NotifyPropertyChangedSupport : INotifyPropertyChanged
    {
        /// <summary>
        /// Assigns and notifies unconditionally, even when the value is unchanged; the caller's
        /// member name fills propertyName.
        /// </summary>
        protected virtual void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;

            OnPropertyChanged(propertyName);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged<T>(string propertyName, T previousValue, T newValue)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedExtensionEventArgs<T>(propertyName, previousValue, newValue));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// Listeners can cast the event args to this type to read both sides of a change.
    /// </summary>
    public class PropertyChangedExtensionEventArgs<T> : PropertyChangedEventArgs
    {
        public T PreviousValue { get; private set; }

        public T NewValue { get; private set; }

        public PropertyChangedExtensionEventArgs(string propertyName, T previousValue, T newValue) : base(propertyName)
        {
            PreviousValue = previousValue;
            NewValue = newValue;
        }
    }
}
