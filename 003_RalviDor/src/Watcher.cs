using System.IO;
using System.Security.Permissions;

namespace RalviDor {
	/// <summary>
	/// Raises ProcessingKey for any create, change, delete or rename of a matching entry; the
	/// handlers pass no details about which file changed.
	/// </summary>
	public class Watcher {
		public Watcher(string folderPath) {
			Run(folderPath);
		}

		[PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
		public void Run(string folderToWatch) {
			FileSystemWatcher watcher = new FileSystemWatcher();

			watcher.Path = folderToWatch;

			// Watch for changes in LastAccess and LastWrite times, and the renaming of files or directories.
			watcher.NotifyFilter = NotifyFilters.LastAccess | NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.DirectoryName;

			// The trailing wildcard also matches names that continue after ".wav", such as
			// temporary or suffixed copies.
			watcher.Filter = "*.wav*";
			// Add event handlers.
			watcher.Changed += new FileSystemEventHandler(OnChanged);
			watcher.Created += new FileSystemEventHandler(OnChanged);
			watcher.Deleted += new FileSystemEventHandler(OnChanged);
			watcher.Renamed += new RenamedEventHandler(OnRenamed);

			// Begin watching.
			watcher.EnableRaisingEvents = true;
		}

		// Define the event handlers.
		private void OnChanged(object source, FileSystemEventArgs e) {
			// Events arrive on a thread-pool thread, so subscribers must marshal to the UI thread
			// themselves.
			if (ProcessingKey != null) {
				ProcessingKey();
			}
		}

		private void OnRenamed(object source, RenamedEventArgs e) {
			if (ProcessingKey != null) {
				ProcessingKey();
			}
		}
		public event ProcessingKeyDel ProcessingKey;
		public delegate void ProcessingKeyDel();
	}
}
