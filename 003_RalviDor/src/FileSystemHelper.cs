using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;

namespace RalviDor
{
	public static partial class FileSystemHelper
	{
		private static WindowsIdentity _currentUser;
		private static WindowsPrincipal _currentPrincipal;

		/// <summary>
		/// Runs the check on a task and waits at most msTimeout, so a slow or unreachable drive
		/// cannot block the caller longer than that.
		/// </summary>
		public static bool FastDriveReady(string driveLetter, int msTimeout)
		{
			var task = new Task<bool>(() => {
				try {
					DriveInfo driveInfo = new DriveInfo(driveLetter);
					return driveInfo.IsReady;
				}
				catch { return false; }
			});
			task.Start();
			// When the wait times out, the answer is false and the task keeps running in the
			// background.
			return task.Wait(msTimeout) && task.Result; // on timeout may not be finished, and thus be still incorrect, but we accept this, as exact answer not critical here.
		}

		/// <summary>
		/// A path with * or ? is split at the last backslash into folder and pattern, e.g.
		/// "C:\dict\*.wav" gives "C:\dict" and "*.wav". A wildcard path without a backslash throws
		/// inside the task, which gives false.
		/// </summary>
		public static bool FastFileExists(string filePath, int msTimeout)
		{
			var task = new Task<bool>(() => {
				try {
					bool fileExists = false;
					// Any exception inside the task, including a bad path, gives false.
					if (filePath.IndexOf("*") > -1 || filePath.IndexOf("?") > -1) {
						string parentDir = filePath.Substring(0, filePath.LastIndexOf("\\"));
						string searchPattern = filePath.Substring(filePath.LastIndexOf("\\") + 1);
						DirectoryInfo di_parent = new DirectoryInfo(parentDir);
						if (di_parent.Exists) {
							List<FileInfo> filteredFiles = di_parent.GetFiles(searchPattern).ToList();
							fileExists = (filteredFiles.Count > 0);
						}
					}
					else {
						FileInfo fi = new FileInfo(filePath);
						fileExists = fi.Exists;
					}
					return fileExists;
				}
				catch { return false; }
			});
			task.Start();
			return task.Wait(msTimeout) && task.Result; // on timeout may not be finished, and thus be still incorrect, but we accept this, as exact answer not critical here.
		}
		/// <summary>
		/// Same timeout rule as FastDriveReady; an invalid path gives false instead of throwing.
		/// </summary>
		public static bool FastFolderExists(string folderPath, int msTimeout)
		{
			var task = new Task<bool>(() => {
				try {
					DirectoryInfo di = new DirectoryInfo(folderPath);
					return di.Exists;
				}
				catch { return false; }
			});
			task.Start();
			return task.Wait(msTimeout) && task.Result; // on timeout may not be finished, and thus be still incorrect, but we accept this, as exact answer not critical here.
		}

		/// <summary>
		/// Unlike FastFileExists, a name without a backslash leaves both path and pattern empty, so
		/// the lookup fails and the result is false.
		/// </summary>
		public static bool FastSpecificFileExist(string fileToSearch, int msTimeout)
		{
			var task = new Task<bool>(() => {
				try {
					string path = "";
					string fileSpec = "";
					if (fileToSearch.IndexOf("\\") > -1) {
						path = fileToSearch.Substring(0, fileToSearch.LastIndexOf("\\"));
						fileSpec = fileToSearch.Substring(fileToSearch.LastIndexOf("\\") + 1);
					}

					DirectoryInfo di = new DirectoryInfo(path);
					List<FileInfo> filteredFiles = di.GetFiles(fileSpec).ToList();
					return (filteredFiles.Count > 0);
				} catch {
					return false;
				}
			});
			task.Start();
			return task.Wait(msTimeout) && task.Result; // on timeout may not be finished, and thus be still incorrect, but we accept this, as exact answer not critical here.
		}

