using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Linq;

namespace RalviDor
{
  /// <summary>
  /// The OSE work queues: subscription checks (run one after another on a background thread through the
  /// web service, their results stored by OSEAuthors.UpdateAuthors), speech-profile queries (finished when
  /// the author's profile is known or gets set through OSE.UpdateHasSpeechProfile) and the list of dictations
  /// at OSE for transcription (OSETranscriptions.txt beside OSEAuthors.xml).
  /// </summary>
  public static class OSETasks
  {
    public const string ProductIdOSE = "OSE";
    private const string transcriptionsFileName = "OSETranscriptions.txt";

    /// <summary>
    /// Guards every queue and list below, _worker, _running and the read-modify-write of the
    /// transcriptions file.
    /// </summary>
    private static readonly object _lock = new object();
    private static readonly Queue<OSESubscriptionCheck> _pendingChecks = new Queue<OSESubscriptionCheck>();
    private static readonly List<OSESubscriptionCheck> _finishedChecks = new List<OSESubscriptionCheck>();
    private static readonly List<SpeechProfileQuery> _pendingQueries = new List<SpeechProfileQuery>();
    private static readonly List<SpeechProfileQuery> _finishedQueries = new List<SpeechProfileQuery>();
    /// <summary>
    /// Null exactly when no worker thread runs. It is only set and cleared under _lock, so
    /// QueueSubscriptionCheck can start a new thread without losing a queued check.
    /// </summary>
    private static Thread _worker;
    private static OSESubscriptionCheck _running;

    static OSETasks()
    {
      // Runs once before the class is first used, so queries entered later are already covered by
      // the handler.
      OSEAuthors.HasSpeechProfileSet += OnHasSpeechProfileSet;
    }

    [ComVisible(true)]
    [Guid("3C0B8E52-7A44-4F0B-9D51-6E2A1F8C4B17")]
    [ClassInterface(ClassInterfaceType.None)]
    public class OSEDeviceRegistration : IDeviceRegistration
    {
      public string DeviceId { get; set; }
      public string DeviceName { get; set; }
      public bool IsRegistered { get; set; }
      public string[] DictationPaths { get; set; }

      public void SetDictationPaths(ref string[] value)
      {
        DictationPaths = value;
      }
    }

    [ComVisible(true)]
    [Guid("B5E1D7A0-2C6F-4E83-8A1B-94F0C3D2E615")]
    [ClassInterface(ClassInterfaceType.None)]
    public class OSESubscriptionCheck : ISubscriptionCheck
    {
      public string AuthorName { get; set; }
      public int FenbetecUserNumber { get; set; }
      public string EmailAddress { get; set; }
      public DateTime Created { get; set; } = DateTime.Now;
      public string ErrorMessage { get; set; }
      public DateTime Finished { get; set; }
      public OSEDeviceRegistration[] DeviceRegistrations { get; set; }

      public void SetDeviceRegistrations(ref OSEDeviceRegistration[] value)
      {
        DeviceRegistrations = value;
      }

      /// <summary>True when the check has run and the service found the author's OSE subscription.</summary>
      public bool Passed
      {
        // A check that failed with an exception also has Finished set, so both conditions are
        // needed.
        get { return Finished != default(DateTime) && ErrorMessage == null; }
      }

      public bool HasPassed(OSEDeviceRegistration registration)
      {
        return Passed && registration != null && registration.IsRegistered;
      }

