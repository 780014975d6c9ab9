/*
 * Keeps a per-author record of subscription checks, registered devices and speech-profile flags in
 * an XML file, OSEAuthors.xml, under the log folder, and answers verification queries from a
 * cached copy of it. Reads go through a lazily loaded static snapshot and two indexes built from
 * it: one by user number, and one by email address then name. ClearCache drops all three, so the
 * next query reloads the file. UpdateAuthors, SetHasSpeechProfile and UpdateAuthor each open the
 * file themselves, deserialize it, change entries, then rewind, reserialize and truncate; none of
 * them touches the cached snapshot. A stored hash over the user number, check time and device list
 * lets the verification methods reject entries whose fields no longer match it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace RalviDor
{
  public class OSEAuthors
  {
    private static XmlSerializer _authorsSerializer;
    /// <summary>
    /// Filled on first use through the snapshot property; the two index fields below are built from
    /// it and are nulled together with it.
    /// </summary>
    private static OSEAuthors _snapshot;
    private static Dictionary<int, OSEAuthor> _byFenbetecUserNumber;
    private static Dictionary<string, Dictionary<string, OSEAuthor>> _byEmailAddressAndName;
    private static string _authorsFilePath;

    public OSEAuthors()
    {
    }

    [XmlElement("Author")]
    public OSEAuthor[] Authors { get; set; }

    /// <summary>
    /// One author entry. The three verification methods all require a positive user number, no
    /// error message and a stored hash equal to a freshly computed one.
    /// </summary>
    public class OSEAuthor
    {
      private string _hash;

      [XmlAttribute]
      public string Name { get; set; }

      [XmlAttribute]
      public int FenbetecUserNumber { get; set; }

      [XmlAttribute]
      public string EmailAddress { get; set; }

      [XmlIgnore]
      public DateTime SubscriptionChecked { get; set; }
      /// <summary>
      /// The serializer ignores the DateTime itself and reads and writes this string form instead,
      /// converting through the shared Helper routines.
      /// </summary>
      [XmlAttribute("SubscriptionChecked")]
      public string SubscriptionChecked_XmlValue
      {
        get { return RalviDor.Helper.ConvertToXmlValue( SubscriptionChecked); }
        set { SubscriptionChecked = RalviDor.Helper.ConvertToDateTime(value); }
      }

      /// <summary>
      /// With DefaultValue(false), the serializer omits the attribute when the flag is false.
      /// </summary>
      [XmlAttribute]
      [DefaultValue(false)]
      public bool HasSpeechProfile { get; set; }

      [XmlIgnore]
      public DateTime SpeechProfileChecked { get; set; }
      [XmlAttribute("SpeechProfileChecked")]
      public string SpeechProfileChecked_XmlValue
      {
        get { return RalviDor.Helper.ConvertToXmlValue(SpeechProfileChecked); }
        set { SpeechProfileChecked = RalviDor.Helper.ConvertToDateTime(value); }
      }

      /// <summary>
      /// Having no XmlAttribute, this is stored as a child element. Any non-null value makes the
      /// author count as unsubscribed, which also hides the hash.
      /// </summary>
      public string SubscriptionErrorMessage { get; set; }

      [XmlElement("RegisteredDevice")]
      public RegisteredDevice[] RegisteredDevices { get; set; }

      public string Hash
      {
        // Serialization reads through this getter, so a hash is written only for subscribed
        // authors; for the others it reads back as null.
        get { return subscribed ? _hash : null; }
        set { _hash = value; }
      }

      private bool subscribed { get { return FenbetecUserNumber > 0 && SubscriptionErrorMessage == null; } }

      /// <summary>
      /// Hashes the user number, the check time and the devices joined with NUL separators. For
      /// example, devices ("d1","Laptop") and ("d2","Phone") give "d1\0Laptop\0d2\0Phone". Changing
      /// any of these after the hash was stored makes the comparisons below fail.
      /// </summary>
      internal string ComputeHash()
      {
        return RalviDor.Helper.ComputeHash(
          FenbetecUserNumber,
          SubscriptionChecked,
          RegisteredDevices == null ? null : string.Join("\0",
                                                         from rd
                                                           in RegisteredDevices
                                                         select rd.DeviceId + "\0" + rd.DeviceName)
        );
      }

      public bool DNOSEVerified()
      {
        return
          subscribed
          && Hash == ComputeHash();
      }

      /// <summary>
      /// As DNOSEVerified, but also requires that SubscriptionChecked pass OSE.WasRecently.
      /// </summary>
      public bool DNOSEVerifiedRecently()
      {
        return
          subscribed
          && OSE.WasRecently(SubscriptionChecked)
          && Hash == ComputeHash();
      }

      /// <summary>
      /// Additionally requires a registered device whose id and name both match exactly. A null
      /// device list fails before any lookup.
      /// </summary>
      public bool DNOSEVerifiedRecently(string deviceId, string deviceName)
      {
        return
          subscribed
          && RegisteredDevices != null
          && OSE.WasRecently(SubscriptionChecked)
          && RegisteredDevices.Any(rd => rd.DeviceId == deviceId && rd.DeviceName == deviceName)
          && Hash == ComputeHash();
      }
    }

    public class RegisteredDevice
    {
      [XmlAttribute]
      public string DeviceId { get; set; }

      [XmlAttribute]
      public string DeviceName { get; set; }
    }

    /// <summary>
    /// Raised from the finally block of SetHasSpeechProfile, so it fires on every exit from that
    /// method, including early returns and exceptions.
    /// </summary>
    public static event HasSpeechProfileSetHandler HasSpeechProfileSet;
    public delegate void HasSpeechProfileSetHandler(string authorName, string emailAddress, bool value, DateTime time);

    internal static XmlSerializer authorsSerializer
    {
      // Always goes through InitXmlSerializer, so the serializer is created on first read. The
      // private setter is used only to reset it.
      get { return InitXmlSerializer(); }
      private set { _authorsSerializer = value; }
    }

    private static OSEAuthors snapshot
    {
      get { return _snapshot ?? (_snapshot = GetSnapshot()); }
      set
      {
        // Clearing the snapshot also clears both indexes, so they get rebuilt from the reloaded
        // file. Assigning a non-null snapshot leaves the indexes as they were.
        if (value == null)
        {
          byFenbetecUserNumber = null;
          byEmailAddressAndName = null;
        }
        _snapshot = value;
      }
    }

    private static Dictionary<int, OSEAuthor> byFenbetecUserNumber
    {
      get
      {
        // Built once from the snapshot. Entries without a positive user number are left out, and
        // when two entries share a number the later one wins.
        if (_byFenbetecUserNumber == null)
        {
          if (snapshot.Authors == null)
            _byFenbetecUserNumber = new Dictionary<int, OSEAuthor>(0);
          else
          {
            var authors = snapshot.Authors.Where(author => author.FenbetecUserNumber > 0);
            _byFenbetecUserNumber = new Dictionary<int, OSEAuthor>(authors.Count());
            foreach (var author in authors)
              _byFenbetecUserNumber[author.FenbetecUserNumber] = author;
          }
        }
        return _byFenbetecUserNumber;
      }
      set { _byFenbetecUserNumber = value; }
    }

    private static Dictionary<string, Dictionary<string, OSEAuthor>> byEmailAddressAndName
    {
      get
      {
        if (_byEmailAddressAndName == null)
        {
          if (snapshot.Authors == null)
            _byEmailAddressAndName = new Dictionary<string, Dictionary<string, OSEAuthor>>(0);
          else
          {
            // Grouped by email address, then keyed by name within each group. A later entry with
            // the same email and name replaces an earlier one.
            var authorByEmailAddress = snapshot.Authors.GroupBy(a => a.EmailAddress);
            _byEmailAddressAndName = new Dictionary<string, Dictionary<string, OSEAuthor>>(authorByEmailAddress.Count());
            foreach (var authors in authorByEmailAddress)
            {
              var map = _byEmailAddressAndName[authors.Key] = new Dictionary<string, OSEAuthor>(authors.Count());
              foreach (var author in authors)
                map[author.Name] = author;
            }
          }
        }
        return _byEmailAddressAndName;
      }
      set { _byEmailAddressAndName = value; }
    }

    private const string authorsFileName = "OSEAuthors.xml";
    private static string authorsFilePath
    {
      get
      {
        // Cached after the first call; ClearInfrastructure resets it so the log folder is looked
        // up again.
        return _authorsFilePath
          ?? (_authorsFilePath = Path.Combine(RalviDor.Helper.GetLogFolderPath(), authorsFileName));
      }
    }

    /// <summary>
    /// Reads the file directly, bypassing the cache. A parse error or a missing file yields an
    /// empty OSEAuthors; other exceptions propagate.
    /// </summary>
    public static OSEAuthors GetSnapshot()
    {
      try
      {
        // Builds the serializer before the file is opened, so its construction does not happen
        // while the file is held.
        var unused = authorsSerializer;
        LogOpening();
        using (var fileStream = Helper.WaitAndOpenFile(authorsFilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.Delete))
        {
          try
          {
            return (OSEAuthors) authorsSerializer.Deserialize(fileStream);
          }
          catch (Exception ex)
          {
            OSE.Log("GetSnapshot: Ignoring contents of OSEAuthors.xml because of parsing error: " + ex);
            return new OSEAuthors();
          }
        }
      }
      catch (FileNotFoundException)
      {
        LogNotFound();
        return new OSEAuthors();
      }
      finally
      {
        LogClosed();
      }
    }

    public static void ClearCache()
    {
      snapshot = null;
    }

    /// <summary>
    /// Works on a fresh read of the file, not the cache. It queues a recheck for every numbered
    /// author whose check is no longer recent but whose hash still verifies, and returns whether
    /// any were queued.
    /// </summary>
    public static bool StartSubscriptionRechecks()
    {
      var authors = GetSnapshot().Authors;
      if (authors == null)
        return false;
      var startedCheck = false;
      foreach (var author in authors)
        if (
          author.FenbetecUserNumber > 0
            && !OSE.WasRecently(author.SubscriptionChecked)
            && author.DNOSEVerified()
        )
        {
          OSETasks.QueueSubscriptionCheck(
            new OSETasks.OSESubscriptionCheck
            {
              AuthorName = author.Name,
              FenbetecUserNumber = author.FenbetecUserNumber,
              EmailAddress = author.EmailAddress
            },
            recheck: true
          );
          startedCheck = true;
        }
      return startedCheck;
    }

    /// <summary>
    /// Records a finished subscription check. A passed check for an unknown author adds an entry. A
    /// failed check for an unknown author returns without writing the file.
    /// </summary>
    public static OSEAuthors UpdateAuthors(OSETasks.OSESubscriptionCheck check)
    {
      FileStream fileStream = null;
      try
      {
        var i = 0;
        var unused = authorsSerializer;
        LogOpening();
        OSEAuthors authors;
        {
          try
          {
            fileStream = Helper.WaitAndOpenFile(authorsFilePath, FileMode.Open,
              FileAccess.ReadWrite, FileShare.Delete);
            try
            {
              authors = (OSEAuthors) authorsSerializer.Deserialize(fileStream);
            }
            catch (Exception ex)
            {
              OSE.Log("UpdateAuthors: Discarding contents of OSEAuthors.xml because of parsing error: " + ex);
              authors = new OSEAuthors();
            }
            if (authors.Authors == null)
              if (!check.Passed)
                return authors;
              else
                authors.Authors = new OSEAuthor[1];
            else
            {
              // Looks first for an entry with the same user number.
              while (i < authors.Authors.Length && authors.Authors[i].FenbetecUserNumber != check.FenbetecUserNumber)
                ++i;
              // Falls back to an unnumbered entry with the same name and email. The number of such
              // an entry is left as it was by the update below.
              if (i == authors.Authors.Length)
              {
                i = 0;
                foreach (var author in authors.Authors)
                  if (author.FenbetecUserNumber <= 0 && author.Name == check.AuthorName && author.EmailAddress == check.EmailAddress)
                    break;
                  else
                    i++;
              }
              if (i == authors.Authors.Length)
                if (!check.Passed)
                  return authors;
                else
                {
                  // Grows the array by one. The new slot at index i stays null and is filled in
                  // below.
                  var moreAuthors = new OSEAuthor[i + 1];
                  authors.Authors.CopyTo(moreAuthors, 0);
                  authors.Authors = moreAuthors;
                }
            }
            // Rewinds so the rewrite starts at the beginning of the file.
            fileStream.Seek(0, SeekOrigin.Begin);
          }
          catch (FileNotFoundException)
          {
            // A failed check never creates the file; a passed one creates it with a single empty
            // slot.
            if (!check.Passed)
              return new OSEAuthors();
            fileStream = new FileStream(authorsFilePath, FileMode.CreateNew, FileAccess.Write, FileShare.Delete);
            authors = new OSEAuthors
              {
                Authors = new OSEAuthor[1]
              };
          }
          var oseAuthor = authors.Authors[i];
          // A null slot exists only on the passed-check paths above, so new entries always start
          // subscribed and are hashed right away.
          if (oseAuthor == null)
          {
            oseAuthor = authors.Authors[i] = new OSEAuthor
              {
                Name = check.AuthorName,
                FenbetecUserNumber = check.FenbetecUserNumber,
                EmailAddress = check.EmailAddress,
                SubscriptionChecked = check.Finished,
                RegisteredDevices = check.DeviceRegistrations == null
                                      ? null
                                      : (from registration
                                           in check.DeviceRegistrations
                                         where check.HasPassed(registration)
                                         select new RegisteredDevice
                                           {
                                             DeviceId = registration.DeviceId,
                                             DeviceName = registration.DeviceName
                                           }).ToArray()
              };
            oseAuthor.Hash = oseAuthor.ComputeHash();
          }
          else
          {
            oseAuthor.Name = check.AuthorName;
            oseAuthor.EmailAddress = check.EmailAddress;
            oseAuthor.SubscriptionChecked = check.Finished;
            // Only devices for which the check passed are kept. A null registration list stores no
            // devices.
            oseAuthor.RegisteredDevices = check.DeviceRegistrations == null
                                            ? null
                                            : (from registration
                                                 in check.DeviceRegistrations
                                               where check.HasPassed(registration)
                                               select new RegisteredDevice
                                                 {
                                                   DeviceId = registration.DeviceId,
                                                   DeviceName = registration.DeviceName
                                                 }).ToArray();
            if (check.Passed)
            {
              oseAuthor.SubscriptionErrorMessage = null;
              oseAuthor.Hash = oseAuthor.ComputeHash();
            }
            else
            {
              // A failed check stores its message and clears the hash, so every verification
              // method returns false for this author.
              oseAuthor.SubscriptionErrorMessage = check.ErrorMessage;
              oseAuthor.Hash = null;
            }
          }
          // The empty try with the write in its finally keeps a thread abort from interrupting the
          // write partway through, on .NET Framework.
          try { }
          finally
          {
            authorsSerializer.Serialize(new StreamWriter(fileStream), authors);
            // Truncates at the end of the new content, so no bytes from a longer earlier version
            // are left after it.
            fileStream.SetLength(fileStream.Position);
          }

          return authors;
        }
      }
      finally
      {
        if (fileStream != null)
        {
          // A zero-length file, such as a newly created one that never got written, is deleted
          // rather than left behind.
          if (fileStream.Length == 0)
            FileSystemHelper.LoggedFileDelete(fileStream.Name, "DTSL.OSEAuthors.UpdateAuthors");
          fileStream.Dispose();
          LogClosed();
        }
      }
    }

    public static bool DNOSEVerifiedRecently(int fenbetecUserNumber)
    {
      OSEAuthor author;
      // Only the number index is consulted; names and emails are not checked.
      if (!byFenbetecUserNumber.TryGetValue(fenbetecUserNumber, out author))
      {
        return false;
      }
      return author.DNOSEVerifiedRecently();
    }

    /// <summary>
    /// Besides answering from the cache, this brings the file in line with the given name and
    /// email. The cached indexes are not rebuilt, so the change shows in queries only after
    /// ClearCache.
    /// </summary>
    public static bool DNOSEVerifiedRecently(int fenbetecUserNumber, string authorName, string emailAddress)
    {
      OSEAuthor author;
      if (!byFenbetecUserNumber.TryGetValue(fenbetecUserNumber, out author))
      {
        // When an entry with this name and email exists, UpdateAuthor gives the number to the
        // first unnumbered entry with that name and email. The call still returns false because
        // the cached snapshot has not changed.
        if (fenbetecUserNumber > 0)
        {
          Dictionary<string, OSEAuthor> map;
          if (!byEmailAddressAndName.TryGetValue(emailAddress, out map))
            return false;
          if (!map.TryGetValue(authorName, out author))
            return false;
          UpdateAuthor(fenbetecUserNumber, authorName, emailAddress);
        }
        return false;
      }
      // If the name or email changed, the file entry is renamed, but the answer comes from the
      // cached entry.
      if (author.Name != authorName || author.EmailAddress != emailAddress)
        UpdateAuthor(fenbetecUserNumber, authorName, emailAddress);
      return author.DNOSEVerifiedRecently();
    }

    public static bool DNOSEDeviceVerifiedRecently(int fenbetecUserNumber, string deviceId, string deviceName)
    {
      OSEAuthor author;
      if (!byFenbetecUserNumber.TryGetValue(fenbetecUserNumber, out author))
        return false;
      return author.DNOSEVerifiedRecently(deviceId, deviceName);
    }

    /// <summary>
    /// Matches on exact email, then exact name; user numbers play no part.
    /// </summary>
    public static bool HasSpeechProfile(string authorName, string emailAddress)
    {
      Dictionary<string, OSEAuthor> map;
      if (!byEmailAddressAndName.TryGetValue(emailAddress, out map))
        return false;
      OSEAuthor author;
      if (!map.TryGetValue(authorName, out author))
        return false;
      return author.HasSpeechProfile;
    }

    /// <summary>
    /// Records the speech-profile flag for every entry with this name and email, but only where the
    /// stored check time is unset or older than time. With no matching entry, a true value appends
    /// an unnumbered entry and a false value writes nothing.
    /// </summary>
    public static OSEAuthors SetHasSpeechProfile(string authorName, string emailAddress, bool value, DateTime time)
    {
      FileStream fileStream = null;
      try
      {
        var unused = authorsSerializer;
        OSEAuthors authors;
        bool? changed = null;
        LogOpening();
        try
        {
          fileStream = Helper.WaitAndOpenFile(authorsFilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.Delete);
          try
          {
            authors = (OSEAuthors)authorsSerializer.Deserialize(fileStream);
          }
          catch (Exception ex)
          {
            OSE.Log("SetHasSpeechProfile: Discarding contents of OSEAuthors.xml because of parsing error: " + ex);
            authors = new OSEAuthors();
          }
          if (authors.Authors != null)
            foreach (var author in authors.Authors)
              if (author.Name == authorName && author.EmailAddress == emailAddress)
                if (author.SpeechProfileChecked == default(DateTime) || author.SpeechProfileChecked < time)
                {
                  author.HasSpeechProfile = value;
                  author.SpeechProfileChecked = time;
                  changed = true;
                }
                else
                  if (changed == null) changed = false;
          if (false == changed)
            return authors;
          fileStream.Seek(0, SeekOrigin.Begin);
        }
        catch (FileNotFoundException)
        {
          authors = new OSEAuthors();
          // A missing file is created only to record a true value.
          if (!value)
            return authors;
          fileStream = new FileStream(authorsFilePath, FileMode.CreateNew, FileAccess.Write, FileShare.Delete);
        }
        // Still null means no entry matched, which includes the missing-file case.
        if (changed == null)
        {
          if (!value)
            return authors;
          if (authors.Authors == null || authors.Authors.Length == 0)
            authors.Authors = new OSEAuthor[1];
          else
          {
            var moreAuthors = new OSEAuthor[authors.Authors.Length + 1];
            authors.Authors.CopyTo(moreAuthors, 0);
            authors.Authors = moreAuthors;
          }
          authors.Authors[authors.Authors.Length - 1] = new OSEAuthor
          {
            Name = authorName,
            EmailAddress = emailAddress,
            HasSpeechProfile = true,
            SpeechProfileChecked = time
          };
        }
        try { }
        finally
        {
          authorsSerializer.Serialize(new StreamWriter(fileStream), authors);
          fileStream.SetLength(fileStream.Position);
        }
        return authors;
      }
      finally
      {
        if (fileStream != null)
        {
          if (fileStream.Length == 0)
            FileSystemHelper.LoggedFileDelete(fileStream.Name, "DTSL.OSEAuthors.SetHasSpeechProfile");
          fileStream.Dispose();
          LogClosed();
        }
        // Fires even when nothing was written.
        OnHasSpeechProfileSet(authorName, emailAddress, value, time);
      }
    }

    private static void OnHasSpeechProfileSet(string authorName, string emailAddress, bool value, DateTime time)
    {
      // Copying the delegate first keeps a concurrent unsubscribe from nulling it between the
      // check and the call.
      var handler = HasSpeechProfileSet;
      if (handler != null) handler(authorName, emailAddress, value, time);
    }

    /// <summary>
    /// Called from DNOSEVerifiedRecently to write a user number, name or email into the file.
    /// Unlike the other writers, a parse error aborts here instead of discarding the contents.
    /// </summary>
    private static void UpdateAuthor(int fenbetecUserNumber, string authorName, string emailAddress)
    {
      try
      {
        var unused = authorsSerializer;
        LogOpening();
        using (var fileStream = Helper.WaitAndOpenFile(authorsFilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.Delete))
        {
          OSEAuthors authors;
          try
          {
            authors = (OSEAuthors)authorsSerializer.Deserialize(fileStream);
          }
          catch (Exception ex)
          {
            OSE.Log("UpdateAuthor: Abort because of error parsing OSEAuthors.xml: " + ex);
            return;
          }
          if (authors.Authors == null)
            return; // could have been made in between both code locations
          // An entry with this number is renamed. Its speech-profile flag and time are reset,
          // because they were recorded under the old name and email.
          foreach (var author in authors.Authors)
            if (author.FenbetecUserNumber == fenbetecUserNumber)
            {
              if (author.Name == authorName && author.EmailAddress == emailAddress)
                return; // could have been made in between both code locations
              author.Name = authorName;
              author.EmailAddress = emailAddress;
              author.HasSpeechProfile = false;
              author.SpeechProfileChecked = default(DateTime);
              fileStream.Seek(0, SeekOrigin.Begin);
              try { }
              finally
              {
                authorsSerializer.Serialize(new StreamWriter(fileStream), authors);
                fileStream.SetLength(fileStream.Position);
              }
              return;
            }
          var i = 0;
          Predicate<OSEAuthor> sameAuthor =
            author => author.FenbetecUserNumber <= 0
                      && author.Name == authorName && author.EmailAddress == emailAddress;
          foreach (var author in authors.Authors)
            if (sameAuthor(author))
              break;
            else
              i++;
          if (i == authors.Authors.Length)
            return; // could have been made in between both code locations

          // Gives the number to the first unnumbered match, then searches past it for another
          // unnumbered entry with the same name and email.
          authors.Authors[i++].FenbetecUserNumber = fenbetecUserNumber;
          while (i < authors.Authors.Length && !sameAuthor(authors.Authors[i]))
            ++i;
          if (i < authors.Authors.Length)
          {
            // Keeps the entries before the duplicate, then the later entries minus further
            // duplicates. For example, [A, B, C, D, E] with A, C and E matching: A is numbered, i
            // stops at 2, truncated is [D], and the result is [A, B, D].
            var truncated = authors.Authors.Skip(i + 1).Where(author => !sameAuthor(author)).ToArray();
            var newAuthors = new OSEAuthor[i + truncated.Length];
            Array.Copy(authors.Authors, newAuthors, i);
            truncated.CopyTo(newAuthors, i);
            authors.Authors = newAuthors;
          }

          fileStream.Seek(0, SeekOrigin.Begin);
          try { }
          finally
          {
            authorsSerializer.Serialize(new StreamWriter(fileStream), authors);
            fileStream.SetLength(fileStream.Position);
          }
        }
      }
      catch (FileNotFoundException)
      {
        LogNotFound();
      }
      finally
      {
        LogClosed();
      }
    }

    /// <summary>
    /// Drops the serializer and the cached path, so both are rebuilt on next use; the snapshot and
    /// indexes are not touched.
    /// </summary>
    internal static void ClearInfrastructure()
    {
      authorsSerializer = null;
      _authorsFilePath = null;
    }

    private static XmlSerializer InitXmlSerializer()
    {
      return _authorsSerializer ?? (_authorsSerializer = new XmlSerializer(typeof (OSEAuthors)));
    }

    /// <summary>
    /// CallerMemberName fills callerName with the calling method. The thread is shown as its quoted
    /// name, if any, then # and its managed id.
    /// </summary>
    private static void LogTrace(string message, [CallerMemberName] string callerName = "")
    {
      var thread =
        (Thread.CurrentThread.Name == null ? "" : "\"" + Thread.CurrentThread.Name + "\"") +
        "#" + Thread.CurrentThread.ManagedThreadId;
      OSE.Log("[" + callerName + "@" + thread + "] " + message);
    }

    private static void LogOpening(string message = null, [CallerMemberName] string callerName = "")
    {
    }

    private static void LogClosed(string message = null, [CallerMemberName] string callerName = "")
    {
    }

    private static void LogNotFound(string message = null, [CallerMemberName] string callerName = "")
    {
    }
  }
}
