/*
 * Holds one bindable flag, starting false, whose setter announces each assignment through
 * PropertyChanged.
 */
namespace RalviDor
{
    using System.ComponentModel;
    public class ContextMenuImportIsChecked : INotifyPropertyChanged
    {
        private bool _contextMenuLaptopModusAn = false;
        public bool ContextMenuLaptopModusAn
        {
            get
            {
                return _contextMenuLaptopModusAn;
            }
            set
            {
                _contextMenuLaptopModusAn = value;
                // Fires on every set, even when the value is unchanged; the string must match the
                // property name exactly, or bindings ignore the change.
                NotifyPropertyChanged("ContextMenuLaptopModusAn");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            // Without subscribers the delegate is null, so nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
