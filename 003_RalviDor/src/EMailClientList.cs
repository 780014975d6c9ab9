using System.ComponentModel;
using System.Windows;

namespace RalviDor
{
	class EMailClientList
	{
		/// <summary>
		/// Static, so one list is shared by every user of the class in the process; it stays null
		/// until something assigns it.
		/// </summary>
		static internal BindingList<EMailClientListing> emailclientListing { get; set; }

	}

	/// <summary>
	/// Read and unread counts of the e-mail inbox. The e-mail grid updates them; a change raises
	/// PropertyChanged, so the BindingList reports it and the tree refreshes its E-Mail box node.
	/// </summary>
	class EMailClientListing : INotifyPropertyChanged
	{
		private int inBoxIsRead;
		private int inBoxIsUnread;

		public int InBoxIsRead
		{
			get { return inBoxIsRead; }
			set
			{
				inBoxIsRead = value;
				NotifyPropertyChanged("InBoxIsRead");
			}
		}

		public int InBoxIsUnread
		{
			get { return inBoxIsUnread; }
			set
			{
				inBoxIsUnread = value;
				NotifyPropertyChanged("InBoxIsUnread");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void NotifyPropertyChanged(string info)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}
	}
}