      /// <summary>
      /// Asks the web service, with the own FENBETEC account, for the users of the customer that hold OSE; the
      /// check passes when the author's user number is among them, and each device registration is registered
      /// when that user lists the device for OSE.
      /// </summary>
      public void Execute()
      {
        // Reset so a check executed again is judged only by this run.
        ErrorMessage = null;
        try
        {
          int ownUser;
          // An unparsable user setting leaves ownUser at 0.
          int.TryParse(ValreRiaIni.FENBETECUser, out ownUser);
          string answer;
          using (var abo = new raeWebService.abo_funcs())
            answer = abo.AlleNutzerInfosErweitert(ownUser, ValreRiaIni.FENBETECPassword, ProductIdOSE);
          var root = XElement.Parse(answer);
          // A missing FEHLER_CODE element counts as 0, which means no error.
          int code = (int?)root.Element("FEHLER_CODE") ?? 0;
          XElement user = root.Descendants("BENUTZER")
            .FirstOrDefault(u => ((string)u.Element("BENUTZERNR") ?? "").Trim() == FenbetecUserNumber.ToString());
          string products = user == null ? null : (string)user.Element("AKTIVEPRODUKTE");
          if (code != 0)
            ErrorMessage = string.Format(Localization.OSE.SubscriptionCheck_FENBETECErrorCode_1param, code);
          else if (user == null)
            ErrorMessage = Localization.OSE.SubscriptionCheck_ErrorProductInactive;
          else if (products != null && !products.Split(';').Any(p => string.Equals(p.Trim(), ProductIdOSE, StringComparison.OrdinalIgnoreCase)))
            ErrorMessage = string.Format(Localization.OSE.SubscriptionCheck_ErrorUnexpectedProduct_1param, products);
          if (DeviceRegistrations != null)
            foreach (var registration in DeviceRegistrations)
              registration.IsRegistered = ErrorMessage == null && user.Descendants("GERAET").Any(d =>
                (string)d.Element("GERAETEID") == registration.DeviceId
                && ((string)d.Element("PRODUKT") ?? ProductIdOSE).Equals(ProductIdOSE, StringComparison.OrdinalIgnoreCase));
        }
        catch (Exception ex)
        {
          ErrorMessage = ex.Message;
          OSE.Log("OSESubscriptionCheck.Execute: " + ex);
        }
        // Set in every case, also after an exception.
        Finished = DateTime.Now;
      }
    }

    [ComVisible(true)]
    [Guid("6D2F4A93-E0B7-4C15-A8F6-1B3E5C7D9A20")]
    [ClassInterface(ClassInterfaceType.None)]
    public class SpeechProfileQuery : ISpeechProfileQuery
    {
      public string AuthorName { get; set; }
      public string EmailAddress { get; set; }
      public DateTime Started { get; set; }
      public DateTime Finished { get; set; }
      public string[] DictationPaths { get; set; }

      public void SetDictationPaths(ref string[] value)
      {
        DictationPaths = value;
      }
    }

    /// <summary>
    /// Queues the check. Without recheck, a check for the same author that is still waiting makes this one
    /// superfluous and it is dropped.
    /// </summary>
    public static void QueueSubscriptionCheck(OSESubscriptionCheck check, bool recheck)
    {
      if (check == null)
        return;
      lock (_lock)
      {
        // Only waiting checks are compared, not the running one, and the names are compared
        // exactly, case included.
        if (!recheck && _pendingChecks.Any(c => c.FenbetecUserNumber == check.FenbetecUserNumber && c.AuthorName == check.AuthorName && c.EmailAddress == check.EmailAddress))
          return;
        _pendingChecks.Enqueue(check);
        if (_worker == null)
        {
          // A background thread, so a waiting check does not keep the process alive.
          _worker = new Thread(RunChecks) { IsBackground = true, Name = "OSE subscription checks" };
          _worker.Start();
        }
      }
    }

    /// <summary>Checks that are waiting or running.</summary>
    public static int CountPendingSubscriptionChecks()
    {
      lock (_lock)
        return _pendingChecks.Count + (_running == null ? 0 : 1);
    }

    /// <summary>Hands out the finished checks once.</summary>
    public static OSESubscriptionCheck[] FetchFinishedSubscriptionChecks()
    {
      lock (_lock)
      {
        var result = _finishedChecks.ToArray();
        _finishedChecks.Clear();
        return result;
      }
    }

    private static void RunChecks()
    {
      while (true)
      {
        OSESubscriptionCheck check;
        lock (_lock)
        {
          if (_pendingChecks.Count == 0)
          {
            // Cleared under the same lock Enqueue uses. A check queued after this point starts a
            // new thread; one queued before is picked up here.
            _worker = null;
            return;
          }
          // Kept in _running so CountPendingSubscriptionChecks still counts it while it executes
          // outside the lock.
          check = _running = _pendingChecks.Dequeue();
        }
        // Runs outside the lock so queuing and fetching are not held up by the web call. Execute
        // does not throw; it stores the error in ErrorMessage.
        check.Execute();
        try
        {
          // A failure to store is only logged; the check is still handed out as finished.
          OSEAuthors.UpdateAuthors(check);
          OSEAuthors.ClearCache();
        }
        catch (Exception ex)
        {
          OSE.Log("RunChecks: storing the check of " + check.AuthorName + " failed: " + ex);
        }
        lock (_lock)
        {
          _finishedChecks.Add(check);
          _running = null;
        }
      }
    }

