/*
 * Represents one dictation as a row for list and tile views. A row holds display text for the
 * dictation, typed values used for sorting, view state such as selection and marker color, and
 * nested attachment, photo and detail lists. Every scalar property stores its value and then
 * raises PropertyChanged under its own name, so each bound cell updates on its own.
 * PriorityInteger, FileInteger, SortCreateDate and FileLength are typed, while Priority, File,
 * CreateDate and Length are strings. The three list properties have no initializer and send no
 * notification, so they are null until a caller assigns them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;


namespace RalviDor
{
    public class DictationList : INotifyPropertyChanged
    {
        // notifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Fires on every set, even when the new value equals the old one, so redundant assignments
        /// still refresh the view.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        //ButtonHeight of dragbutton
        private double buttonHeight = 25;
        /// <summary>
        /// Starts at 25 and is a double so it can bind directly to a numeric height property.
        /// </summary>
        public double ButtonHeight { get { return buttonHeight; } set { buttonHeight = value; NotifyPropertyChanged("ButtonHeight"); } }

        //DictationCount
        private string dictationcount = string.Empty;
        /// <summary>
        /// The count is kept as text, so it can be shown as is but must be parsed before any
        /// arithmetic.
        /// </summary>
        public string DictationCount { get { return dictationcount; } set { dictationcount = value; NotifyPropertyChanged("DictationCount"); } }//dictationcount

        //PriorityInteger
        private int priorityInteger = 0;
        /// <summary>
        /// PriorityInteger and FileInteger start at 0 and are separate from the Priority and File
        /// strings. Nothing here keeps them in step, so a caller that changes one has to update the
        /// other for sorting and display to agree.
        /// </summary>
        public int PriorityInteger { get { return priorityInteger; } set { priorityInteger = value; NotifyPropertyChanged("PriorityInteger"); } }//priority

        //FileInteger
        private int fileInteger = 0;
        public int FileInteger { get { return fileInteger; } set { fileInteger = value; NotifyPropertyChanged("FileInteger"); } }//file

        //SortCreateDate
        private DateTime sortCreateDate = DateTime.Now;
        /// <summary>
        /// Initialized to DateTime.Now when the object is constructed, so an item whose date is
        /// never set sorts as if created at that moment rather than at a fixed minimum.
        /// </summary>
        public DateTime SortCreateDate { get { return sortCreateDate; } set { sortCreateDate = value; NotifyPropertyChanged("SortCreateDate"); } }

        //Foldername
        private string foldername = string.Empty;
        public string FolderName { get { return foldername; } set { foldername = value; NotifyPropertyChanged("FolderName"); } }

        //AppCulture
        private string appCulture = "de";
        /// <summary>
        /// Defaults to the culture code "de" for each item. Every row carries its own copy rather
        /// than reading a shared value.
        /// </summary>
        public string AppCulture { get { return appCulture; } set { appCulture = value; NotifyPropertyChanged("AppCulture"); } }
        
        //DN2000 settings from dnplayer.ini
        
        //DN2000Status
        private string dictationstatus = string.Empty;
        /// <summary>
        /// Most properties from here to SendTo have a counterpart in DictationDetail with a Detail
        /// suffix. SendDate has none.
        /// </summary>
        public string DictationStatus { get { return dictationstatus; } set { dictationstatus = value; NotifyPropertyChanged("DictationStatus"); } }

        //AutowriteChat
        private string autoWriteChat = string.Empty;
        public string AutoWriteChat { get { return autoWriteChat; } set { autoWriteChat = value; NotifyPropertyChanged("AutoWriteChat"); } }

        //Authorname
        private string authorname = string.Empty;
        public string AuthorName { get { return authorname; } set { authorname = value; NotifyPropertyChanged("AuthorName"); } }

        //BGSRID
        private string bgsrid = string.Empty;
        public string BGSRID { get { return bgsrid; } set { bgsrid = value; NotifyPropertyChanged("BGSRID"); } }

        //Scheduletime
        private string scheduleTime = string.Empty;
        public string ScheduleTime { get { return scheduleTime; } set { scheduleTime = value; NotifyPropertyChanged("ScheduleTime"); } }

        //Priority
        private string priority = string.Empty;
        public string Priority { get { return priority; } set { priority = value; NotifyPropertyChanged("Priority"); } }

        //Length(of Dictation) can be >60 sec.
        private string length = string.Empty;
        /// <summary>
        /// Stored as text, so the class neither limits nor converts the duration.
        /// </summary>
        public string Length { get { return length; } set { length = value; NotifyPropertyChanged("Length"); } }

        //CreateDate
        private string createDate = string.Empty;
        public string CreateDate { get { return createDate; } set { createDate = value; NotifyPropertyChanged("CreateDate"); } }

        //SendDate
        private string sendDate = string.Empty;
        public string SendDate { get { return sendDate; } set { sendDate = value; NotifyPropertyChanged("SendDate"); } }

        //File
        private string file = string.Empty;
        public string File { get { return file; } set { file = value; NotifyPropertyChanged("File"); } }

        //Column1
        private string column1 = string.Empty;
        public string Column1 { get { return column1; } set { column1 = value; NotifyPropertyChanged("Column1"); } }

        //Column2
        private string column2 = string.Empty;
        public string Column2 { get { return column2; } set { column2 = value; NotifyPropertyChanged("Column2"); } }

        //Notes
        private string notes = string.Empty;
        public string Notes { get { return notes; } set { notes = value; NotifyPropertyChanged("Notes"); } }

        //DeleteDictation
        private string deleteDictation = string.Empty;
        public string DeleteDictation { get { return deleteDictation; } set { deleteDictation = value; NotifyPropertyChanged("DeleteDictation"); } }

        //Number
        private string number = string.Empty;
        public string Number { get { return number; } set { number = value; NotifyPropertyChanged("Number"); } }

        //Title
        private string title = string.Empty;
        public string Title { get { return title; } set { title = value; NotifyPropertyChanged("Title"); } }

        //Typist
        private string typist = string.Empty;
        public string Typist { get { return typist; } set { typist = value; NotifyPropertyChanged("Typist"); } }

        //DictationStateDocument
        private string dictationStateDocument = string.Empty;
        public string DictationStateDocument { get { return dictationStateDocument; } set { dictationStateDocument = value; NotifyPropertyChanged("DictationStateDocument"); } }

        //DictationStatePhoto
        private string dictationStatePhoto = string.Empty;
        public string DictationStatePhoto { get { return dictationStatePhoto; } set { dictationStatePhoto = value; NotifyPropertyChanged("DictationStatePhoto"); } }

        //Encrypted
        private string encrypted = string.Empty;
        /// <summary>
        /// Encrypted is text, so a caller testing it must compare strings rather than read a flag.
        /// </summary>
        public string Encrypted { get { return encrypted; } set { encrypted = value; NotifyPropertyChanged("Encrypted"); } }

        //RealCreateDate
        private string realCreateDate = string.Empty;
        public string RealCreateDate { get { return realCreateDate; } set { realCreateDate = value; NotifyPropertyChanged("RealCreateDate"); } }

        //MC_WritePrice
        private string mcWritePrice = string.Empty;
        public string McWritePrice { get { return mcWritePrice; } set { mcWritePrice = value; NotifyPropertyChanged("McWritePrice"); } }

        //ProcessedDate
        private string processedDate = string.Empty;
        /// <summary>
        /// ProcessedDate and RealCreateDate are strings with no typed copy in this class, so a sort
        /// on them compares text.
        /// </summary>
        public string ProcessedDate { get { return processedDate; } set { processedDate = value; NotifyPropertyChanged("ProcessedDate"); } }

        //AlsterTextStatus
        private string alsterTextStatus = string.Empty;
        public string AlsterTextStatus { get { return alsterTextStatus; } set { alsterTextStatus = value; NotifyPropertyChanged("AlsterTextStatus"); } }

        //STM (speechrecognition)
        private string sTM = string.Empty;
        public string STM { get { return sTM; } set { sTM = value; NotifyPropertyChanged("STM"); } }

        //RunningNote
        private string runningNote = string.Empty;
        public string RunningNote { get { return runningNote; } set { runningNote = value; NotifyPropertyChanged("RunningNote"); } }

        //SenderAdress
        private string senderAdress = string.Empty;
        public string SenderAdress { get { return senderAdress; } set { senderAdress = value; NotifyPropertyChanged("SenderAdress"); } }

        //SendTo
        private string sendTo = string.Empty;
        /// <summary>
        /// SenderAdress keeps that spelling, and bindings must use the name exactly as written.
        /// </summary>
        public string SendTo { get { return sendTo; } set { sendTo = value; NotifyPropertyChanged("SendTo"); } }

        //Filename of Dictation
        private string filename = string.Empty;
        /// <summary>
        /// Filename and FileLength describe the dictation file. FileLength is a long, so sizes
        /// beyond the int range fit, and it stays 0 until set.
        /// </summary>
        public string Filename { get { return filename; } set { filename = value; NotifyPropertyChanged("Filename"); } }

        //FileLength
        private long fileLength = 0;
        public long FileLength { get { return fileLength; } set { fileLength = value; NotifyPropertyChanged("FileLength"); } }

        //List of Attachments in dictation
        public List<AttachmentList> Attachment { get; set; }

        //List of Photos in dictation
        public List<DictationImageList> Photos { get; set; }

        //IsSelected used in TileView to hold checked Items
        private bool isSelected = false;
        /// <summary>
        /// Changes raise PropertyChanged, so a checkbox bound two-way and code that reads the
        /// selection see the same state.
        /// </summary>
        public bool IsSelected { get { return isSelected; } set { isSelected = value; NotifyPropertyChanged("IsSelected"); } }

        //MarkerColor used in ListView to show colors
        private int markerColor = 0;
        /// <summary>
        /// This class holds only the number, starting at 0, and maps it to no color itself.
        /// </summary>
        public int MarkerColor { get { return markerColor; } set { markerColor = value; NotifyPropertyChanged("MarkerColor"); } }


        //DictationInfo is not used by all functions
        public List<DictationDetail> DictationInfo { get; set; }

    }
}
