/*
 * Groups a folder's path and image text with the dictations it holds, and keeps a shared static
 * list of dictations selected in the grid. FolderDictationList is an ObservableCollection with no
 * initializer, so it is null until assigned.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;


namespace RalviDor
{
    //class contain Folderinformation
    public class FolderInfo : INotifyPropertyChanged
    {
        // notifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }



        //Folderpath
        private string folderPath = string.Empty;
        public string FolderPath { get { return folderPath; } set { folderPath = value; NotifyPropertyChanged("FolderPath"); } }

        //folderimage
        private string folderImage = string.Empty;
        public string FolderImage { get { return folderImage; } set { folderImage = value; NotifyPropertyChanged("FolderImage"); } }

        //List of Dictations
        public ObservableCollection<DictationList> FolderDictationList { get; set; }
    }



    /// <summary>
    /// selectedDictation is static, so one list is shared by all code in the assembly. It stays
    /// null until assigned, and as a BindingList it raises ListChanged when items are added or
    /// removed.
    /// </summary>
    internal class DictationListing
    {
        //List to contain selected Dictations in the datagrid
        internal static BindingList<DictationList> selectedDictation { get; set; }
    }

}
