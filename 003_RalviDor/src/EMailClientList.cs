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
}
