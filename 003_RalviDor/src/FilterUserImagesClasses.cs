/*
 * Holds one observable flag, IsOnlyOneTree, which starts true so a WPF binding can follow it.
 * Every set raises PropertyChanged for that name, even when the value does not change.
 */
using System;
using System.ComponentModel;

namespace RalviDor
{
    public class FilterUserImagesClasses: INotifyPropertyChanged
    {
        private bool _isOnlyOneTree = true;
        public bool IsOnlyOneTree
        {
            get { return this._isOnlyOneTree; }
            set
            {
                this._isOnlyOneTree = value;
                this.NotifyPropertyChanged("IsOnlyOneTree");
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
