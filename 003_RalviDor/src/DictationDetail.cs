/*
 * Holds the parameters of one dictation for a detail view as a bindable record. Every scalar value
 * is a string field initialized to empty and exposed through a property. Each setter stores the
 * value and then raises PropertyChanged with that property's exact name. Attachments and photos
 * are held in plain List properties of AttachmentList and DictationImageList. Those lists have no
 * initializer and raise no notification, so they are null on a new object and replacing them is
 * not seen by bindings. Most property names match those of DictationList, with a Detail suffix
 * added.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace RalviDor
{
    //class contain DN2000-Paramters of specific Dictations


    public class DictationDetail : INotifyPropertyChanged
    {
        // notifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Fires for every set whether or not the value changed, so assigning the same string again
        /// still refreshes bindings.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        //Dictationstatus
        private string dictationstatus = string.Empty;
        /// <summary>
        /// Fields start as string.Empty rather than null, so a fresh object binds as blank text.
        /// </summary>
        public string DictationStatusDetail { get { return dictationstatus; } set { dictationstatus = value; NotifyPropertyChanged("DictationStatusDetail"); } }

        //AuthorName
        private string authorname = string.Empty;
        /// <summary>
        /// Author, typist and sender values are free text, and no setter checks their format.
        /// </summary>
        public string AuthorNameDetail { get { return authorname; } set { authorname = value; NotifyPropertyChanged("AuthorNameDetail"); } }

        //AutowriteChat
        private string autoWriteChat = string.Empty;
        public string AutoWriteChatDetail { get { return autoWriteChat; } set { autoWriteChat = value; NotifyPropertyChanged("AutoWriteChatDetail"); } }

        //Scheduletime
        private string scheduleTime = string.Empty;
        /// <summary>
        /// Schedule time, length and the dates are text here, not DateTime or numbers. Any parsing
        /// or formatting is left to whoever fills the object.
        /// </summary>
        public string ScheduleTimeDetail { get { return scheduleTime; } set { scheduleTime = value; NotifyPropertyChanged("ScheduleTimeDetail"); } }

        //Priority
        private string priority = string.Empty;
        /// <summary>
        /// Priority is held as text here. The numeric form, PriorityInteger, exists only on
        /// DictationList.
        /// </summary>
        public string PriorityDetail { get { return priority; } set { priority = value; NotifyPropertyChanged("PriorityDetail"); } }

        //Length
        private string length = string.Empty;
        public string LengthDetail { get { return length; } set { length = value; NotifyPropertyChanged("LengthDetail"); } }

        //CreateDate
        private string createDate = string.Empty;
        public string CreateDateDetail { get { return createDate; } set { createDate = value; NotifyPropertyChanged("CreateDateDetail"); } }

        //File
        private string file = string.Empty;
        public string FileDetail { get { return file; } set { file = value; NotifyPropertyChanged("FileDetail"); } }

        //DeleteDictation
        private string deleteDictationDetail = string.Empty;
        /// <summary>
        /// The names passed in must match the property names, not the field names. Renaming a
        /// property without updating its string silently breaks its binding.
        /// </summary>
        public string DeleteDictationDetail { get { return deleteDictationDetail; } set { deleteDictationDetail = value; NotifyPropertyChanged("DeleteDictationDetail"); } }

        //Column1
        private string column1 = string.Empty;
        /// <summary>
        /// Column1Detail and Column2Detail are generic text slots with no meaning fixed by this
        /// class.
        /// </summary>
        public string Column1Detail { get { return column1; } set { column1 = value; NotifyPropertyChanged("Column1Detail"); } }

        //Column2
        private string column2 = string.Empty;
        public string Column2Detail { get { return column2; } set { column2 = value; NotifyPropertyChanged("Column2Detail"); } }

        //BGSRID
        private string bgsrid = string.Empty;
        public string BGSRIDDetail { get { return bgsrid; } set { bgsrid = value; NotifyPropertyChanged("BGSRIDDetail"); } }

        //Notes
        private string notes = string.Empty;
        public string NotesDetail { get { return notes; } set { notes = value; NotifyPropertyChanged("NotesDetail"); } }

        //Number
        private string number = string.Empty;
        public string NumberDetail { get { return number; } set { number = value; NotifyPropertyChanged("NumberDetail"); } }

        //Title
        private string title = string.Empty;
        public string TitleDetail { get { return title; } set { title = value; NotifyPropertyChanged("TitleDetail"); } }

        //Typist
        private string typist = string.Empty;
        public string TypistDetail { get { return typist; } set { typist = value; NotifyPropertyChanged("TypistDetail"); } }

        //DictationstateDocument
        private string dictationStateDocument = string.Empty;
        public string DictationStateDocumentDetail { get { return dictationStateDocument; } set { dictationStateDocument = value; NotifyPropertyChanged("DictationStateDocumentDetail"); } }

        //DictationStatePhoto
        private string dictationStatePhoto = string.Empty;
        public string DictationStatePhotoDetail { get { return dictationStatePhoto; } set { dictationStatePhoto = value; NotifyPropertyChanged("DictationStatePhotoDetail"); } }

        //Encrypted
        private string encrypted = string.Empty;
        /// <summary>
        /// EncryptedDetail is a string, not a bool, so whatever marker the caller writes is stored
        /// as is.
        /// </summary>
        public string EncryptedDetail { get { return encrypted; } set { encrypted = value; NotifyPropertyChanged("EncryptedDetail"); } }

        //Filename
        private string filename = string.Empty;
        public string FilenameDetail { get { return filename; } set { filename = value; NotifyPropertyChanged("FilenameDetail"); } }

        //RealCreateDate
        private string realCreateDate = string.Empty;
        /// <summary>
        /// RealCreateDateDetail is kept apart from CreateDateDetail. Both are plain strings, and
        /// the class does not relate them.
        /// </summary>
        public string RealCreateDateDetail { get { return realCreateDate; } set { realCreateDate = value; NotifyPropertyChanged("RealCreateDateDetail"); } }

        //MC_WritePrice
        private string mcWritePrice = string.Empty;
        public string McWritePriceDetail { get { return mcWritePrice; } set { mcWritePrice = value; NotifyPropertyChanged("McWritePriceDetail"); } }

        //ProcessedDate
        private string processedDate = string.Empty;
        public string ProcessedDateDetail { get { return processedDate; } set { processedDate = value; NotifyPropertyChanged("ProcessedDateDetail"); } }

        //AlsterTextStatus
        private string alsterTextStatus = string.Empty;
        public string AlsterTextStatusDetail { get { return alsterTextStatus; } set { alsterTextStatus = value; NotifyPropertyChanged("AlsterTextStatusDetail"); } }

        //STM
        private string sTM = string.Empty;
        /// <summary>
        /// SenderAdressDetail below keeps that spelling, and bindings must use the name exactly as
        /// written.
        /// </summary>
        public string STMDetail { get { return sTM; } set { sTM = value; NotifyPropertyChanged("STMDetail"); } }

        //RunningNote
        private string runningNote = string.Empty;
        public string RunningNoteDetail { get { return runningNote; } set { runningNote = value; NotifyPropertyChanged("RunningNoteDetail"); } }

        //SenderAdress
        private string senderAdress = string.Empty;
        public string SenderAdressDetail { get { return senderAdress; } set { senderAdress = value; NotifyPropertyChanged("SenderAdressDetail"); } }

        //SendTo
        private string sendTo = string.Empty;
        public string SendToDetail { get { return sendTo; } set { sendTo = value; NotifyPropertyChanged("SendToDetail"); } }

        //List of Attachments in dictation
        public List<AttachmentList> AttachmentDetail { get; set; }
                
        //List of Photos in dictation
        public List<DictationImageList> PhotosDetail { get; set; }
    }
    
   
}
