/*
 * Static helpers for formatting dates and file sizes, checking, deleting and creating files and
 * folders, splitting comma-separated address lists, and escaping path separators in ids. The path
 * helpers treat null, empty or whitespace input as absent and return false or null without
 * touching the file system. The delete and create helpers catch exceptions and report failure
 * through their return value, and CreateDirectories also logs the exception message.
 */
using RalviDor.Localization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RalviDor.EmailClient
{
	public static class MathD
	{
		private const string SHORT_TIME_FORMAT = "HH:mm";
		private const string LONG_TIME_FORMAT = "dd.MM.yyyy HH:mm";

		public static string FormatDateTime(DateTime date, string format = "dd.MM.yyyy HH:mm")
		{
			// A null format falls back to the culture's default date and time text for the local
			// time.
			return format == null ? date.ToLocalTime().ToString() : date.ToLocalTime().ToString(format);
		}

		public static string FormatDynamicDateTime(DateTime date)
		{
			var format = SHORT_TIME_FORMAT;
			var text = string.Empty;
			// Days are compared by calendar date: today shows only "HH:mm", yesterday adds the
			// localized word before the time, and any other day gets the full date.
			if (DateTime.Today == date.Date)
			{
				//Today
				format = SHORT_TIME_FORMAT;
			}
			else if (DateTime.Today.AddDays(-1) == date.Date)
			{
				//Yesterday
				text = Localization.MailWindow.Yesterday + ", ";
				format = SHORT_TIME_FORMAT;
			}
			else
			{
				format = LONG_TIME_FORMAT;
			}
			return text + date.ToLocalTime().ToString(format);
		}

		public static string FormatSizeText(long size)
		{
			var suf = new string[] { "Bytes", "KB", "MB", "GB" };
			var d = size;
			var count = 0;
			// Integer division truncates and the unit stops at GB, so 1536 gives "1 KB", 5 TB
			// stays "5120 GB", and negative sizes stay in Bytes.
			while (count < 3 && d >= 1024)
			{
				d = d / 1024;
				count++;
			}

			return string.Join(" ", new string[] { d.ToString(), suf[count] });
		}

		public static bool FileExists(string path)
		{
			return string.IsNullOrWhiteSpace(path) ? false : File.Exists(path);
		}

		public static bool FolderExists(string path)
		{
			return string.IsNullOrWhiteSpace(path) ? false : Directory.Exists(path);
		}

		public static bool FileOrFolderExists(string path)
		{
			return string.IsNullOrWhiteSpace(path) ? false : (File.Exists(path) || Directory.Exists(path));
		}

		public static string GetExtension(string path)
		{
			return string.IsNullOrWhiteSpace(path) ? null : Path.GetExtension(path);
		}

		public static string GetExtensionPointless(string path)
		{
			var ext = GetExtension(path);
			// Trims the dots, so ".txt" becomes "txt", and a path with no extension yields null
			// because its extension is empty.
			return string.IsNullOrWhiteSpace(ext) ? null : ext.Trim(new char[] { '.' });
		}

		public static long? GetFileSize(string path)
		{
			return string.IsNullOrWhiteSpace(path) ? null : new FileInfo(path)?.Length;
		}

		public static DateTime? GetFileCreationTime(string path)
		{
			return string.IsNullOrWhiteSpace(path) ? null : new FileInfo(path)?.CreationTime;
		}

		public static DateTime? GetFileWriteTime(string path)
		{
			return string.IsNullOrWhiteSpace(path) ? null : new FileInfo(path)?.LastWriteTime;
		}

		public static DateTime? GetFileAccessTime(string path)
		{
			return string.IsNullOrWhiteSpace(path) ? null : new FileInfo(path)?.LastAccessTime;
		}

		public static string CreateDirectories(string path)
		{
			// Returns the path when it already exists or was just created, and null for blank
			// input or when creation fails.
			if (string.IsNullOrWhiteSpace(path))
			{
				return null;
			}
			if (!Directory.Exists(path))
			{
				try
				{
					Directory.CreateDirectory(path);
					return path;
				}
				catch (Exception ex)
				{
					DebugFile.SetDebugText("EmailClient", 1024, "MathDCreateDirectories", ex.Message, false);
					return null;
				}
			}
			return path;
		}

		public static bool DeleteFile(string path)
		{
			if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
			{
				return false;
			}
			try
			{
				File.Delete(path);
				return true;
			}
			catch
			{
				return false;
			}
		}

		public static bool DeleteFolder(string path, bool recursive)
		{
			if (string.IsNullOrWhiteSpace(path) || !Directory.Exists(path))
			{
				return false;
			}
			try
			{
				Directory.Delete(path, recursive);
				return true;
			}
			catch
			{
				return false;
			}
		}

		public static List<EmailAddress> ParseMailAddresses(string text)
		{
			// Splits on commas, skips empty pieces, and drops any piece for which
			// EmailAddress.TryParse returns null.
			return string.IsNullOrWhiteSpace(text) ? new List<EmailAddress>() : text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(j => EmailAddress.TryParse(j)).Where(j => j != null).ToList();
		}

		public static string IdToPath(string id)
		{
			// A backslash becomes "$1" and a slash becomes "$2"; PathToId undoes this only when
			// the id holds no "$1" or "$2" of its own.
			return id?.Replace("\\", "$1").Replace("/", "$2");
		}

		public static string PathToId(string path)
		{
			return path?.Replace("$1", "\\").Replace("$2", "/");
		}
	}
}
