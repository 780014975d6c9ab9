using System.IO;
using System.Linq;

namespace RalviDor
{
	// FILE
	public static partial class FileSystemHelper
	{
		/// <summary>
		/// A call-compatible (bearing in mind the extra log param) wrapper around the <see cref="File.Delete(string)"/> function that logs the deletion before performing it.<br/>
		/// See <see cref="LogDeletion(string, string, string, string)"/> for where the deletion is logged.
		/// </summary>
		/// <param name="path">See <see cref="File.Delete(string)"/>.</param>
		/// <param name="caller">Path and name space identifier of the application instance. Enables co-existance of different applications in the project group directory space.</param>
		/// <param name="logText">Additional info to be added to the log line.</param>
		public static string LoggedFileDelete(string path, string caller, string logText = "") {
			try {
				return LogDeletion(path, ".NET:File.Delete", caller, logText);
			}
			catch { return null; }
			finally {
				File.Delete(path);
			}
		}

		/// <summary>
		/// A call-compatible (bearing in mind the extra log param) wrapper around the <see cref="File.Move(string, string)"/> function that logs the move before performing it.<br/>
		/// See <see cref="LoggedFileDelete(string, string, string)"/>.
		/// </summary>
		/// <inheritdoc cref="LoggedFileDelete(string, string, string)"/>
		/// <param name="sourceFileName">See <see cref="File.Move(string, string)"/>.</param>
		/// <param name="destFileName">See <see cref="File.Move(string, string)"/>.</param>
		public static string LoggedFileMove(string sourceFileName, string destFileName, string caller, string logText = "") {
			try {
				return LogMove(sourceFileName, ".NET:File.Move", caller, destFileName, logText);
			}
			catch { return null; }
			finally {
				File.Move(sourceFileName, destFileName);
			}
		}

		/// <summary>
		/// A call-compatible (bearing in mind the extra log param) wrapper around the <see cref="File.Replace(string, string, string)"/> function that logs the moves before performing the replacement.<br/>
		/// See <see cref="LoggedFileDelete(string, string, string)"/>.
		/// </summary>
		/// <inheritdoc cref="LoggedFileDelete(string, string, string)"/>
		/// <inheritdoc cref="LoggedFileMove(string, string, string, string)"/>
		/// <inheritdoc cref="File.Replace(string, string, string, bool)"/>
		public static string LoggedFileReplace(string sourceFileName, string destinationFileName, string destinationBackupFileName, string caller, string logText = "", bool? ignoreMetadataErrors = null) {
			try {
				string[] lines = new string[2];
				try {
					// Each LogMove is wrapped, so a null or empty backup name, which makes LogMove
					// throw, skips only that log line and not the replace.
					lines[0] = LogMove(destinationFileName, ".NET:File.Replace(backup)", caller, destinationBackupFileName, logText);
				}
				catch { }
				try {
					lines[1] = LogMove(sourceFileName, ".NET:File.Replace", caller, destinationFileName, logText);
				}
				catch { }
				string result = string.Join(" ", lines.Where(s => !string.IsNullOrWhiteSpace(s)));
				return result == "" ? null : result;
			}
			finally {
				// Without a value, the overload without ignoreMetadataErrors is called, keeping
				// the framework's default.
				if(ignoreMetadataErrors.HasValue)
					File.Replace(sourceFileName, destinationFileName, destinationBackupFileName, ignoreMetadataErrors.Value);
				else
					File.Replace(sourceFileName, destinationFileName, destinationBackupFileName);
			}
		}

	}
}
