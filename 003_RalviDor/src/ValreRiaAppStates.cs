/*
 * Keeps display state as bindable properties. Each setter stores the value and raises
 * PropertyChanged with the property's name, even when the value is unchanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace RalviDor
{
    public class ValreRiaAppStates : INotifyPropertyChanged
    {

        private bool _userImageVisible = true;
        public bool UserImageVisible
        {
            get { return _userImageVisible; }
            set { _userImageVisible = value; NotifyPropertyChanged("UserImageVisible"); }
        }

        private bool _isEncrypted = false;
        public bool IsEncrypted
        {
            get { return _isEncrypted; }
            set { _isEncrypted = value; NotifyPropertyChanged("IsEncrypted"); }
        }


        /// <summary>
        /// The media state is kept as a string and starts as "0". It is not a number or an enum.
        /// </summary>
        private string _mediaState = "0";
        public string MediaState
        {
            get { return _mediaState; }
            set { _mediaState = value; NotifyPropertyChanged("MediaState"); }
        }

        /// <summary>
        /// UserImage starts null while UserImageVisible starts true, so a bound view may show an
        /// empty image until it is assigned.
        /// </summary>
        private BitmapImage userImage;
        public BitmapImage UserImage
        {
            get { return userImage; }
            set { userImage = value;  NotifyPropertyChanged("UserImage"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Nothing is raised when no handler is attached.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
