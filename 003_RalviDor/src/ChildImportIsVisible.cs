/*
 * Raises PropertyChanged with a given property name for subscribed listeners such as bindings.
 */
namespace RalviDor
{
    using System.ComponentModel;
    public class ChildImportIsVisible : INotifyPropertyChanged
    {
        
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            // Skips raising when nothing has subscribed, since invoking a null delegate throws.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

    }
}