    /// <summary>
    /// Enters a query for the author's speech profile. It is finished at once when the profile is known, else
    /// when OSE.UpdateHasSpeechProfile reports it.
    /// </summary>
    public static void EnterSpeechProfileQuery(string authorName, string emailAddress, string[] dictationPaths)
    {
      var query = new SpeechProfileQuery { AuthorName = authorName, EmailAddress = emailAddress, DictationPaths = dictationPaths, Started = DateTime.Now };
      OSEAuthors.ClearCache();
      bool known = OSEAuthors.HasSpeechProfile(authorName, emailAddress);
      lock (_lock)
      {
        if (known)
        {
          // Finished at once with the current time. Queries finished by a report get the report's
          // time instead.
          query.Finished = DateTime.Now;
          _finishedQueries.Add(query);
        }
        else
          _pendingQueries.Add(query);
      }
    }

    public static SpeechProfileQuery[] FetchFinishedSpeechProfileQueries()
    {
      lock (_lock)
      {
        var result = _finishedQueries.ToArray();
        _finishedQueries.Clear();
        return result;
      }
    }

    private static void OnHasSpeechProfileSet(string authorName, string emailAddress, bool value, DateTime time)
    {
      lock (_lock)
      {
        // Matched ignoring case. The ToList copy is needed because the loop removes from
        // _pendingQueries.
        var answered = _pendingQueries.Where(q => string.Equals(q.AuthorName, authorName, StringComparison.OrdinalIgnoreCase)
                                                && string.Equals(q.EmailAddress, emailAddress, StringComparison.OrdinalIgnoreCase)).ToList();
        foreach (var query in answered)
        {
          query.Finished = time;
          _pendingQueries.Remove(query);
          _finishedQueries.Add(query);
        }
      }
    }

    /// <summary>Notes a dictation sent to OSE for transcription (once).</summary>
    public static void EnterOseTranscription(string dictationPath)
    {
      lock (_lock)
      {
        // The whole file is read and rewritten under _lock, so two callers cannot lose each
        // other's entry.
        var entries = ReadTranscriptions();
        if (entries.Any(e => string.Equals(e.Key, dictationPath, StringComparison.OrdinalIgnoreCase)))
          return;
        // One line per dictation: the path, a tab, then the time it was entered.
        entries.Add(new KeyValuePair<string, string>(dictationPath, Helper.ConvertToXmlValue(DateTime.Now)));
        WriteTranscriptions(entries);
      }
    }

    /// <summary>Takes the dictation off the list; returns when it was entered, or "" when it was not listed.</summary>
    public static string RemoveOseTranscription(string dictationPath)
    {
      lock (_lock)
      {
        var entries = ReadTranscriptions();
        int i = entries.FindIndex(e => string.Equals(e.Key, dictationPath, StringComparison.OrdinalIgnoreCase));
        if (i < 0)
          return "";
        string entered = entries[i].Value;
        entries.RemoveAt(i);
        WriteTranscriptions(entries);
        return entered;
      }
    }

    private static string transcriptionsFilePath
    {
      // Computed on every use, so it follows the current log folder.
      get { return Path.Combine(Helper.GetLogFolderPath(), transcriptionsFileName); }
    }

    private static List<KeyValuePair<string, string>> ReadTranscriptions()
    {
      if (!File.Exists(transcriptionsFilePath))
        return new List<KeyValuePair<string, string>>();
      // Lines that do not split into exactly two parts at tabs are skipped.
      return File.ReadAllLines(transcriptionsFilePath)
        .Select(line => line.Split('\t'))
        .Where(parts => parts.Length == 2)
        .Select(parts => new KeyValuePair<string, string>(parts[0], parts[1]))
        .ToList();
    }

    private static void WriteTranscriptions(List<KeyValuePair<string, string>> entries)
    {
      File.WriteAllLines(transcriptionsFilePath, entries.Select(e => e.Key + "\t" + e.Value));
    }
  }
}
