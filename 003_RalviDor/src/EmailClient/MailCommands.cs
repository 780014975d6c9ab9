/*
 * Declares a single routed UI command for opening a file, owned by MailCommands.
 */
using System.Windows.Input;

namespace RalviDor.EmailClient
{
	public static class MailCommands
	{
		public static readonly RoutedUICommand OpenFile = new RoutedUICommand("OpenFile", "OpenFile", typeof(MailCommands));
	}
}
