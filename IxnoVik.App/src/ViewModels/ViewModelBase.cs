/*
 * Stores each bindable property's value in a dictionary keyed by the caller's member name, which
 * CallerMemberName fills in when a property's getter or setter calls GetValue or SetValue.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace IxnoVik.App.ViewModels
{
    /// <summary>
    /// Bindable values kept by property name; PropertyChanged is raised only when a value changes.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        protected T GetValue<T>([CallerMemberName] string propertyName = null)
        {
            // A name that was never set reads as default(T). A value stored under the same name
            // with another type makes the cast throw.
            return _values.TryGetValue(propertyName, out var value) ? (T)value : default(T);
        }

        protected void SetValue<T>(T value, [CallerMemberName] string propertyName = null)
        {
            // Because equality is checked against the current value, setting false on a bool that
            // was never set stores nothing and raises no event.
            if (EqualityComparer<T>.Default.Equals(GetValue<T>(propertyName), value))
            {
                return;
            }

            _values[propertyName] = value;
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }
    }
}
