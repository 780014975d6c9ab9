/*
 * Holds per-column settings for a table as a change-notifying object: an integer position for each
 * column, a true/false visibility flag for most of them, two free-text column names and a priority
 * text. Each public property wraps one private field declared at the end of the class. Every
 * setter stores the value and then raises PropertyChanged with the property's own name through
 * NotifyPropertyChanged, so a listener is told about every assignment, even one that repeats the
 * current value. The ColumnViewNumber enum and the integer field defaults carry the same numbers,
 * but nothing in the class keeps them in step once a setter changes a field. VisibilityDetails is
 * the one derived value: its getter recomputes it from most of the other visibility flags each
 * time it is read.
 */
using System.ComponentModel;
using System.Windows;

namespace RalviDor
{
    /// <summary>
    /// Column numbers, visibilities and texts
    /// </summary>
    public class FieldInfos : INotifyPropertyChanged
    {
        /// <summary>
        /// Fixed numbering of 32 columns, running from 1 to 32 without gaps. No member has the
        /// value 0, so default(ColumnViewNumber) is an unnamed value. The _columnNumber... fields
        /// and the three ...Integer/SortCreateDate fields start at these numbers, but an enum
        /// member never changes while the matching property can be reassigned at any time.
        /// </summary>
        public enum ColumnViewNumber
        {
            /// <summary>
            /// Numbering starts at 1, not 0, so code that indexes a zero-based collection with
            /// these values has to subtract one itself.
            /// </summary>
            ColumnFilename = 1,
            ColumnDictationStatus = 2,
            ColumnAutoWriteChat = 3,
            ColumnDictationStateDocuments = 4,
            ColumnEncrypted = 5,
            ColumnSTM = 6,
            ColumnRunningNote = 7,
            ColumnDictationStatePhoto = 8,
            ColumnMcWritePrice = 9,
            ColumnNumber = 10,
            ColumnFile = 11,
            ColumnAuthorName = 12,
            ColumnTypist = 13,
            ColumnSendTo = 14,
            ColumnTitle = 15,
            ColumnRealCreateDate = 16,
            ColumnCreateDate = 17,
            ColumnProcessedDate = 18,
            ColumnLength = 19,
            ColumnPriority = 20,
            ColumnScheduleTime = 21,
            ColumnDeleteDictation = 22,
            ColumnNotes = 23,
            ColumnSenderAdress = 24,
            ColumnColumn1 = 25,
            ColumnColumn2 = 26,
            ColumnBGSRID = 27,
            /// <summary>
            /// The enum calls this member ColumnCount, but the matching property is
            /// ColumnNumberCount; both use 28.
            /// </summary>
            ColumnCount = 28,
            ColumnPriorityInteger = 29,
            ColumnFileInteger = 30,
            ColumnFolder = 31,
            ColumnSortCreateDate=32
        }

