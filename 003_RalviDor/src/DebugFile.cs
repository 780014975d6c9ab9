using System;
using System.Linq;
using System.IO;
using System.Threading;
using System.Globalization;
using RalviDor;
using System.Collections.Concurrent;
using Microsoft.Win32;
using System.Collections.Generic;

namespace RalviDor {
	internal static class DebugFile {
		/// <summary>
		/// Path, where the debug is saved
		/// </summary>
		internal static string MGLayoutPath;

		internal static int DebugMode;

		// Sync Objekt für sichere Dateizugriffe im Worker
		private static readonly object _debugLock = new object();

		private static ConcurrentQueue<string> _debugQueue = new ConcurrentQueue<string>();

		/// <summary>
		/// Determins the source which wants to debug
		/// </summary>
		internal enum DebugSource {
			WFGrid,
			WFImport,
			WFTree,
			WFOptions
		}

		/// <summary>
		/// Debug numbers by kind of caller; the option tabs log with 16.
		/// </summary>
		internal enum Levels {
			TabUserControl = 16
		}

		/// <summary>
		/// Old logs are deleted before the new file name is built, so the file this run creates is
		/// never a deletion candidate.
		/// </summary>
		static DebugFile() {

			// Create initial file, if not exists
			MGLayoutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia", "Debug");

			DeleteOlderDebugFiles();
			DebugMode = ValreRiaIni.DebugModeLong;
			// A mode of zero would filter out every message, so it falls back to 8 and only debug
			// number 8 gets through.
			if (DebugMode == 0)
				DebugMode = 8;  // Line mode

			if (!Directory.Exists(MGLayoutPath))
				Directory.CreateDirectory(MGLayoutPath);

			// Each run writes to its own file named by start time, for example "ValreRiaDebug
			// 05-03-2024 141502.txt"; the cleanup parses the date part.
			MGLayoutPath = MGLayoutPath + "\\ValreRiaDebug " + DateTime.Now.ToString("dd-MM-yyyy HHmmss") + ".txt";

			var version = GetVersionFromRegistry();

			using (StreamWriter sw = new StreamWriter(MGLayoutPath, true)) {
				foreach(var v in version)
					sw.WriteLine("<" + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToString("HH:mm:ss") + "> Version 240701 #Framework Version # " + v);
			}

		}

