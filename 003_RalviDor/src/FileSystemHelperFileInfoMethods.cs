/*
 * FileInfo extension methods that log a delete, move or replace through LogDeletion or LogMove,
 * then perform it in a finally block, so the operation runs even if logging fails and its
 * exceptions reach the caller.
 */
using System.IO;
using System.Linq;

namespace RalviDor
{
	// FILE-INFO
	public static partial class FileSystemHelper
	{
		public static string LoggedDelete(this FileInfo fileInfo, string caller, string logText = "") {
			try {
				return LogDeletion(fileInfo.FullName, ".NET:FileInfo.Delete", caller, logText);
			}
			catch { return null; }
			finally {
				fileInfo.Delete();
			}
		}

		public static string LoggedMoveTo(this FileInfo fileInfo, string destFileName, string caller, string logText = "") {
			try {
				return LogMove(fileInfo.FullName, ".NET:FileInfo.MoveTo", caller, destFileName, logText);
			}
			catch { return null; }
			finally {
				fileInfo.MoveTo(destFileName);
			}
		}

		public static string LoggedReplace(this FileInfo fileInfo, string destinationFileName, string destinationBackupFileName, string caller, string logText = "", bool? ignoreMetadataErrors = null) {
			try {
				string[] lines = new string[2];
				try {
					// Logged as a move from destination to backup; a null backup name makes
					// LogMove throw, and the empty catch drops only this entry.
					lines[0] = LogMove(destinationFileName, ".NET:FileInfo.Replace(backup)", caller, destinationBackupFileName, logText);
				}
				catch { }
				try {
					lines[1] = LogMove(fileInfo.FullName, ".NET:FileInfo.Replace", caller, destinationFileName, logText);
				}
				catch { }
				// Non-blank error texts are joined by a space; null means both entries logged
				// without error.
				string result = string.Join(" ", lines.Where(s => !string.IsNullOrWhiteSpace(s)));
				return result == "" ? null : result;
			}
			finally {
				if (ignoreMetadataErrors.HasValue)
					fileInfo.Replace(destinationFileName, destinationBackupFileName, ignoreMetadataErrors.Value);
				else
					fileInfo.Replace(destinationFileName, destinationBackupFileName);
			}
		}
}
}
