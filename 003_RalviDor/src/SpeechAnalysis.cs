/*
 * Defines five bindable data classes and one nested enum. Each class implements
 * INotifyPropertyChanged the same way: every setter stores the value in a private field and then
 * raises PropertyChanged with the property's name. The classes hold no logic between properties,
 * so paired values such as the two sort directions or the two file lengths are kept consistent
 * only by whoever assigns them. Defaults come from field initializers, some of which are declared
 * after the properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;

namespace RalviDor
{
    /// <summary>
    /// Holds one column's sort settings; the three rank flags and the two direction flags are
    /// independent booleans, and no setter clears another.
    /// </summary>
    public class ColumnSorting : INotifyPropertyChanged
    {
        #region Feld
        /// <summary>
        /// Backs the FieldName property, not a property of the same name.
        /// </summary>
        private int columnFieldName;
        private bool columnSortFirst;
        private bool columnSortSecond;
        private bool columnSortThird;
        private bool columnSortDirectionAscending;
        #endregion

        #region Property
        /// <summary>
        /// The string passed to NotifyPropertyChanged must match the property name exactly, or a
        /// binding listening for this property is never refreshed.
        /// </summary>
        public string ColumnName
        {
            get { return columnName; }
            set { columnName = value; NotifyPropertyChanged("ColumnName"); }
        }

        public string FieldNameString
        {
            get { return fieldNameString; }
            set { fieldNameString = value; NotifyPropertyChanged("FieldNameString"); }
        }

        /// <summary>
        /// Exposed as FieldName but stored in columnFieldName, so a search for a "fieldName" field
        /// finds nothing.
        /// </summary>
        public int FieldName
        {
            get { return columnFieldName; }
            set { columnFieldName = value; NotifyPropertyChanged("FieldName"); }
        }

        public bool ColumnSortFirst
        {
            get { return columnSortFirst; }
            set { columnSortFirst = value; NotifyPropertyChanged("ColumnSortFirst"); }
        }

        public bool ColumnSortSecond
        {
            get { return columnSortSecond; }
            set { columnSortSecond = value; NotifyPropertyChanged("ColumnSortSecond"); }
        }

        public bool ColumnSortThird
        {
            get { return columnSortThird; }
            set { columnSortThird = value; NotifyPropertyChanged("ColumnSortThird"); }
        }

        /// <summary>
        /// Defaults to false while ColumnSortDirectionDescending defaults to true, so a new
        /// instance reads as descending; setting this to true leaves Descending true as well.
        /// </summary>
        public bool ColumnSortDirectionAscending
        {
            get { return columnSortDirectionAscending; }
            set { columnSortDirectionAscending = value; NotifyPropertyChanged("ColumnSortDirectionAscending"); }
        }

        public bool ColumnSortDirectionDescending
        {
            get { return columnSortDirectionDescending; }
            set { columnSortDirectionDescending = value; NotifyPropertyChanged("ColumnSortDirectionDescending"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event even when the new value equals the old one, because no setter compares
        /// values before calling this.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            // With no subscribers the event is null and the call does nothing, so the properties
            // work on objects that are never bound.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        #region Feld
        /// <summary>
        /// These initializers run at construction like those in the first region; their position
        /// after the properties does not change order or defaults.
        /// </summary>
        string columnName = string.Empty;
        string fieldNameString = string.Empty;
        bool columnSortDirectionDescending = true;
        #endregion
    }

    /// <summary>
    /// Holds one column's visibility settings. A new instance shows the column in the main row
    /// only, with the invisibility option enabled but not selected.
    /// </summary>
    public class ColumnOptions : INotifyPropertyChanged
    {
        #region Feld
        private int columnFieldName;
        private bool showColumnDetails;
        private bool showColumnInvisibility;
        #endregion

        #region Property
        public string ColumnName
        {
            get { return columnName; }
            set { columnName = value; NotifyPropertyChanged("ColumnName"); }
        }

        public int FieldName
        {
            get { return columnFieldName; }
            set { columnFieldName = value; NotifyPropertyChanged("FieldName"); }
        }

        /// <summary>
        /// Defaults to true through the initializer on showColumnMainRow further down, unlike
        /// ShowColumnDetails and ShowColumnInvisibility, which start false.
        /// </summary>
        public bool ShowColumnMainRow
        {
            get { return showColumnMainRow; }
            set { showColumnMainRow = value; NotifyPropertyChanged("ShowColumnMainRow"); }
        }

        public bool ShowColumnDetails
        {
            get { return showColumnDetails; }
            set { showColumnDetails = value; NotifyPropertyChanged("ShowColumnDetails"); }
        }

        public bool ShowColumnInvisibility
        {
            get { return showColumnInvisibility; }
            set { showColumnInvisibility = value; NotifyPropertyChanged("ShowColumnInvisibility"); }
        }

        /// <summary>
        /// Starts true; this class does not tie it to ShowColumnInvisibility, so turning it off
        /// leaves that flag as it was.
        /// </summary>
        public bool EnableOptionInivisibility
        {
            get { return enableOptionInivisibility; }
            set { enableOptionInivisibility = value; NotifyPropertyChanged("EnableOptionInivisibility"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        #region Feld
        string columnName = string.Empty;
        bool showColumnMainRow = true;
        bool enableOptionInivisibility = true;
        #endregion
    }

    /// <summary>
    /// Pairs a device name and path with an observable collection of child entries for tree
    /// display.
    /// </summary>
    public class TreeImportViewList : INotifyPropertyChanged
    {
        #region Feld
        private string deviceName = string.Empty;
        private string devicePath = string.Empty;
        private bool deviceVisible = false;
        /// <summary>
        /// Each instance starts with its own empty collection, so Child is never null unless it is
        /// assigned null.
        /// </summary>
        private ObservableCollection<Item> _child = new ObservableCollection<Item>();
        #endregion

        #region Property
        public string DeviceName
        {
            get { return deviceName; }
            set { deviceName = value; NotifyPropertyChanged("DeviceName"); }
        }

        public string DevicePath
        {
            get { return devicePath; }
            set { devicePath = value; NotifyPropertyChanged("DevicePath"); }
        }

        public bool DeviceVisible
        {
            get { return deviceVisible; }
            set { deviceVisible = value; NotifyPropertyChanged("DeviceVisible"); }
        }

        /// <summary>
        /// Replacing the collection raises PropertyChanged for "Child", but adding or removing
        /// items only raises the collection's own CollectionChanged, not PropertyChanged on this
        /// object.
        /// </summary>
        public ObservableCollection<Item> Child
        {
            get { return _child; }
            set { _child = value; NotifyPropertyChanged("Child"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        /// <summary>
        /// A nested enum, so outside code names it TreeImportViewList.ProcessingDNImportKeys.
        /// Values are numbered by position from 0 (ChooseImportFolder) to 12
        /// (IsPlayerRecorderBusy). Inserting a member shifts the numbers of all later ones, which
        /// matters wherever the numeric value is stored or compared.
        /// </summary>
        public enum ProcessingDNImportKeys
        {
            ChooseImportFolder,
            PlayConvertedFiles,
            ImportFilesToWF,
            PreviewWithEOL,
            SendToBGSR,
            SendOneMailShot,
            ChangeViewToDictationView,
            SendMail,
            StartiPhoneFTP,
            PrintGroupCommand,
            PrintGroup,
            IsDragonInstalledAndAbo,
            IsPlayerRecorderBusy,
        }
    }

    /// <summary>
    /// Describes one file offered for import, holding both a FileInfo and an import-specific info
    /// object next to plain display strings.
    /// </summary>
    public class ImportFileList : INotifyPropertyChanged
    {
        #region Feld
        private bool waveSymbol = true;
        private string fileName = string.Empty;
        private string fileFullPath = string.Empty;
        /// <summary>
        /// Starts null, as dictationFileInfo does, until a caller assigns it.
        /// </summary>
        private ValreRia.Import.ImportFileInfo importOneFileInfo;
        /// <summary>
        /// Evaluated once per instance at construction, so an unassigned FileCreatedDate shows when
        /// the object was created, not the file.
        /// </summary>
        private DateTime fileCreatedDate = DateTime.Now;
        private string fileLength = string.Empty;
        private int fileLengthSeconds = 0;
        private FileInfo dictationFileInfo;
        #endregion

        #region Property
        public ValreRia.Import.ImportFileInfo ImportOneFileInfo
        {
            get { return importOneFileInfo; }
            set { importOneFileInfo = value; NotifyPropertyChanged("ImportOneFileInfo"); }
        }

        public bool WaveSymbol
        {
            get { return waveSymbol; }
            set { waveSymbol = value; NotifyPropertyChanged("WaveSymbol"); }
        }

        public string FileName
        {
            get { return fileName; }
            set { fileName = value; NotifyPropertyChanged("FileName"); }
        }

        public string FileFullPath
        {
            get { return fileFullPath; }
            set { fileFullPath = value; NotifyPropertyChanged("FileFullPath"); }
        }

        public DateTime FileCreatedDate
        {
            get { return fileCreatedDate; }
            set { fileCreatedDate = value; NotifyPropertyChanged("FileCreatedDate"); }
        }

        /// <summary>
        /// Kept as display text independent of FileLengthSeconds; this class never derives one from
        /// the other, so a caller that sets only one leaves the other at its default, empty or 0.
        /// </summary>
        public string FileLength
        {
            get { return fileLength; }
            set { fileLength = value; NotifyPropertyChanged("FileLength"); }
        }

        public int FileLengthSeconds
        {
            get { return fileLengthSeconds; }
            set { fileLengthSeconds = value; NotifyPropertyChanged("FileLengthSeconds"); }
        }

        public FileInfo DictationFileInfo
        {
            get { return dictationFileInfo; }
            set { dictationFileInfo = value; NotifyPropertyChanged("DictationFileInfo"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion
    }

    /// <summary>
    /// Describes an import source device, holding a name, a hidden name, a real path, the path
    /// shown to the user and the file extensions it accepts.
    /// </summary>
    public class ImportDeviceList : INotifyPropertyChanged
    {
        #region Feld
        private string deviceName = string.Empty;
        private string deviceHiddenName = string.Empty;
        private string devicePath = string.Empty;
        /// <summary>
        /// Each instance gets its own empty list, so extensions added to one device are not shared
        /// with another.
        /// </summary>
        private List<string> extensionList = new List<string>();
        private bool deviceVisible = false;
        private string shownPath = string.Empty;
        private bool deviceManuell = false;
        #endregion

        #region Property
        public string DeviceName
        {
            get { return deviceName; }
            set { deviceName = value; NotifyPropertyChanged("DeviceName"); }
        }

        public string DeviceHiddenName
        {
            get { return deviceHiddenName; }
            set { deviceHiddenName = value; NotifyPropertyChanged("DeviceHiddenName"); }
        }

        public string DevicePath
        {
            get { return devicePath; }
            set { devicePath = value; NotifyPropertyChanged("DevicePath"); }
        }

        /// <summary>
        /// List&lt;string&gt; raises no change events, so adding to or removing from the returned
        /// list updates no binding; only assigning a new list raises PropertyChanged.
        /// </summary>
        public List<string> ExtensionList
        {
            get { return extensionList; }
            set { extensionList = value; NotifyPropertyChanged("ExtensionList"); }
        }

        public bool DeviceVisible
        {
            get { return deviceVisible; }
            set { deviceVisible = value; NotifyPropertyChanged("DeviceVisible"); }
        }

        /// <summary>
        /// Stored apart from DevicePath with no syncing here, so it can differ from the real path,
        /// for example a shortened form for display.
        /// </summary>
        public string ShownPath
        {
            get { return shownPath; }
            set { shownPath = value; NotifyPropertyChanged("ShownPath"); }
        }

        /// <summary>
        /// Starts false; like every other flag here it is just stored, and nothing in this class
        /// acts on it.
        /// </summary>
        public bool DeviceManuell
        {
            get { return deviceManuell; }
            set { deviceManuell = value; NotifyPropertyChanged("DeviceManuell"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion
    }
}