		/// <summary>
		/// Checks if the directory grants the specified right for the current account.
		/// </summary>
		/// <remarks>
		/// If a directory's right is denied for a user or for the any account role in which the user is, then <see langword="false"/> 
		/// is returned for the specified right, even if the write right is allowed for the same directory and user.
		/// </remarks>
		/// <param name="directory">The directory to check the right.</param>
		/// <param name="right">The right to verify.</param>
		/// <returns><see langword="true"/> if the right is granted for the current account, otherwise <see langword="false"/>.</returns>
		public static bool HasAccess(DirectoryInfo directory, FileSystemRights right)
		{
			// Starts true; the ACL result decides, and a listing that throws UnauthorizedAccessException makes it false.
			bool directionExists = true;
			// Never assigned a builder here, so every debug append and debug log below is skipped.
			StringBuilder debug_Evaluation = null;
			try
			{
				// Get the current account.
				_currentUser = WindowsIdentity.GetCurrent();
				_currentPrincipal = new WindowsPrincipal(_currentUser);
				// Get all granted and denied rules regarding the current user or any of its account roles.
				AuthorizationRuleCollection acl = directory.GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier));
				// Check if path can be accessed at all.
				bool aclAccess = HasFileOrDirectoryAccess(right, acl, debug_Evaluation);
				directionExists = aclAccess;
				debug_Evaluation?.Append("; Exists");
				// The listing is a further test: if it throws UnauthorizedAccessException the
				// answer is false, otherwise the ACL result stands.
				try { // detect UnauthorizedAccess exceptions as net_helper functions fail with them while still claiming to have no access
					directionExists = aclAccess;
					FileInfo[] unauthorizedAccessFuelingfiles = directory.GetFiles("*.*", SearchOption.TopDirectoryOnly);
					debug_Evaluation?.Append(" => "+(directionExists?"has":"no")+" access");
				}
				catch (UnauthorizedAccessException uaex) {
					debug_Evaluation?.Append(", UnauthorizedAccessException in GetFiles => no access (\"" + uaex.Message + "\")");
					directionExists = false;
				}
				if (debug_Evaluation != null) {
					DebugFile.SetDebugText(null, 0, "FileSystemHelper.HasAccess(Directory)", $"{directory.FullName}: {debug_Evaluation}");
				}
			}
			catch (Exception ex)
			{
				// Reading the ACL can fail, for example when the caller cannot read permissions.
				// The listing then decides again, and any exception from it gives false.
				try {
					directionExists = true;
					FileInfo[] unauthorizedAccessFuelingfiles = directory.GetFiles("*.*", SearchOption.TopDirectoryOnly);
					debug_Evaluation?.Append(" => " + (directionExists ? "has" : "no") + " access");
				}
				catch {
					if (debug_Evaluation != null) {
						DebugFile.SetDebugText(null, 0, "FileSystemHelper.HasAccess(Directory)", $"{directory.FullName}: {debug_Evaluation}");
						DebugFile.SetDebugText(null, 0, "FileSystemHelper.HasAccess(Directory)", $"=> no access because: {ex}");
					}
					directionExists = false;   // Something went wrong, very likely we don't have access.
				}
			}
			return directionExists;
		}

		/// <summary>
		/// Checks if the file grants the specified right for the current account.
		/// </summary>
		/// <remarks>
		/// If a file's right is denied for a user or for the any account role in which the user is, then <see langword="false"/> 
		/// is returned for the specified right, even if the write right is allowed for the same file and user.
		/// </remarks>
		/// <param name="file">The file to check the right.</param>
		/// <param name="right">The right to verify.</param>
		/// <returns><see langword="true"/> if the right is granted for the current account, otherwise <see langword="false"/>.</returns>
		public static bool HasAccess(FileInfo file, FileSystemRights right)
		{
			// Get the current account.
			_currentUser = WindowsIdentity.GetCurrent();
			_currentPrincipal = new WindowsPrincipal(_currentUser);
			// Get all granted and denied rules regarding the current user or any of its account roles.
			AuthorizationRuleCollection acl = file.GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier));
			return HasFileOrDirectoryAccess(right, acl);
		}

		/// <summary>
		/// Checks if the directory grants the specified right for the current account.
		/// </summary>
		/// <remarks>
		/// If a directory's right is denied for a user or for the any account role in which the user is, then <see langword="false"/> 
		/// is returned for the specified right, even if the write right is allowed for the same directory and user.
		/// </remarks>
		/// <param name="right">The right to verify.</param>
		/// <param name="acl">The collection of filesystem rules to check for the right.</param>
		/// <param name="debug_logLine">An optional output log parameter to provide analytical log info of the access evaluation.</param>
		/// <returns><see langword="true"/> if the right is granted for the user, otherwise <see langword="false"/>.</returns>
		private static bool HasFileOrDirectoryAccess(FileSystemRights right, AuthorizationRuleCollection acl, StringBuilder debug_logLine = null)
		{
			// Writes one rule as index, +, - or ?, then account and rights in hex. Returns null
			// when no log builder was given, so the ?.Append after each call is skipped.
			StringBuilder debug_AppendRule(int i, FileSystemAccessRule rule) {
				if (debug_logLine == null)
					return null;
				debug_logLine.Append(i).Append(rule.AccessControlType == AccessControlType.Allow ? "+" : rule.AccessControlType == AccessControlType.Deny ? "-" : "?");
				IdentityReference identity = rule.IdentityReference;
				if (identity is NTAccount ntAccount)
					debug_logLine.Append(ntAccount.Value);
				else if (identity is null)
					debug_logLine.Append("<null>");
				else {
					try {
						// Falls back to the raw SID when the SID cannot be mapped to an account
						// name; a translation error is marked with "!".
						debug_logLine.Append((identity.Translate(typeof(NTAccount)) is NTAccount translatedNTAccount && !string.IsNullOrEmpty(translatedNTAccount.Value) ? (IdentityReference)translatedNTAccount : identity).Value);
					}
					catch {
						debug_logLine.Append("!").Append(identity.Value);
					}
				}
				return debug_logLine.Append($":{rule.FileSystemRights:X}");
			}

			bool allow = false;
			bool inheritedDeny = false;
			bool inheritedAllow = false;
			// The caller's HasAccess must have set _currentUser and _currentPrincipal first, or
			// the loop throws on null.
			debug_logLine?.Append($"{nameof(HasFileOrDirectoryAccess)}({right}, user:{_currentUser.Name}, {acl?.Count.ToString() ?? "null"}): ");
			for (int ai = 0; ai < acl.Count; ai++) {
				if (ai > 0) {
					debug_logLine?.Append(", ");
				}
				var rule = (FileSystemAccessRule)acl[ai];
				// A rule applies if it names the user's own SID or any group the user belongs to;
				// the cast assumes the ACL was read with SecurityIdentifier.
				if (_currentUser.User.Equals(rule.IdentityReference) || _currentPrincipal.IsInRole((SecurityIdentifier)rule.IdentityReference)) { 
					if (rule.AccessControlType.Equals(AccessControlType.Deny)) {
						// A rule counts only when it covers every bit of the requested right; a
						// partial match is just logged.
						if ((rule.FileSystemRights & right) == right) {
							if (rule.IsInherited) {
								inheritedDeny = true;
								debug_AppendRule(ai, rule)?.Append(":ihDeny");
							}
							else {
								debug_AppendRule(ai, rule)?.Append(":DENY!");
								// An explicit deny of the full right ends the check at once,
								// whatever allows follow.
								return false;
							}
						}
						else 
							debug_AppendRule(ai, rule);
					}
					else if (rule.AccessControlType.Equals(AccessControlType.Allow)) {
						if((rule.FileSystemRights & right) == right) {
							if (rule.IsInherited) {
								inheritedAllow = true;
								debug_AppendRule(ai, rule)?.Append(":ihAllow");
							}
							else {
								allow = true;
								debug_AppendRule(ai, rule)?.Append(":ALLOW");
							}
						}
						else 
							debug_AppendRule(ai, rule);
					}
					else 
						debug_AppendRule(ai, rule);
				}
				else
					debug_AppendRule(ai, rule);
			}
			// Order of strength: explicit allow, then inherited deny, then inherited allow. With
			// no matching rule the answer is false.
			bool accessYN = allow || (!inheritedDeny && inheritedAllow);
			debug_logLine?.Append(" => "+(allow?"Allow":inheritedDeny?"inherited Deny":inheritedAllow?"inherited Allow":"default to Deny"));
			// Lists every rule's SID only when nothing matched, to show why access fell back to
			// deny.
			if (debug_logLine != null && !allow && !inheritedDeny && !inheritedAllow) {
				try {
					debug_logLine.Append($" -- {{ids: user:{_currentUser.User}; " + string.Join(", ", acl.Cast<FileSystemAccessRule>().Select((rule, i) => $"{i}{(rule.AccessControlType == AccessControlType.Allow ? "+" : rule.AccessControlType == AccessControlType.Deny ? "-" : "?")}{rule.IdentityReference?.Value ?? "<null>"}")) + "}");
				}
				catch(Exception ex) { debug_logLine.Append(" -- ids: [" + ex.GetType().Name + ": " + ex.Message + "]"); }
			}
			return accessYN;
		}

		private enum ExistState
		{
			exist=0,
			notExist=1,
			inaccessible=2
		}

		/// <summary>
		/// Grants write if the user, Builtin Users, or Authenticated Users (the last checked only
		/// when the first two did not grant) has an allow rule that holds every Modify bit. Deny
		/// rules are not taken into account.
		/// </summary>
		public static bool HasWritePermissionOnDir(string path)
		{
			bool write_allowed = false;

			   // If path doesn't exist at all, a (true) return value might confuse.
			if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
				return false;

			try {
				DirectorySecurity ds = Directory.GetAccessControl(path);

				// Current user first.
				NTAccount ntAccount = new NTAccount(Environment.UserDomainName, Environment.UserName);
				SecurityIdentifier systemSid = (SecurityIdentifier)ntAccount.Translate(typeof(SecurityIdentifier));
				foreach (AuthorizationRule ar in ds.GetAccessRules(true, true, typeof(SecurityIdentifier))) {
					if (ar.IdentityReference == systemSid) {
						FileSystemAccessRule fsar = (FileSystemAccessRule)ar;
						// OR-ing in Modify leaves the value unchanged only when all Modify bits
						// are already set.
						if (fsar.AccessControlType == AccessControlType.Allow && (int)fsar.FileSystemRights == ((int)fsar.FileSystemRights | (int)FileSystemRights.Modify))
							write_allowed = true;
					}
				}

				// Builtin users SID
				systemSid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
				foreach (AuthorizationRule ar in ds.GetAccessRules(true, true, typeof(SecurityIdentifier))) {
					if (ar.IdentityReference == systemSid) {
						FileSystemAccessRule fsar = (FileSystemAccessRule)ar;
						if (fsar.AccessControlType == AccessControlType.Allow && (int)fsar.FileSystemRights == ((int)fsar.FileSystemRights | (int)FileSystemRights.Modify))
							write_allowed = true;
					}
				}

				// Authenticated users SID
				if (!write_allowed) {
					systemSid = new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);
					foreach (AuthorizationRule ar in ds.GetAccessRules(true, true, typeof(SecurityIdentifier))) {
						if (ar.IdentityReference == systemSid) {
							FileSystemAccessRule fsar = (FileSystemAccessRule)ar;
							if (fsar.AccessControlType == AccessControlType.Allow && fsar.AccessControlType != AccessControlType.Deny &&((int)fsar.FileSystemRights == ((int)fsar.FileSystemRights | (int)FileSystemRights.Modify)))
								write_allowed = true;
						}
					}
				}
			} catch (Exception)
			{ write_allowed = false; }

			 return write_allowed;
		}

		/// <summary>
		/// Logs the deletion (without actually performing the deletion).<br/>
		/// Deletion logging facility, to be used to document file deletions at a central place for operational analysis purposes.<br/>
		/// Deletions of paths residing under <see cref="ValreRiaIni.NetBasePath"/> are logged to a log file in subdirectory "_DNData" of <see cref="ValreRiaIni.NetBasePath"/>, other deletions are logged to "_DNData" subdirectory of <see cref="ValreRiaIni.LocalBasePath"/> (but note that logging is "dirty"/"unreliable", for example because of possibly concurrent access of log files by network hosts).<br/>
		/// Nothing is logged if the respective base path is not set.
		/// </summary>
		/// <param name="deletedPath">File/folder path that the consumer considers removed.</param>
		/// <param name="removalRoutine">Name of the (.NET) function through whose use the deletion (was supposedly performed), optionally with additional info such as "recursive" if applicable.</param>
		/// <param name="caller">Path and name space identifier of the application instance. Enables co-existance of different applications in the project group directory space.</param>
		/// <param name="logText">Additional info to be added to the log line.</param>
		/// <returns>Null upon success/no error. Error description for unexpected errors that prevented the logging.</returns>
		public static string LogDeletion(string deletedPath, string removalRoutine, string caller, string logText = null)
			=> LogDeletion(LogRemovalPrecondition, deletedPath, ValreRiaIni.NetBasePath, ValreRiaIni.LocalBasePath, removalRoutine, caller, ValreRiaIni.TypistShortcut, logText);

		/// <summary>
		/// Logs the move without actually performing the move.<br/>
		/// </summary>
		/// <param name="movedPath">File or directory path that the consumer considers moved to <paramref name="moveDestination"/>.</param>
		/// <param name="removalRoutine">Name of the (.NET) function through whose use the move (was supposedly performed), optionally with additional info such as "recursive" if applicable.</param>
		/// <param name="caller">Path and name space identifier of the application instance. Enables co-existance of different applications in the project group directory space.</param>
		/// <param name="moveDestination">The path the <paramref name="movedPath"/> is supposed to have been moved to.</param>
		/// <param name="logText">Additional info to be added to the log line.</param>
		/// <returns>See <see cref="LogDeletion(string, string, string, string)"/>.</returns>
		public static string LogMove(string movedPath, string removalRoutine, string caller, string moveDestination, string logText = null)
			=> LogMove(LogRemovalPrecondition, movedPath, ValreRiaIni.NetBasePath, ValreRiaIni.LocalBasePath, removalRoutine, caller, ValreRiaIni.TypistShortcut, moveDestination, logText);

		/// <summary>
		/// Always true, so the public overloads always try to log.
		/// </summary>
		private static bool LogRemovalPrecondition() => true;

		private static string LogDeletion(Func<bool> precondition, string deletedPath, string netBasePath, string localBasePath, string removalRoutine, string caller, string valreRiaUserName, string logText = null) {
			return LogRemoval(precondition, deletedPath, netBasePath, localBasePath, removalRoutine, caller, valreRiaUserName, null, logText);
		}

		/// <summary>
		/// Logs the move of <paramref name="movedPath"/> to <paramref name="moveDestination"/>.
		/// </summary>
		/// <param name="precondition">A function that should return true for a logging attempt to be made.</param>
		/// <param name="moveDestination">The non-empty path the <paramref name="movedPath"/> is supposed to have been moved to.</param>
		/// <exception cref="ArgumentNullException"><paramref name="moveDestination"/> is null.</exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="moveDestination"/> is empty.</exception>
		private static string LogMove(Func<bool> precondition, string movedPath, string netBasePath, string localBasePath, string removalRoutine, string caller, string valreRiaUserName, string moveDestination, string logText = null) {
			if (moveDestination == null)
				throw new ArgumentNullException(nameof(moveDestination));
			// Empty is rejected here because LogRemoval treats an empty destination as null, which
			// would log the move as a deletion.
			if(moveDestination == "")
				throw new ArgumentOutOfRangeException(nameof(moveDestination));
			return LogRemoval(precondition, movedPath, netBasePath, localBasePath, removalRoutine, caller, valreRiaUserName, moveDestination, logText);
		}

		private static string LogRemoval(Func<bool> precondition, string removedPath, string netBasePath, string localBasePath, string removalRoutine, string caller, string valreRiaUserName, string moveDestination, string logText) {
			Exception prepareRemovalLoggingException = null;
			string logLine, filePath, directoryPath;

			try {
				// A precondition that throws does not stop the log text being built; its error is
				// reported once the text exists.
				if (!precondition())
					return null;
			}
			catch(Exception ex) {
				prepareRemovalLoggingException = ex;
			}

			try {
				// From here on, null and "" both mean a deletion: a "DEL" line without Dest.
				if (moveDestination == "")
					moveDestination = null;
				logLine = (moveDestination == null ? "DEL" : "MOV") + " \"" + removedPath + "\" – Usr:" + (valreRiaUserName == null ? "" : "\"" + valreRiaUserName + "\"") + "(" + Environment.UserDomainName + "\\" + Environment.UserName + "; " + Environment.MachineName + ") " + removalRoutine + " in " + caller + (string.IsNullOrEmpty(logText) ? "" : " " + logText) + (moveDestination == null ? "" : " Dest:\"" + moveDestination + "\"");
			}
			catch (Exception ex) {
				return prepareRemovalLoggingException == null ? ex.GetType().Name + " in LogRemoval determining log entry text: " + ex.Message : "Exceptions in LogRemoval: " + prepareRemovalLoggingException.GetType().Name + " checking precondition: " + prepareRemovalLoggingException.Message + "; " + ex.GetType().Name + " determining log entry text: " + ex.Message;
			}
			if (prepareRemovalLoggingException != null)
				return prepareRemovalLoggingException.GetType().Name + " in LogRemoval checking precondition: " + prepareRemovalLoggingException.Message + ", while trying to log \"" + logLine + "\"";

			try {
				if (removedPath == null)
					removedPath = "";
				directoryPath = netBasePath;
				// The path counts as network only if it starts with netBasePath plus a trailing
				// backslash, case-insensitive. With "\\srv\dn" that matches "\\srv\dn\a.wav" but
				// not "\\srv\dnx\a.wav".
				bool isLocal = string.IsNullOrEmpty(directoryPath) || !removedPath.StartsWith(directoryPath.EndsWith(@"\", StringComparison.Ordinal) ? directoryPath : directoryPath + @"\", StringComparison.OrdinalIgnoreCase);
				logLine = (isLocal ? "Loc " : "Net ") + logLine;
				if (isLocal)
					directoryPath = localBasePath;
				// No base path for the chosen side means nothing is logged, and that is not
				// treated as an error.
				if (string.IsNullOrEmpty(directoryPath))
					return null;
				directoryPath = Path.Combine(directoryPath, "_DNData");
				Directory.CreateDirectory(directoryPath);
			}
			catch (Exception ex) {
				return ex.GetType().Name + " in LogRemoval determining log directory: " + ex.Message + ", while trying to log \"" + logLine + "\"";
			}

			try {
				var now = DateTime.Now;
				// Local time with milliseconds and a trailing space, e.g. "2024-03-05 14:07:09.123
				// ".
				string timestamp = now.ToString("yyyy\\-MM\\-dd\\ HH\\:mm\\:ss\\.fff\\ ");
				// One file per month, e.g. "RemovalsLog 2024-03.txt".
				string logFileStart = "RemovalsLog " + now.ToString("yyyy\\-MM");
				char suffix = '\0';

				while (true) {
					filePath = Path.Combine(directoryPath, logFileStart + (suffix == '\0' ? "" : " #" + suffix) + ".txt");
					try {
						File.AppendAllLines(filePath, new[] { timestamp + logLine });
						break;
					}
					catch (Exception ex) {
						// 0x80070020 is the Win32 sharing violation. Only that error moves on to
						// the next suffix file; any other error ends logging with a message.
						if (ex.HResult != unchecked((int)0x80070020)) { // unchecked((int)0x80070020) is -2147024864
							return ex.GetType().Name + " in LogRemoval appending to " + filePath + ": " + ex.Message + ", while trying to log \"" + logLine + "\"";
						}
						else if (suffix == '\0' || suffix == 'z') {
							suffix = 'a';
						}
						else {
							suffix++;
						}
					}
				}
			}
			catch (Exception ex) {
				return ex.GetType().Name + " in LogRemoval determining log file: " + ex.Message + ", while trying to log \"" + logLine + "\"";
			}

			return null;
		}
	}
}
