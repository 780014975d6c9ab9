/*
 * Holds the details of one chat message exchange as bindable properties: who created the dictation
 * and the message, the recipient, a dictation ID, the last message and path, a preview, and two
 * timestamps. Every setter stores its value first and then raises PropertyChanged with that
 * property's name, so listeners read the new value. Setters raise the event even when the new
 * value equals the old one.
 */
namespace RalviDor
{
    using System;
    using System.ComponentModel;

public class ChatMessagingUserInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Every string field starts as an empty string rather than null, so reading a property
        /// before any set returns "".
        /// </summary>
        private string creatorOfDictation = "";
        public string CreatorOfDictation
        {
            get
            {
                return creatorOfDictation;
            }
            set
            {
                creatorOfDictation = value;
                // The string passed must match the property name exactly; renaming a property
                // without updating its literal would notify under the old name.
                NotifyPropertyChanged("CreatorOfDictation");
            }
        }

        private string creatorOfMessage = "";
        public string CreatorOfMessage
        {
            get
            {
                return creatorOfMessage;
            }
            set
            {
                creatorOfMessage = value;
                NotifyPropertyChanged("CreatorOfMessage");
            }
        }

        private string recipient = "";
        public string Recipient
        {
            get
            {
                return recipient;
            }
            set
            {
                recipient = value;
                NotifyPropertyChanged("Recipient");
            }
        }

        private string dictationID = "";
        public string DictationID
        {
            get
            {
                return dictationID;
            }
            set
            {
                dictationID = value;
                NotifyPropertyChanged("DictationID");
            }
        }

        private string lastMessage = "";
        public string LastMessage
        {
            get
            {
                return lastMessage;
            }
            set
            {
                lastMessage = value;
                NotifyPropertyChanged("LastMessage");
            }
        }

        private string lastPath = "";
        public string LastPath
        {
            // This expression-bodied getter behaves the same as the block getters on the other
            // properties.
            get => lastPath;
            set
            {
                lastPath = value;
                NotifyPropertyChanged("LastPath");
            }
        }

        /// <summary>
        /// DateTime.Now is local time and is read once per instance, when the object is created.
        /// </summary>
        private DateTime dateTimeOfMessage = DateTime.Now;
        public DateTime DateTimeOfMessage
        {
            get
            {
                return dateTimeOfMessage;
            }
            set
            {
                dateTimeOfMessage = value;
                NotifyPropertyChanged("DateTimeOfMessage");
            }
        }

        /// <summary>
        /// This starts at creation time too, so before any set both timestamps hold roughly the
        /// same value.
        /// </summary>
        private DateTime dateTimeLastInformedUser = DateTime.Now;
        public DateTime DateTimeLastInformedUser
        {
            get
            {
                return dateTimeLastInformedUser;
            }
            set
            {
                dateTimeLastInformedUser = value;
                NotifyPropertyChanged("DateTimeLastInformedUser");
            }
        }

        private string messagePreview = "";
        public string MessagePreview
        {
            get
            {
                return messagePreview;
            }
            set
            {
                messagePreview = value;
                NotifyPropertyChanged("MessagePreview");
            }
        }



        /// <summary>
        /// This stays null until a handler subscribes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String info)
        {
            // The null-conditional skips the call when there are no handlers; otherwise handlers
            // run synchronously on the thread that called the setter.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }
    }
}
