/*
 * Holds one chat message as a bindable model. Each property setter stores the value and then
 * raises PropertyChanged with that property's name, so any bound view refreshes. No setter
 * validates or compares its input, so assigning an equal value still raises the event. Strings
 * start empty, the flags start false, the timestamp starts at construction time, and ReadRecipient
 * starts null.
 */
using System;
using System.ComponentModel;

namespace RalviDor
{
    public class ChatMessageInfo : INotifyPropertyChanged
    {
        private string chatGUID = "";
        public string ChatGUID
        {
            get { return chatGUID; }
            set { chatGUID = value; NotifyPropertyChanged("ChatGUID"); }
        }

        private bool isCreatorOfChat = false;
        public bool IsCreatorOfChat
        {
            get { return isCreatorOfChat; }
            set { isCreatorOfChat = value; NotifyPropertyChanged("IsCreatorOfChat"); }
        }

        private string author = "";
        public string Author
        {
            get { return author; }
            set { author = value; NotifyPropertyChanged("Author"); }
        }

        private string recipient = "";
        public string Recipient
        {
            get { return recipient; }
            set { recipient = value; NotifyPropertyChanged("Recipient"); }
        }

        /// <summary>
        /// ReadRecipient starts null. Replacing the whole collection raises PropertyChanged here,
        /// but adding or removing items only raises the collection's own CollectionChanged event,
        /// not this class's.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<String> readRecipient;
        public System.Collections.ObjectModel.ObservableCollection<String> ReadRecipient
        {
            get { return readRecipient; }
            set { readRecipient = value; NotifyPropertyChanged("ReadRecipient"); }
        }

        /// <summary>
        /// This string is independent of DateTimeOfMessage: setting one never updates the other, so
        /// callers must set both to keep them in step.
        /// </summary>
        private string formattedDateTimeOfMessage = "";
        public string FormattedDateTimeOfMessage
        {
            get { return formattedDateTimeOfMessage; }
            set { formattedDateTimeOfMessage = value; NotifyPropertyChanged("FormattedDateTimeOfMessage"); }
        }

        /// <summary>
        /// DateTime.Now is read once per instance, as local time, when the object is constructed.
        /// </summary>
        private DateTime dateTimeOfMessage = DateTime.Now;
        public DateTime DateTimeOfMessage
        {
            get { return dateTimeOfMessage; }
            set { dateTimeOfMessage = value; NotifyPropertyChanged("DateTimeOfMessage"); }
        }

        private bool ownMessage;
        public bool OwnMessage
        {
            get { return ownMessage; }
            set { ownMessage = value; NotifyPropertyChanged("OwnMessage"); }
        }

        private bool messageRead;
        public bool MessageRead
        {
            get { return messageRead; }
            set { messageRead = value; NotifyPropertyChanged("MessageRead"); }
        }

        private string message = "";
        public string Message
        {
            get { return message; }
            set { message = value; NotifyPropertyChanged("Message"); }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null check skips raising the event when no handler is attached. The name passed must
        /// match the property name exactly, or name-based listeners such as bindings will miss the
        /// change.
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
