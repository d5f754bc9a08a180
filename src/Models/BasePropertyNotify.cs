/*
 * Base for bindable models. OnPropertyChanged raises PropertyChanged and defaults the name to the
 * calling member, so setters can call it without arguments.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace OrbiterApp.Models
{
    public class BasePropertyNotify : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
