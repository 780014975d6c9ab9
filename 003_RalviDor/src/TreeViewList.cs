/*
 * Binding models for the dictation tree and the user view: TreeViewList describes one folder node,
 * StatisticFolderDetail one file-type row of its statistics, and UserImageList one user entry kept
 * in UserImageListing's static BindingList. Each property with a backing field stores the value
 * and then raises PropertyChanged with its own name, without comparing against the old value, so
 * assigning an equal value still notifies. The auto-properties FolderStatistics, ListOfFiles and
 * those of IsSilhoutteImage raise nothing. UriToCachedImageConverter turns a path or URI string
 * into a BitmapImage that is fully loaded at once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace RalviDor
{
    /// <summary>
    /// TreeViewList is the main data sourch for the TreeView
    /// </summary>
    class TreeViewList : INotifyPropertyChanged
    {
        /// <summary>
        /// A new node starts unselected, with the sync view off, auto-write hidden, not encrypted
        /// and not locked.
        /// </summary>
        private bool selectedVModeSyncFolder = false;
        private bool viewVModeSyncFolder = false;
        private bool selectedAutoWriteVisible = false;
        /// <summary>
        /// IsAutoWrite is text rather than a bool and starts as "-1", so any code or binding that
        /// tests it compares strings.
        /// </summary>
        private string isAutoWrite = "-1";
        private bool isfolderencrypted = false;
        private bool lockeddirectory = false;


        private string path = string.Empty; //the folder path
        public bool SelectedVModeSyncFolder
        {
            get { return selectedVModeSyncFolder; }
            set
            {
                selectedVModeSyncFolder = value;
                NotifyPropertyChanged("SelectedVModeSyncFolder");
            }
        }


        public bool ViewVModeSyncFolder
        {
            get { return viewVModeSyncFolder; }
            set
            {
                viewVModeSyncFolder = value;
                NotifyPropertyChanged("ViewVModeSyncFolder");
            }
        }

        public bool SelectedAutoWriteVisible
        {
            get { return selectedAutoWriteVisible; }
            set
            {
                selectedAutoWriteVisible = value;
                NotifyPropertyChanged("SelectedAutoWriteVisible");
            }
        }

        public string IsAutoWrite
        {
            get { return isAutoWrite; }
            set
            {
                isAutoWrite = value;
                NotifyPropertyChanged("IsAutoWrite");
            }
        }

        public bool IsFolderEncrypted
        {
            get { return isfolderencrypted; }
            set
            {
                isfolderencrypted = value;
                NotifyPropertyChanged("IsFolderEncrypted");
            }
        }

        public bool LockedDirectory
        {
            get { return lockeddirectory; }
            set
            {
                lockeddirectory = value;
                NotifyPropertyChanged("LockedDirectory");
            }
        }

        /// <summary>
        /// Setting Path doesn't touch Name or OldName; the three strings are kept separately.
        /// </summary>
        public string Path
        {
            get { return path; }
            set
            {
                path = value;
                NotifyPropertyChanged("Path");
            }
        }

        private string sclipFilePath = string.Empty; //the current sclip path, only available for folders that have sclip files
        public string SclipFilePath
        {
            get { return sclipFilePath; }
            set
            {
                sclipFilePath = value;
                NotifyPropertyChanged("SclipFilePath");
            }
        }

        private string name = string.Empty; //the current folder name
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                NotifyPropertyChanged("Name");
            }
        }

        private string oldName = string.Empty; //the last name of the folder that was accepted
        /// <summary>
        /// the last name of the folder that was accepted
        /// </summary>
        public string OldName
        {
            get { return oldName; }
            set
            {
                oldName = value;
                NotifyPropertyChanged("OldName");
            }
        }




        /// <summary>
        /// Starts false and, like the other flags, only stores its value and notifies.
        /// </summary>
        private bool isFrist = false;
        public bool IsFrist
        {
            get { return isFrist; }
            set
            {
                isFrist = value;
                NotifyPropertyChanged("IsFrist");
            }
        }




        private bool isSelected = false; // needed to scroll to the selected folder
        /// <summary>
        /// The setter only stores the value and notifies; any scrolling to the node has to be done
        /// by whoever listens to PropertyChanged.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }


        private bool isOwnUser = false;   //true if it is the folder from the logged in user.
        public bool IsOwnUser
        {
            get { return isOwnUser; }
            set
            {
                isOwnUser = value;
                NotifyPropertyChanged("IsOwnUser");
            }
        }

        /// <summary>
        /// The only flag of this class that starts true.
        /// </summary>
        private bool isGo = true;
        public bool IsGo
        {
            get { return isGo; }
            set
            {
                isGo = value;
                NotifyPropertyChanged("IsGo");
            }
        }


        /// <summary>
        /// The counts are held as text and start as string.Empty rather than "0", so callers format
        /// them before assigning.
        /// </summary>
        private string unFinishedFilesCount = string.Empty; //number of unfinished files in the current folder
        public string UnFinishedFilesCount
        {
            get { return unFinishedFilesCount; }
            set
            {
                unFinishedFilesCount = value;
                NotifyPropertyChanged("UnFinishedFilesCount");
            }
        }


        private string finishedFilesCount = string.Empty; //number of finished files in the current folder
        public string FinishedFilesCount
        {
            get { return finishedFilesCount; }
            set
            {
                finishedFilesCount = value;
                NotifyPropertyChanged("FinishedFilesCount");
            }
        }

        private string userImagePathFile = string.Empty; //the Image path name
        /// <summary>
        /// UserImagePathFile holds a path, while UserImagePath holds the decoded image; setting one
        /// doesn't update the other.
        /// </summary>
        public string UserImagePathFile
        {
            get { return userImagePathFile; }
            set
            {
                userImagePathFile = value;
                NotifyPropertyChanged("UserImagePathFile");
            }
        }


        private BitmapImage userImagePath;
        public BitmapImage UserImagePath
        {
            get
            {
                return userImagePath;
            }
            set
            {
                userImagePath = value;
                NotifyPropertyChanged("UserImagePath");
            }
        }

        /// <summary>
        /// Starts at 0 and isn't checked against the image or the file; callers set it alongside
        /// the image.
        /// </summary>
        private long userImageLength;
        public long UserImageLength
        {
            get
            {
                return userImageLength;
            }
            set
            {
                userImageLength = value;
                NotifyPropertyChanged("UserImageLength");
            }
        }
        private string emailOfUser = string.Empty; //the eMail address of the user
        public string EMailOfUser
        {
            get { return emailOfUser; }
            set
            {
                emailOfUser = value;
                NotifyPropertyChanged("EMailOfUser");
            }
        }
        private string imageUserName = string.Empty; //the user name of the user
        public string ImageUserName
        {
            get { return imageUserName; }
            set
            {
                imageUserName = value;
                NotifyPropertyChanged("ImageUserName");
            }
        }

        private bool isFolderCheck = false;
        public bool IsFolderCheck
        {
            get
            {
                return isFolderCheck;
            }
            set
            {
                isFolderCheck = value;
                NotifyPropertyChanged("IsFolderCheck");
            }
        }

        private bool isFolderFavorite = false;
        public bool IsFolderFavorite
        {
            get
            {
                return isFolderFavorite;
            }
            set
            {
                isFolderFavorite = value;
                NotifyPropertyChanged("IsFolderFavorite");
            }
        }

        /// <summary>
        /// Null until assigned. Because this auto-property raises no PropertyChanged, replacing the
        /// collection isn't seen by existing bindings, while additions show up through the
        /// collection's own change events.
        /// </summary>
        public ObservableCollection<StatisticFolderDetail> FolderStatistics { get; set; } = null;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// PropertyChanged is raised only when a handler is attached; the name passed has to equal
        /// the property name exactly, or WPF won't refresh the right binding.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

    }

    /// <summary>
    /// One row of the detailed statistics; each number has a separate display text, and setting
    /// SumOfFiles or SumOfFilesTime leaves the matching text unchanged, so callers set both.
    /// </summary>
    class StatisticFolderDetail : INotifyPropertyChanged
    {
        private string keyOfFilesType = string.Empty; //key of files type in detailed statistic
        public string KeyOfFilesType
        {
            get { return keyOfFilesType; }
            set
            {
                keyOfFilesType = value;
                NotifyPropertyChanged("KeyOfFilesType");
            }
        }
        private string textOfFilesType = string.Empty; //text of files type in detailed statistic
        public string TextOfFilesType
        {
            get { return textOfFilesType; }
            set
            {
                textOfFilesType = value;
                NotifyPropertyChanged("TextOfFilesType");
            }
        }
        private string pathOfParent = string.Empty; //path of files type Folder
        /// <summary>
        /// PathOfParent and PathOfFilesType are independent strings; nothing here derives one from
        /// the other.
        /// </summary>
        public string PathOfParent
        {
            get { return pathOfParent; }
            set
            {
                pathOfParent = value;
                NotifyPropertyChanged("PathOfParent");
            }
        }
        private string pathOfFilesType = string.Empty; //path of files type Folder
        public string PathOfFilesType
        {
            get { return pathOfFilesType; }
            set
            {
                pathOfFilesType = value;
                NotifyPropertyChanged("PathOfFilesType");
            }
        }
        private bool isSelected = false;
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }
        private int sumOfFiles = 0;
        public int SumOfFiles
        {
            get
            {
                return sumOfFiles;
            }
            set
            {
                sumOfFiles = value;
                NotifyPropertyChanged("SumOfFiles");
            }
        }
        private string sumOfFilesText = string.Empty; //text of files type in detailed statistic
        public string SumOfFilesText
        {
            get { return sumOfFilesText; }
            set
            {
                sumOfFilesText = value;
                NotifyPropertyChanged("SumOfFilesText");
            }
        }
        private int sumOfFilesTime = 0;
        /// <summary>
        /// A plain int with no unit fixed here; SumOfFilesTimeText carries whatever formatted form
        /// the caller assigns.
        /// </summary>
        public int SumOfFilesTime
        {
            get
            {
                return sumOfFilesTime;
            }
            set
            {
                sumOfFilesTime = value;
                NotifyPropertyChanged("SumOfFilesTime");
            }
        }
        private string sumOfFilesTimeText = string.Empty; //text of files type in detailed statistic
        public string SumOfFilesTimeText
        {
            get { return sumOfFilesTimeText; }
            set
            {
                sumOfFilesTimeText = value;
                NotifyPropertyChanged("SumOfFilesTimeText");
            }
        }

        /// <summary>
        /// Null until assigned, and a plain List, so adding files raises no change notification.
        /// </summary>
        public List<FileInfo> ListOfFiles { get; set; } = null;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Same notification pattern as in TreeViewList.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }

    class UriToCachedImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // A null binding value gives no image.
            if (value == null)
            {
                return null;
            }

            // The text has to form an absolute URI or a rooted file path, because new Uri throws
            // UriFormatException on a relative one.
            if (!string.IsNullOrEmpty(value.ToString()))
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(value.ToString());
                // OnLoad decodes the whole image during EndInit and releases the source, so the
                // image file can be replaced or deleted while the picture is shown.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.EndInit();
                return image;
            }
            // An empty string also gives no image.
            return null;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // The converter supports only one-way bindings, so ConvertBack always throws.
            throw new NotImplementedException(
                "Two way conversion is not supported.");
        }
    }
    /// <summary>
    /// Holds informations about the silhouette of the portrait to set the right colors
    /// </summary>
    public class IsSilhoutteImage
    {
        public string Filename { get; set; }
        public long FileSize { get; set; }
        /// <summary>
        /// An int, not a bool, and stored without any check; like the other two properties it
        /// raises no notification.
        /// </summary>
        public int IsSilhouette { get; set; }
    }
    /// <summary>
    /// Holds a BindingList of userImageList for user infos in userProfilWindow, which is the main part of DiktatAnsicht
    /// </summary>
    class UserImageListing
    {
        /// <summary>
        /// Shared static state: null until some code assigns it, and every reader sees the same
        /// list.
        /// </summary>
        internal static System.ComponentModel.BindingList<UserImageList> userImageListing { get; set; }
        /// <summary>
        /// Starts false and is only stored here; no code shown reads it.
        /// </summary>
        internal static bool waitRefresh { get; set; }
    }
    /// <summary>
    /// Implementing INotifyPropertyChanged lets the BindingList in UserImageListing report property
    /// changes on an item as ListChanged events, so list-bound controls refresh.
    /// </summary>
    class UserImageList : INotifyPropertyChanged
    {

        private bool showName = false;
        public bool ShowName
        {
            get { return showName; }
            set
            {
                showName = value;
                NotifyPropertyChanged("ShowName");
            }
        }

        /// <summary>
        /// Starts as "netbasepath" instead of empty, which differs from the other string defaults
        /// of this class.
        /// </summary>
        private string treeKey = "netbasepath";
        public string TreeKey
        {
            get { return treeKey; }
            set
            {
                treeKey = value;
                NotifyPropertyChanged("TreeKey");
            }
        }


        private bool isOwnUser = false;   //true if it is the folder from the logged in user.
        public bool IsOwnUser
        {
            get { return isOwnUser; }
            set
            {
                isOwnUser = value;
                NotifyPropertyChanged("IsOwnUser");
            }
        }

        private bool isShowImage = false;
        public bool IsShowImage
        {
            get { return isShowImage; }
            set
            {
                isShowImage = value;
                NotifyPropertyChanged("IsShowImage");
            }
        }

        private string userName = string.Empty; //the user name
        public string UserName
        {
            get { return userName; }
            set
            {
                userName = value;
                NotifyPropertyChanged("UserName");
            }
        }

        private string sclipFilePath = string.Empty; //the current sclip path, only available for folders that have sclip files
        public string SclipFilePath
        {
            get { return sclipFilePath; }
            set
            {
                sclipFilePath = value;
                NotifyPropertyChanged("SclipFilePath");
            }
        }



        private string userPathImageFile = string.Empty; //the Image path name
        public string UserPathImageFile
        {
            get { return userPathImageFile; }
            set
            {
                userPathImageFile = value;
                NotifyPropertyChanged("UserPathImageFile");
            }
        }


        private string userImagePath = string.Empty;
        /// <summary>
        /// A string here, unlike TreeViewList.UserImagePath, which is a BitmapImage; in this class
        /// the bitmap itself is held by UserImage.
        /// </summary>
        public string UserImagePath
        {
            get { return userImagePath; }
            set
            {
                userImagePath = value;
                NotifyPropertyChanged("UserImagePath");
            }
        }

        private string emailOfUser = string.Empty; //the eMail address of the user
        /// <summary>
        /// the eMail address of the user
        /// </summary>
        public string EMailOfUser
        {
            get { return emailOfUser; }
            set
            {
                emailOfUser = value;
                NotifyPropertyChanged("EMailOfUser");
            }
        }

        private BitmapImage userImage;
        public BitmapImage UserImage
        {
            get
            {
                return userImage;
            }
            set
            {
                userImage = value;
                NotifyPropertyChanged("UserImage");
            }
        }


        private string folderPath = string.Empty; //the path of the userfolder.
        /// <summary>
        /// the path of the arbeitsliste.
        /// </summary>
        public string FolderPath
        {
            // Stored as given, with no trailing backslash added or case changed.
            get { return folderPath; }
            set
            {
                folderPath = value;
                NotifyPropertyChanged("FolderPath");
            }
        }

        private int countUnfinishedDictations = 0; //containes the count of the unfinished Dictations in the arbeitsliste folder.
        /// <summary>
        /// the count of the unfinished Dictations in the arbeitsliste folder
        /// </summary>
        public int CountUnfinishedDictations
        {
            // An int here, whereas TreeViewList keeps its counts as text.
            get { return countUnfinishedDictations; }
            set
            {
                countUnfinishedDictations = value;
                NotifyPropertyChanged("CountUnfinishedDictations");
            }
        }
        private bool isSelected = false;
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }
        /// <summary>
        /// States if the current user has encryption enabled.
        /// </summary>
        private bool isEncrypted = false;
        public bool IsEncrypted
        {
            get { return isEncrypted; }
            set
            {
                isEncrypted = value;
                NotifyPropertyChanged("IsEncrypted");
            }
        }

        private bool isDragonBGSR = false;
        /// <summary>
        /// Starts false and only stores its value and notifies, like the other flags.
        /// </summary>
        public bool IsDragonBGSR
        {
            get
            {
                return isDragonBGSR;
            }
            set
            {
                isDragonBGSR = value;
                NotifyPropertyChanged("IsDragonBGSR");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Same notification pattern as in the other two notifying classes.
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