		/// <summary>
		///  Deletes ValreRiaDebug files in Dir Debug which are older than 3 days
		/// </summary>
		internal static void DeleteOlderDebugFiles() {
			string MGLayoutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia", "Debug");

			if (Directory.Exists(MGLayoutPath)) {
				var logFiles = Directory.GetFiles(MGLayoutPath, "ValreRiaDebug*.txt").ToList();
				if (logFiles.Count > 0) {
					foreach (string logFile in logFiles) {
						string fileName = Path.GetFileName(logFile);
						// Takes the text between the first and second space, which is the date; a
						// name with no second space keeps the rest and is treated as unparsable.
						fileName = fileName.Substring(fileName.IndexOf(" ") + 1);
						fileName = fileName.IndexOf(" ") >= 0 ? fileName.Substring(0, fileName.IndexOf(" ")) : fileName;
						if (DateTime.TryParseExact(fileName, "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dt)) {
							// Files older than three days are only deleted when not locked, so a
							// log another instance still has open survives.
							if ((DateTime.Now - dt).TotalDays > 3 && !GridViewHelper.IsFileLocked(logFile)) {
								FileSystemHelper.LoggedFileDelete(logFile, "DTSL.DebugFile.DeleteOlderDebugFiles", "1");
							}
						} else {
							if (!GridViewHelper.IsFileLocked(logFile)) {
								FileSystemHelper.LoggedFileDelete(logFile, "DTSL.DebugFile.DeleteOlderDebugFiles", "2");
							}
						}
					}

				}
			}
		}

		/// <summary>
		/// Check, if write access is needed and makes corresponding action.
		/// </summary>
		/// <param name="debugSource"></param>
		/// <param name="debugNumber"></param>
		/// <param name="source"></param>
		/// <param name="e"></param>
		internal static void SetDebugText(string debugSource, int debugNumber, string source, Exception e, bool deleteDebug = false) {
			Exception dt = null;
			string st = "";
			// Only one level of inner exception is included; deeper ones are dropped.
			if (e.InnerException != null) {
				dt = e.InnerException;
				st = "\n" + dt.GetType().Name + ": " + dt.Message + "\n" + dt.StackTrace;
			}

			var debugMessage = e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace + st;

			SetDebugText(debugSource, debugNumber, source, debugMessage, deleteDebug);
		}

		/// <summary>
		/// Check, if write access is needed and makes corresponding action.
		/// </summary>
		/// <param name="debugSource"></param>
		/// <param name="debugNumber"></param>
		/// <param name="source"></param>
		internal static void SetDebugText(string debugSource, int debugNumber, string source, bool deleteDebug = false) {
			SetDebugText(debugSource, debugNumber, source, string.Empty, deleteDebug);
		}

		/// <summary>
		/// Check, if write access is needed and makes corresponding action.
		/// </summary>
		/// <param name="debugSource"></param>
		/// <param name="debugNumber"></param>
		/// <param name="source"></param>
		/// <param name="debugMessage"></param>
		internal static void SetDebugText(string debugSource, int debugNumber, string source, string debugMessage, bool deleteDebug = false) {

			// Writes only when every bit of debugNumber is set in DebugMode; with mode 8, number 8
			// passes but 4 or 12 do not.
			if ((DebugMode & debugNumber) == debugNumber) {
				// Put message into the queue – in case a lock of file lasts, we can have writing focus back in the thread then.
				var line = $"<{debugSource}> <{DateTime.Now.ToShortDateString()} {DateTime.Now:HH:mm:ss}> [{debugNumber}] #{source}# {debugMessage}";
				// Queued first so a line from a thread that blocks on the lock is written by
				// whichever thread holds the lock next.
				_debugQueue.Enqueue(line);

				// Try to write sofort – im Lock, blockierend, aber kurz
				// Versuche, die Queue zu leeren
				lock (_debugLock) {
					var toWrite = new List<string>();

					// Drains every pending line, including other threads', into a single append so
					// the file is opened once per batch.
					while (_debugQueue.TryDequeue(out string l)) {
						if (!string.IsNullOrWhiteSpace(l))
							toWrite.Add(l);
					}

					if (toWrite.Count > 0) {
						using (var sw = new StreamWriter(MGLayoutPath, true)) {
							sw.WriteLine(string.Join(Environment.NewLine, toWrite));
						}
					}
				}
			}
		}

		private static string GetDebugSourceName(DebugSource debugSource) {
			var returnString = "";
			switch (debugSource) {
				case DebugSource.WFGrid: {
					returnString = "WFGrid";
					break;
				}
				case DebugSource.WFImport: {
					returnString = "WFImport";
					break;
				}
				case DebugSource.WFOptions: {
					returnString = "WFOptions";
					break;
				}
				case DebugSource.WFTree: {
					returnString = "WFTree";
					break;
				}
				default:
					returnString = "Other Modul";
					break;
			}
			return returnString;
		}


		private static List<string> GetVersionFromRegistry() {
			List<string> ret = new List<string>();

			//Opening the registry key
			using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\")) {
				//Get a String array of sub keys

				foreach (string skName in rk.GetSubKeyNames()) {
					// open the sub key
					if (skName.StartsWith("v")) {
						RegistryKey sk = rk.OpenSubKey(skName);
						//Get the .NET version
						string name = (string)sk.GetValue("Version", "");
						string sp = sk.GetValue("SP", "").ToString();
						string install = sk.GetValue("Install", "").ToString();

						// Entries without an Install value are only written to the console, not
						// returned.
						if (install == "") //no install info, must be later.
							Console.WriteLine(skName + "  " + name);
						else {
							if (sp != "" && install == "1") {
								ret.Add(skName + "  " + name + "  SP" + sp);
							}
						}
						// A version key that has its own Version value is not searched further;
						// otherwise its subkeys such as Client and Full are read.
						if (name != "") {
							continue;
						}
						foreach (string ssName in sk.GetSubKeyNames()) {
							RegistryKey ssk = sk.OpenSubKey(ssName);
							name = (string)ssk.GetValue("Version", "");
							if (name != "") {
								// SP is only refreshed when the subkey has a version, so an
								// earlier service pack value may carry over to the next subkey.
								sp = ssk.GetValue("SP", "").ToString();
							}

							install = ssk.GetValue("Install", "").ToString();
							if (install == "") //no install info, must be later.
								Console.WriteLine(skName + "  " + name);
							else {
								if (sp != "" && install == "1") {
									ret.Add("  " + ssName + "  " + name + "  SP" + sp);
								} else if (install == "1") {
									ret.Add("  " + ssName + "  " + name);
								}

							}
						}
					}
				}
			}
			return ret;
		}
	}

}
