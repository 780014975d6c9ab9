using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace RalviDor
{
	[Guid("1E55CA80-9B10-4AD3-86C3-6565A3109E4D")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[ComSourceInterfaces(typeof(IDebugPrintEvent))]
	public class DebugPrinter : IDebugPrinter
	{
		/// <summary>
		/// The static field is replaced by each new instance, so it always refers to the most
		/// recently created printer.
		/// </summary>
		static DebugPrinter printer = new DebugPrinter();
		internal SynchronizationContext SyncContext;
		/// <summary>
		/// Delegate the the Print method
		/// </summary>
		[ComVisible(false)]
		public delegate void PrintingKey(string text);

		public event PrintingKey DebugPrint;

		/// <summary>
		/// Constructor, ensures a synchronization context is available
		/// </summary>
		public DebugPrinter() {
			SyncContext = SynchronizationContext.Current;

			// if there isn't already a synchronization context in place, create one
			if (SyncContext == null) {
				// Creating a Forms control installs a WindowsFormsSynchronizationContext on this
				// thread, which is then picked up below.
				new System.Windows.Forms.Form().Dispose();
				SyncContext = SynchronizationContext.Current;
			}

			printer = this;  // Set static DebugPrinter.printer var to this instance
		}

		/// <param name="text">The text to print</param>
		public static void Print(string text) {
		}

		/// <param name="obj">The object to print</param>
		public static void Print(object obj) {
		}
	}

}