        /// <summary>
        /// Position for the SortCreateDate entry, starting at 32 as in the enum. This property and
        /// the two after it, like ColumnNumberCount, have no Visibility... counterpart, so they
        /// have no flag to show or hide.
        /// </summary>
        public int ColumnSortCreateDate
        {
            get { return _columnSortCreateDate; }
            set
            {
                _columnSortCreateDate = value;
                NotifyPropertyChanged("ColumnSortCreateDate");
            }
        }
		/// <summary>
		/// Same pattern as every property here: store, then notify under the literal name
		/// "ColumnFileInteger". The string must match the property name exactly; if the property is
		/// renamed and the literal is not, listeners receive a name that no longer exists and do
		/// not refresh this value.
		/// </summary>
		public int ColumnFileInteger
        {
            get { return _columnFileInteger; }
            set
            {
                _columnFileInteger = value;
                NotifyPropertyChanged("ColumnFileInteger");
            }
        }
        public int ColumnPriorityInteger
        {
            get { return _columnPriorityInteger; }
            set
            {
                _columnPriorityInteger = value;
                NotifyPropertyChanged("ColumnPriorityInteger");
            }
        }
        /// <summary>
        /// Position of the Count entry (28). The setter accepts any int, including 0, negatives or
        /// a number another column already uses; nothing here checks range or uniqueness, so two
        /// properties can report the same position.
        /// </summary>
        public int ColumnNumberCount
        {
            get { return _columnNumberCount; }
            set
            {
                _columnNumberCount = value;
                NotifyPropertyChanged("ColumnNumberCount");
            }
        }
        /// <summary>
        /// First of the ColumnNumber... properties, one per remaining enum member. Each starts at
        /// its enum value (here 1) and raises a change notification on every assignment, even when
        /// the new value equals the old one.
        /// </summary>
        public int ColumnNumberFilename
        {
            get { return _columnNumberFilename; }
            set
            {
                _columnNumberFilename = value;
                NotifyPropertyChanged("ColumnNumberFilename");
            }
        }
        /// <summary>
        /// DictationStatus starts at 2, directly after Filename, matching ColumnDictationStatus.
        /// </summary>
        public int ColumnNumberDictationStatus
        {
            get { return _columnNumberDictationStatus; }
            set
            {
                _columnNumberDictationStatus = value;
                NotifyPropertyChanged("ColumnNumberDictationStatus");
            }
        }
        public int ColumnNumberAutoWriteChat
        {
            get { return _columnNumberAutoWriteChat; }
            set
            {
                _columnNumberAutoWriteChat = value;
                NotifyPropertyChanged("ColumnNumberAutoWriteChat");
            }
        }
        /// <summary>
        /// DeleteDictation is numbered 22, between ScheduleTime (21) and Notes (23), although it is
        /// declared among the early properties. Declaration order here does not follow column
        /// order, so read positions from the field values, not from the layout.
        /// </summary>
        public int ColumnNumberDeleteDictation
        {
            get { return _columnNumberDeleteDictation; }
            set
            {
                _columnNumberDeleteDictation = value;
                NotifyPropertyChanged("ColumnNumberDeleteDictation");
            }
        }
        public int ColumnNumberDictationStateDocuments
        {
            get { return _columnNumberDictationStateDocuments; }
            set
            {
                _columnNumberDictationStateDocuments = value;
                NotifyPropertyChanged("ColumnNumberDictationStateDocuments");
            }
        }
        public int ColumnNumberEncrypted
        {
            get { return _columnNumberEncrypted; }
            set
            {
                _columnNumberEncrypted = value;
                NotifyPropertyChanged("ColumnNumberEncrypted");
            }
        }
        public int ColumnNumberAuthorName
        {
            get { return _columnNumberAuthorName; }
            set
            {
                _columnNumberAuthorName = value;
                NotifyPropertyChanged("ColumnNumberAuthorName");
            }
        }
        public int ColumnNumberScheduleTime
        {
            get { return _columnNumberScheduleTime; }
            set
            {
                _columnNumberScheduleTime = value;
                NotifyPropertyChanged("ColumnNumberScheduleTime");
            }
        }
        public int ColumnNumberLength
        {
            get { return _columnNumberLength; }
            set
            {
                _columnNumberLength = value;
                NotifyPropertyChanged("ColumnNumberLength");
            }
        }
        public int ColumnNumberFile
        {
            get { return _columnNumberFile; }
            set
            {
                _columnNumberFile = value;
                NotifyPropertyChanged("ColumnNumberFile");
            }
        }
        public int ColumnNumberNumber
        {
            get { return _columnNumberNumber; }
            set
            {
                _columnNumberNumber = value;
                NotifyPropertyChanged("ColumnNumberNumber");
            }
        }
        public int ColumnNumberCreateDate
        {
            get { return _columnNumberCreateDate; }
            set
            {
                _columnNumberCreateDate = value;
                NotifyPropertyChanged("ColumnNumberCreateDate");
            }
        }
        public int ColumnNumberNotes
        {
            get { return _columnNumberNotes; }
            set
            {
                _columnNumberNotes = value;
                NotifyPropertyChanged("ColumnNumberNotes");
            }
        }
        public int ColumnNumberTypist
        {
            get { return _columnNumberTypist; }
            set
            {
                _columnNumberTypist = value;
                NotifyPropertyChanged("ColumnNumberTypist");
            }
        }
        /// <summary>
        /// Column1 and Column2 (25 and 26) are the only columns that also have a name property,
        /// Column1Name and Column2Name further down.
        /// </summary>
        public int ColumnNumberColumn1
        {
            get { return _columnNumberColumn1; }
            set
            {
                _columnNumberColumn1 = value;
                NotifyPropertyChanged("ColumnNumberColumn1");
            }
        }
        public int ColumnNumberColumn2
        {
            get { return _columnNumberColumn2; }
            set
            {
                _columnNumberColumn2 = value;
                NotifyPropertyChanged("ColumnNumberColumn2");
            }
        }
        public int ColumnNumberBGSRID
        {
            get { return _columnNumberBGSRID; }
            set
            {
                _columnNumberBGSRID = value;
                NotifyPropertyChanged("ColumnNumberBGSRID");
            }
        }
        public int ColumnNumberPriority
        {
            get { return _columnNumberPriority; }
            set
            {
                _columnNumberPriority = value;
                NotifyPropertyChanged("ColumnNumberPriority");
            }
        }
        public int ColumnNumberTitle
        {
            get { return _columnNumberTitle; }
            set
            {
                _columnNumberTitle = value;
                NotifyPropertyChanged("ColumnNumberTitle");
            }
        }
        /// <summary>
        /// STM starts at 6, between Encrypted (5) and RunningNote (7).
        /// </summary>
        public int ColumnNumberSTM
        {
            get { return _columnNumberSTM; }
            set
            {
                _columnNumberSTM = value;
                NotifyPropertyChanged("ColumnNumberSTM");
            }
        }
        public int ColumnNumberSenderAdress
        {
            get { return _columnNumberSenderAdress; }
            set
            {
                _columnNumberSenderAdress = value;
                NotifyPropertyChanged("ColumnNumberSenderAdress");
            }
        }
        public int ColumnNumberRunningNote
        {
            get { return _columnNumberRunningNote; }
            set
            {
                _columnNumberRunningNote = value;
                NotifyPropertyChanged("ColumnNumberRunningNote");
            }
        }
        public int ColumnNumberSendTo
        {
            get { return _columnNumberSendTo; }
            set
            {
                _columnNumberSendTo = value;
                NotifyPropertyChanged("ColumnNumberSendTo");
            }
        }
        public int ColumnNumberProcessedDate
        {
            get { return _columnNumberProcessedDate; }
            set
            {
                _columnNumberProcessedDate = value;
                NotifyPropertyChanged("ColumnNumberProcessedDate");
            }
        }
        public int ColumnNumberRealCreateDate
        {
            get { return _columnNumberRealCreateDate; }
            set
            {
                _columnNumberRealCreateDate = value;
                NotifyPropertyChanged("ColumnNumberRealCreateDate");
            }
        }
        /// <summary>
        /// McWritePrice (9) and DictationStatePhoto (8) below are two of the four columns whose
        /// visibility flags do not feed VisibilityDetails.
        /// </summary>
        public int ColumnNumberMcWritePrice
        {
            get { return _columnNumberMcWritePrice; }
            set
            {
                _columnNumberMcWritePrice = value;
                NotifyPropertyChanged("ColumnNumberMcWritePrice");
            }
        }
        public int ColumnNumberDictationStatePhoto
        {
            get { return _columnNumberDictationStatePhoto; }
            set
            {
                _columnNumberDictationStatePhoto = value;
                NotifyPropertyChanged("ColumnNumberDictationStatePhoto");
            }
        }
        public int ColumnNumberFolder
        {
            get { return _columnNumberFolder; }
            set
            {
                _columnNumberFolder = value;
                NotifyPropertyChanged("ColumnNumberFolder");
            }
        }
       /// <summary>
       /// First of the visibility flags. Every backing field is a plain bool, so every column
       /// starts hidden (false) until a caller sets it. Setting a flag raises only its own name and
       /// never raises VisibilityDetails, even when the derived value changes as a result.
       /// </summary>
       public bool VisibilityPriority
        {
            get { return _visibilityPriority; }
            set
            {
                _visibilityPriority = value;
                NotifyPropertyChanged("VisibilityPriority");
            }
        }
        /// <summary>
        /// Filename visibility is one of the four flags left out of the VisibilityDetails
        /// calculation, with DeleteDictation, McWritePrice and DictationStatePhoto. Showing only
        /// the filename therefore keeps VisibilityDetails false.
        /// </summary>
        public bool VisibilityFilename
        {
            get { return _visibilityFilename; }
            set
            {
                _visibilityFilename = value;
                NotifyPropertyChanged("VisibilityFilename");
            }
        }
        public bool VisibilityDictationStatus
        {
            get { return _visibilityDictationStatus; }
            set
            {
                _visibilityDictationStatus = value;
                NotifyPropertyChanged("VisibilityDictationStatus");
            }
        }
        public bool VisibilityAutoWriteChat
        {
            get { return _visibilityAutoWriteChat; }
            set
            {
                _visibilityAutoWriteChat = value;
                NotifyPropertyChanged("VisibilityAutoWriteChat");
            }
        }
        /// <summary>
        /// Also excluded from VisibilityDetails: turning this on alone leaves the derived flag
        /// false.
        /// </summary>
        public bool VisibilityDeleteDictation
        {
            get { return _visibilityDeleteDictation; }
            set
            {
                _visibilityDeleteDictation = value;
                NotifyPropertyChanged("VisibilityDeleteDictation");
            }
        }
        public bool VisibilityDictationStateDocuments
        {
            get { return _visibilityDictationStateDocuments; }
            set
            {
                _visibilityDictationStateDocuments = value;
                NotifyPropertyChanged("VisibilityDictationStateDocuments");
            }
        }
        public bool VisibilityEncrypted
        {
            get { return _visibilityEncrypted; }
            set
            {
                _visibilityEncrypted = value;
                NotifyPropertyChanged("VisibilityEncrypted");
            }
        }
        public bool VisibilityAuthorName
        {
            get { return _visibilityAuthorName; }
            set
            {
                _visibilityAuthorName = value;
                NotifyPropertyChanged("VisibilityAuthorName");
            }
        }
        public bool VisibilityScheduleTime
        {
            get { return _visibilityScheduleTime; }
            set
            {
                _visibilityScheduleTime = value;
                NotifyPropertyChanged("VisibilityScheduleTime");
            }
        }
        public bool VisibilityLength
        {
            get { return _visibilityLength; }
            set
            {
                _visibilityLength = value;
                NotifyPropertyChanged("VisibilityLength");
            }
        }
        public bool VisibilityFile
        {
            get { return _visibilityFile; }
            set
            {
                _visibilityFile = value;
                NotifyPropertyChanged("VisibilityFile");
            }
        }
        public bool VisibilityNumber
        {
            get { return _visibilityNumber; }
            set
            {
                _visibilityNumber = value;
                NotifyPropertyChanged("VisibilityNumber");
            }
        }
        public bool VisibilityCreateDate
        {
            get { return _visibilityCreateDate; }
            set
            {
                _visibilityCreateDate = value;
                NotifyPropertyChanged("VisibilityCreateDate");
            }
        }
        public bool VisibilityNotes
        {
            get { return _visibilityNotes; }
            set
            {
                _visibilityNotes = value;
                NotifyPropertyChanged("VisibilityNotes");
            }
        }
        public bool VisibilityTypist
        {
            get { return _visibilityTypist; }
            set
            {
                _visibilityTypist = value;
                NotifyPropertyChanged("VisibilityTypist");
            }
        }
        public bool VisibilityColumn1
        {
            get { return _visibilityColumn1; }
            set
            {
                _visibilityColumn1 = value;
                NotifyPropertyChanged("VisibilityColumn1");
            }
        }
        public bool VisibilityColumn2
        {
            get { return _visibilityColumn2; }
            set
            {
                _visibilityColumn2 = value;
                NotifyPropertyChanged("VisibilityColumn2");
            }
        }
        /// <summary>
        /// BGSRID is one of the 24 flags that VisibilityDetails combines, so turning it on makes
        /// the next read of VisibilityDetails true.
        /// </summary>
        public bool VisibilityBGSRID
        {
            get { return _visibilityBGSRID; }
            set
            {
                _visibilityBGSRID = value;
                NotifyPropertyChanged("VisibilityBGSRID");
            }
        }
        public bool VisibilityTitle
        {
            get { return _visibilityTitle; }
            set
            {
                _visibilityTitle = value;
                NotifyPropertyChanged("VisibilityTitle");
            }
        }
        public bool VisibilitySTM
        {
            get { return _visibilitySTM; }
            set
            {
                _visibilitySTM = value;
                NotifyPropertyChanged("VisibilitySTM");
            }
        }
        public bool VisibilitySenderAdress
        {
            get { return _visibilitySenderAdress; }
            set
            {
                _visibilitySenderAdress = value;
                NotifyPropertyChanged("VisibilitySenderAdress");
            }
        }
        public bool VisibilityRunningNote
        {
            get { return _visibilityRunningNote; }
            set
            {
                _visibilityRunningNote = value;
                NotifyPropertyChanged("VisibilityRunningNote");
            }
        }
        public bool VisibilitySendTo
        {
            get { return _visibilitySendTo; }
            set
            {
                _visibilitySendTo = value;
                NotifyPropertyChanged("VisibilitySendTo");
            }
        }
        public bool VisibilityProcessedDate
        {
            get { return _visibilityProcessedDate; }
            set
            {
                _visibilityProcessedDate = value;
                NotifyPropertyChanged("VisibilityProcessedDate");
            }
        }
        /// <summary>
        /// RealCreateDate and ProcessedDate are the last two flags in the VisibilityDetails
        /// expression; both count toward it.
        /// </summary>
        public bool VisibilityRealCreateDate
        {
            get { return _visibilityRealCreateDate; }
            set
            {
                _visibilityRealCreateDate = value;
                NotifyPropertyChanged("VisibilityRealCreateDate");
            }
        }
        public bool VisibilityMcWritePrice
        {
            get { return _visibilityMcWritePrice; }
            set
            {
                _visibilityMcWritePrice = value;
                NotifyPropertyChanged("VisibilityMcWritePrice");
            }
        }
        /// <summary>
        /// Excluded from VisibilityDetails, like Filename, DeleteDictation and McWritePrice.
        /// </summary>
        public bool VisibilityDictationStatePhoto
        {
            get { return _visibilityDictationStatePhoto; }
            set
            {
                _visibilityDictationStatePhoto = value;
                NotifyPropertyChanged("VisibilityDictationStatePhoto");
            }
        }
        public bool VisibilityFolder
        {
            get { return _visibilityFolder; }
            set
            {
                _visibilityFolder = value;
                NotifyPropertyChanged("VisibilityFolder");
            }
        }
        /// <summary>
        /// Free text paired with Column1 by name. It starts null, the setter stores null or empty
        /// strings as given, and it notifies on every assignment.
        /// </summary>
        public string Column1Name
        {
            get { return _column1Name; }
            set
            {
                _column1Name = value;
                NotifyPropertyChanged("Column1Name");
            }
        }
        public string Column2Name
        {
            get { return _column2Name; }
            set
            {
                _column2Name = value;
                NotifyPropertyChanged("Column2Name");
            }
        }
        /// <summary>
        /// Derived flag: true when at least one of the 24 listed column flags is true. Example:
        /// with only VisibilityFilename and VisibilityMcWritePrice set, every listed flag is false
        /// and the result is false; setting VisibilityNotes to true makes the next read return
        /// true.
        /// </summary>
        public bool VisibilityDetails
        {
            get
            {
                // Recomputing on each read overwrites _visibilityDetails, so after any get the
                // field holds the value computed from the current flags, not the value last
                // assigned.
                _visibilityDetails = _visibilityAuthorName || _visibilityAutoWriteChat ||
                                     _visibilityColumn1 || _visibilityColumn2 || _visibilityCreateDate ||
                                     _visibilityDictationStateDocuments || _visibilityDictationStatus ||
                                     _visibilityEncrypted || _visibilityFile || _visibilityLength ||
                                     _visibilityNotes || _visibilityNumber ||
                                     _visibilityFolder || _visibilityPriority || _visibilityScheduleTime ||
                                     _visibilityTypist 
                                     || _visibilityBGSRID || _visibilityTitle || _visibilitySenderAdress ||
                                     _visibilitySendTo || _visibilitySTM || _visibilityRunningNote ||
                                     _visibilityRealCreateDate || _visibilityProcessedDate;

                return _visibilityDetails;
            }
            // Assigning stores the value and notifies, but the next get replaces it with the
            // computed result. If you set true while all 24 listed flags are false, a listener
            // reading the property gets false. The lasting effect of a set is the
            // PropertyChanged("VisibilityDetails") event, which prompts listeners to read the
            // recomputed value.
            set
            {
                _visibilityDetails = value;
                NotifyPropertyChanged("VisibilityDetails");
            }
        }
        /// <summary>
        /// Free text stored as given, starting null, with the same notify-on-every-set behaviour as
        /// the other properties.
        /// </summary>
        public string TextPriority
        {
            get { return _textPriority; }
            set
            {
                _textPriority = value;
                NotifyPropertyChanged("TextPriority");
            }
        }
        /// <summary>
        /// Raised by every setter with the name of the changed property; this class raises it
        /// nowhere else.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Helper that all setters call. With no subscribers the event is null and the method does
        /// nothing. Setting properties before any listener attaches just updates the fields, and
        /// those earlier changes are not announced when a listener attaches.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                // The sender is this instance, so a handler attached to several FieldInfos objects
                // can tell which one changed.
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Initial column positions. Each matches the ColumnViewNumber member of the same name,
        /// e.g. _columnNumberTitle = 15 and ColumnTitle = 15. If one of these defaults is edited,
        /// edit the enum too, or the two disagree from the start.
        /// </summary>
        int _columnSortCreateDate = 32;
        int _columnFileInteger = 30;
        int _columnPriorityInteger = 29;
        int _columnNumberCount = 28;
        int _columnNumberFilename = 1;
        int _columnNumberDictationStatus = 2;
        int _columnNumberAutoWriteChat = 3;
        int _columnNumberDeleteDictation = 22;
        int _columnNumberDictationStateDocuments = 4;
        int _columnNumberEncrypted = 5;
        int _columnNumberAuthorName = 12;
        int _columnNumberScheduleTime = 21;
        int _columnNumberLength = 19;
        int _columnNumberFile = 11;
        int _columnNumberNumber = 10;
        int _columnNumberCreateDate = 17;
        int _columnNumberNotes = 23;
        int _columnNumberTypist = 13;
        int _columnNumberColumn1 = 25;
        int _columnNumberColumn2 = 26;
        int _columnNumberBGSRID = 27;
        int _columnNumberPriority = 20;
        int _columnNumberTitle = 15;
        int _columnNumberSTM = 6;
        int _columnNumberSenderAdress = 24;
        int _columnNumberRunningNote = 7;
        int _columnNumberSendTo = 14;
        int _columnNumberProcessedDate = 18;
        int _columnNumberRealCreateDate = 16;
        int _columnNumberMcWritePrice = 9;
        int _columnNumberDictationStatePhoto = 8;
        int _columnNumberFolder = 31;
        /// <summary>
        /// Visibility backing fields, all false by default. Nothing in the class sets them except
        /// the property setters, so any visible column comes from a caller assigning true.
        /// </summary>
        bool _visibilityPriority;
        bool _visibilityFilename;
        bool _visibilityDictationStatus;
        bool _visibilityAutoWriteChat;
        bool _visibilityDeleteDictation;
        bool _visibilityDictationStateDocuments;
        bool _visibilityEncrypted;
        bool _visibilityAuthorName;
        bool _visibilityScheduleTime;
        bool _visibilityLength;
        bool _visibilityFile;
        bool _visibilityNumber;
        bool _visibilityCreateDate;
        bool _visibilityNotes;
        bool _visibilityTypist;
        bool _visibilityColumn1;
        bool _visibilityColumn2;
        bool _visibilityBGSRID;
        bool _visibilityTitle;
        bool _visibilitySTM;
        bool _visibilitySenderAdress;
        bool _visibilityRunningNote; 
        bool _visibilitySendTo;
        bool _visibilityProcessedDate;
        bool _visibilityRealCreateDate;
        bool _visibilityMcWritePrice;
        bool _visibilityDictationStatePhoto;
        bool _visibilityFolder;
        /// <summary>
        /// Both column names are null until assigned.
        /// </summary>
        string _column1Name;
        string _column2Name;
        /// <summary>
        /// Holds whichever came last: a value written by the VisibilityDetails setter or the
        /// getter's recomputation. Read it through the property, not directly.
        /// </summary>
        bool _visibilityDetails;
        /// <summary>
        /// Null until TextPriority is assigned.
        /// </summary>
        string _textPriority;
    }
}
