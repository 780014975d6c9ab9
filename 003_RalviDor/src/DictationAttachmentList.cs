/*
 * Provides two bindable records for files that belong to a dictation: AttachmentList for
 * attachments and DictationImageList for images. Both keep a file name, extension, length and two
 * time stamps as text. Each raises PropertyChanged with the property's own name on every set, so
 * bound views refresh one field at a time. AttachmentList also records a FileAttachmentType.
 */
using System.ComponentModel;

namespace RalviDor
{
    //class as template for the part where Dictationdetail attachments are saved
    public class AttachmentList : INotifyPropertyChanged
    {
        // notifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Checks for subscribers before invoking, so a set with no listeners only updates the
        /// field. The event fires on every set, including when the value is unchanged.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        //fileÜname of attachment
        private string filename = string.Empty;
        public string Filename { get { return filename; } set { filename = value; NotifyPropertyChanged("Filename"); } }

        //Extension
        private string extension = string.Empty;
        public string Extension { get { return extension; } set { extension = value; NotifyPropertyChanged("Extension"); } }

        //fileAttachmentType
        private FileAttachmentType fileAttachmentType = FileAttachmentType.Attachment;
        /// <summary>
        /// The property name differs from the field and type names, and the string passed to
        /// NotifyPropertyChanged must match FileAttachmentLinkType or bindings on it will not
        /// update. A new instance starts as FileAttachmentType.Attachment.
        /// </summary>
        public FileAttachmentType FileAttachmentLinkType { get { return fileAttachmentType; } set { fileAttachmentType = value; NotifyPropertyChanged("FileAttachmentLinkType"); } }

        //Length
        private string length = string.Empty;
        /// <summary>
        /// Size and times are stored as preformatted strings, so sorting or arithmetic on them
        /// needs parsing by the caller.
        /// </summary>
        public string Length { get { return length; } set { length = value; NotifyPropertyChanged("Length"); } }

        //CreationTime
        private string creationTime = string.Empty;
        public string CreationTime { get { return creationTime; } set { creationTime = value; NotifyPropertyChanged("CreationTime"); } }

        //LastAccessTime
        private string lastAccessTime = string.Empty;
        public string LastAccessTime { get { return lastAccessTime; } set { lastAccessTime = value; NotifyPropertyChanged("LastAccessTime"); } }

    }


    //class as template for the part where Dictationdetail images are saved  
    public class DictationImageList : INotifyPropertyChanged
    {
        // notifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Same store-then-notify pattern as AttachmentList, with the same five text properties but
        /// no attachment type.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        //fileÜname of attachment
        private string filename = string.Empty;
        public string Filename { get { return filename; } set { filename = value; NotifyPropertyChanged("Filename"); } }

        //Extension
        private string extension = string.Empty;
        public string Extension { get { return extension; } set { extension = value; NotifyPropertyChanged("Extension"); } }
        
        //Length
        private string length = string.Empty;
        public string Length { get { return length; } set { length = value; NotifyPropertyChanged("Length"); } }

        //CreationTime
        private string creationTime = string.Empty;
        public string CreationTime { get { return creationTime; } set { creationTime = value; NotifyPropertyChanged("CreationTime"); } }

        //LastAccessTime
        private string lastAccessTime = string.Empty;
        public string LastAccessTime { get { return lastAccessTime; } set { lastAccessTime = value; NotifyPropertyChanged("LastAccessTime"); } }

    }
}
