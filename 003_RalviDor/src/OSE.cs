using System;
using System.IO;

namespace RalviDor
{
  /// <summary>
  /// OSE (online speech-recognition service) entry points shared by OSEAccess, OSEAuthors and the contact window.
  /// </summary>
  public static class OSE
  {
    /// <summary>A check younger than this counts as recent.</summary>
    public static readonly TimeSpan RecentInterval = TimeSpan.FromDays(7);

    private const string logFileName = "OSE.log";
    private static readonly object _logLock = new object();

    /// <summary>Starts the rechecks of the authors whose verification is due; false when that failed.</summary>
    public static bool ActivateOse()
    {
      // Any failure of the two calls is logged and turned into false; nothing is thrown to the
      // caller.
      try
      {
        OSEAuthors.ClearCache();
        OSEAuthors.StartSubscriptionRechecks();
        return true;
      }
      catch (Exception ex)
      {
        Log(Localization.OSE.OSEAccess_ErrorActivatingOSE + " " + ex);
        return false;
      }
    }

    /// <summary>Stores the author's speech-profile state; pending speech-profile queries of the author finish.</summary>
    public static void UpdateHasSpeechProfile(string authorName, string emailAddress, bool value, DateTime time)
    {
      OSEAuthors.SetHasSpeechProfile(authorName, emailAddress, value, time);
      OSEAuthors.ClearCache();
    }

    public static bool WasRecently(DateTime? time)
    {
      if (time == null || time.Value == default(DateTime))
        return false;
      // With the 7-day interval, a time 6 days ago is recent, but one exactly 7 days ago or in the
      // future is not.
      var age = DateTime.Now - time.Value;
      return age >= TimeSpan.Zero && age < RecentInterval;
    }

    /// <summary>Appends a line to OSE.log beside OSEAuthors.xml.</summary>
    public static void Log(string message)
    {
      try
      {
        // The lock keeps appends from the check thread and from other callers from interleaving.
        // Write errors are dropped, so logging never throws.
        lock (_logLock)
          File.AppendAllText(Path.Combine(Helper.GetLogFolderPath(), logFileName),
            DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message + Environment.NewLine);
      }
      catch (Exception)
      {
      }
    }
  }
}
