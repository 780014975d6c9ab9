using System;
using System.Windows;
using System.Windows.Input;

namespace RalviDor
{
	public class CloseWindowCommand : ICommand
	{
		#region ICommand Members

		public event EventHandler CanExecuteChanged;

		/// <summary>
		/// Always executable, so CanExecuteChanged is never raised.
		/// </summary>
		public bool CanExecute(object parameter) {
			return true;  // Condition to execute the command
		}

		public void Execute(object parameter) {
			// Close the window that the command is associated with
			Window window = parameter as Window;
			window?.Close();
		}
		#endregion
	}

}
