/*
 * Exposes one bindable string, Current_device; each set raises PropertyChanged named
 * "Current_device" through CallerMemberName, even when the value is unchanged, so bound WPF
 * controls refresh.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CalteNor.Alririo_Class
{
    public class Alririo_DataBinding : INotifyPropertyChanged
    {
        private string _current_device;
        public string Current_device
        {
            get { return _current_device; }
            set { _current_device = value; OnPropertyChanged(); }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
