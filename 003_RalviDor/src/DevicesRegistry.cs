/*
 * Checks and removes this machine's registration for subscription products through the abo_funcs
 * web service, and keeps a local log of the device ID. ValidateDeviceRegistration and
 * UnregisterDevice first open deviceid.log, whose first line is the device ID logged last time. If
 * the ID changed only in its fifth space-separated group, they unregister the old ID from the
 * service and prepend the outcome to the log. They then send the current ID, parse the XML answer
 * and return a DevicesRegistry holding the status and the registered devices. DeviceInfo is
 * computed once and shared by all calls.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Globalization;
using System.Collections.Generic;
using RalviDor.raeWebService;


namespace RalviDor
{
  /// <summary>
  /// Carries the outcome of one service call; instances are built by Parse, so all properties stay
  /// read-only outside the static methods.
  /// </summary>
  public class DevicesRegistry
  {
    #region License specific constants
        
    /// <summary>
    /// Product IDs sent to the service; DMU is the only product unregistered when a non-DNOffice
    /// device ID is upgraded.
    /// </summary>
    public const string ProductIdDMU = "DMU";
    public const string ProductIdDNOffice = "DNOFFICE";
    public const string ProductIdDNSpeechRecognition = "DNSPRACHERKENNUNG";
    public const string ProductIdDNGoUpgrade = "DNGOUPGRADE";
    public const string ProductIdDNDragon30 = "DNDRAGON30";
    public const string ProductIdDNSpeechRecognitionProfessional = "DNSPRACHERKENNUNGPROF";
    public const string ProductIdDNOfficeBasis = "DNOFFICEBASIS";

    /// <summary>
    /// Default device type, appended to the device ID as "$pc" when validating.
    /// </summary>
    public const string DeviceTypePC = "pc";

    #endregion License specific constants


    #region Class specifically for TalneVan Sync


    /// <summary>
    /// Contains the different values returned by FENBETEC webservice.
    /// NoDeviceRegistered, DeviceAlreadyRegistered, MaximumDevicesAlreadyRegistered,
    /// RegisterThisDeviceNow, DeviceNewlyRegistered
    /// </summary>
    //Don't change numbers because of binary comparison
    public enum Status
    {
      /// <summary>
      /// Values arrive as integers in STATUS/CODE and are cast straight to this enum in Parse, so
      /// each number must match the service; an unknown number still casts without error.
      /// </summary>
      NoDeviceRegistered = 1,
      DeviceAlreadyRegistered = 2,
      MaximumDevicesAlreadyRegistered = 3,
      RegisterThisDeviceNow = 4,
      DeviceNewlyRegistered = 5,
      DeviceDeleted = 6,
      NotDeletedNotRegistered = 7,
      InBlockingPeriod = 8,
      RegistrationImpossible = 9
    }

    public string              DeviceName         { get; private set; }
    public string              DeviceId           { get; private set; }
    public string              DeviceType         { get; private set; }
    /// <summary>
    /// Keeps the plain DeviceInfo.DeviceId even when DeviceId holds the DNOffice variant that was
    /// actually sent.
    /// </summary>
    public string              UnfilteredDeviceId { get; private set; }

    /// <summary>
    /// Null when the answer had no GERAETE or STATUS element, which in the unregister paths also
    /// covers XML that could not be parsed.
    /// </summary>
    public Status?             StatusCode         { get; private set; }
    public string              StatusText         { get; private set; }
    /// <summary>
    /// Raw XML from the service; set only by ValidateDeviceRegistration.
    /// </summary>
    public string              WebServiceAnswer   { get; private set; }

    /// <summary>
    /// raeWebService User number
    /// </summary>
    public int?                UserNumber         { get; private set; }
    /// <summary>
    /// Null when no GERAETE element came back, and an empty array when it had no GERAET children.
    /// </summary>
    public RegisteredDevice[]  RegisteredDevices  { get; private set; }


    /// <summary>
    /// Set to true only when validation answers DeviceAlreadyRegistered or DeviceNewlyRegistered;
    /// unregistering leaves it false.
    /// </summary>
    public bool DeviceValidated { get; private set; }


    /// <summary>
    /// Builds a new array on each access, so callers cannot alter the shared list. Its order sets
    /// the order of unregister attempts and upgrade notices, and membership is tested
    /// case-insensitively.
    /// </summary>
    public static string[] DNOfficeProductIds
    {
      get
      {
        return new string[]
        {
          DevicesRegistry.ProductIdDNOffice,
          DevicesRegistry.ProductIdDNSpeechRecognition,
          DevicesRegistry.ProductIdDNGoUpgrade,
          DevicesRegistry.ProductIdDNDragon30,
          DevicesRegistry.ProductIdDNSpeechRecognitionProfessional,
          DevicesRegistry.ProductIdDNOfficeBasis,
        };
      }
    }


    private static DeviceInfo _deviceInfo;
    public static DeviceInfo DeviceInfo
    {
      get
      {
        // Compiled on the first access and reused for every later call in the process.
        return _deviceInfo ?? (_deviceInfo = RalviDor.DeviceInfo.Compile());
      }
      private set
      {
        _deviceInfo = value;
      }
    }


    protected DevicesRegistry() { }                                                                                        // don't do meaningful operations here, in case cross-thread exceptions relating to COM-components arise

    /// <summary>
    /// Passes the number both as login text and as the known user number, so the upgrade step need
    /// not look it up.
    /// </summary>
    public static DevicesRegistry ValidateDeviceRegistration(string productId, int fenbetecUserNo, string fenbetecPassword, string deviceName = null, string deviceType = DeviceTypePC)
    {
      return ValidateDeviceRegistration(productId, fenbetecUserNo.ToString(), fenbetecPassword, fenbetecUserNo, deviceName, deviceType);
    }

    public static DevicesRegistry ValidateDeviceRegistration(string productId, string fenbetecUserNoOrEmail, string fenbetecPassword, string deviceName = null, string deviceType = DeviceTypePC)
    {
      // With no user number given, the upgrade step either parses the text as a number or asks the
      // service for it.
      return ValidateDeviceRegistration(productId, fenbetecUserNoOrEmail, fenbetecPassword, null, deviceName, deviceType); // productId is tested: null validation will take place
    }

    private static DevicesRegistry ValidateDeviceRegistration(string productId, string fenbetecUserNoOrEmail, string fenbetecPassword, int? fenbetecUserNo, string deviceName = null, string deviceType = DeviceTypePC)
    {
      // Only the product and the password are checked for null; the user text goes to the service
      // as given.
      if (productId == null)
      {
        throw new ArgumentNullException("productId");
      }

      if (fenbetecPassword == null)
      {
        throw new ArgumentNullException("fenbetecPassword");
      }

      if (deviceName == null)
      {
        deviceName = System.Environment.MachineName;
      }

      bool forDNOfficeSubscriptions = DNOfficeProductIds.Contains(productId, StringComparer.OrdinalIgnoreCase);

      var abo = new RalviDor.raeWebService.abo_funcs();

      // The constructor reads the previous ID before the upgrade runs, and LogAndClose then writes
      // the current ID, so a later call sees no change and skips the upgrade. If the upgrade
      // throws, the using block closes the file unwritten and the exception propagates.
      using (var logOp = new DeviceIdLogOperation())
        logOp.LogAndClose(DeviceInfo, PerformDeviceIdUpgrade(logOp.PreviousDeviceId, abo, forDNOfficeSubscriptions, fenbetecUserNoOrEmail, fenbetecPassword, fenbetecUserNo));

      // On a terminal server, even DNOffice products use the plain device ID.
      string deviceId = (!Helper.IsTerminalServer && forDNOfficeSubscriptions)
        ? DeviceInfo.DNOfficeDeviceID
        : DeviceInfo.DeviceId;

      // The device type follows the ID after a "$", for example "<id>$pc", and a null type sends
      // the bare ID; the third argument is always empty.
      string answer = abo.LeseNutzerInfosMitKdNrErweitert(
        fenbetecUserNoOrEmail,
        fenbetecPassword,
        "",
        productId,
        deviceId + (deviceType == null ? "" : "$" + deviceType),
        deviceName);

      Helper.LogFENBETEC("Geräte-ID-Prüfung: Antwort auf LeseNutzerInfosMitKdNrErweitert: " + Environment.NewLine + answer + Environment.NewLine);

      // Throws RaeWebServiceException when the XML cannot be parsed or FEHLER_CODE is nonzero;
      // missing BENUTZER or GERAETE elements only yield a result with a null status.
      XElement answerNode = ParseWebServiceAnswer(answer);
      XElement userNode = (answerNode == null ? null : answerNode.Element("BENUTZER"));
      XElement devicesNode = (userNode == null ? null : userNode.Element("GERAETE"));

      // The ID that was sent becomes DeviceId, while the plain ID is kept as UnfilteredDeviceId.
      var result = Parse(devicesNode, deviceId, deviceName, deviceType, DeviceInfo.DeviceId);
      result.WebServiceAnswer = answer;

      if (result.StatusCode.HasValue)
      {
        switch (result.StatusCode.Value)
        {
          case Status.DeviceAlreadyRegistered:
          case Status.DeviceNewlyRegistered:
            result.DeviceValidated = true;
            break;
        }
      }

      return result;
    }


    public static DevicesRegistry UnregisterDevice(string productId, int fenbetecUserNo, string fenbetecPassword, bool useDNOfficeDeviceID = false)
    {
      // Argument checks sit inside the try, so their exceptions are logged too before being
      // rethrown.
      try
      {
        if (productId == null)
        {
          throw new ArgumentNullException("productId");
        }

        if (fenbetecUserNo <= 0)
        {
          throw new ArgumentOutOfRangeException("fenbetecUserNo", "fenbetecUserNo must be greater than 0!");
        }

        if (fenbetecPassword == null)
        {
          throw new ArgumentNullException("fenbetecPassword");
        }

        bool forDNOfficeSubscriptions = DNOfficeProductIds.Contains(productId, StringComparer.OrdinalIgnoreCase);

        var abo = new RalviDor.raeWebService.abo_funcs();

        // The user number is known here, so the int overload runs without any lookup.
        using (var logOp = new DeviceIdLogOperation())
          logOp.LogAndClose(DeviceInfo, PerformDeviceIdUpgrade(logOp.PreviousDeviceId, abo, forDNOfficeSubscriptions, fenbetecUserNo, fenbetecPassword));

        // useDNOfficeDeviceID forces the DNOffice ID, even on a terminal server.
        string deviceId = (useDNOfficeDeviceID || (!Helper.IsTerminalServer && forDNOfficeSubscriptions))
          ? DeviceInfo.DNOfficeDeviceID
          : DeviceInfo.DeviceId;

        string answer = abo.GeraetLoeschen(fenbetecUserNo, fenbetecPassword, deviceId, productId);

        Helper.LogFENBETEC("Geräte-Deregistrierung für \"" + productId + "\": Antwort auf GeraetLoeschen: " + Environment.NewLine + answer + Environment.NewLine);

        // Neither bad XML nor an error code throws here; the result then has a null StatusCode
        // that callers must check.
        XElement answerNode = ParseWebServiceAnswer(answer, false, false);
        // Unlike the validation answer, GERAETE sits directly under the root.
        XElement devicesNode = (answerNode == null ? null : answerNode.Element("GERAETE"));

        var result = Parse(devicesNode, deviceId);
        return result;
      }
      catch (Exception ex)
      {
        string msg = ex.ToString();
        // Adds a closing line break only when the text already spans lines, so multi-line stack
        // traces stay apart from the next log entry.
        Helper.LogFENBETEC("Geräte-Deregistrierung für \"" + productId + "\": " + msg + (msg.Any(c => c == '\r' || c == '\n') ? Environment.NewLine : ""));
        throw;
      }
    }


    /// <summary>
    /// Returns lines for deviceid.log, or null when no upgrade applies; without a resolvable user
    /// number it returns a single explanatory line and contacts no unregister call.
    /// </summary>
    private static string[] PerformDeviceIdUpgrade(string previousDeviceId, abo_funcs abo, bool forDNOfficeSubscriptions, string fenbetecUserNoOrEmail, string fenbetecPassword, int? fenbetecUserNo = null)
    {
      if (!fenbetecUserNo.HasValue)
      {
        if (!(fenbetecUserNo = DevicesRegistry.QueryFenbetecUserNumber(abo, fenbetecUserNoOrEmail, fenbetecPassword)).HasValue)
        {
          return new[] { "Upgrade (Entferne O-Gruppe) nicht auf FENBETEC-Registrierungen angewandt, weil die FENBETEC-Benutzernummer zu \"" + fenbetecUserNoOrEmail + "\" nicht ermittelt werden konnte." };
        }
      }

      return PerformDeviceIdUpgrade(previousDeviceId, abo, forDNOfficeSubscriptions, fenbetecUserNo.Value, fenbetecPassword);
    }

    private static string[] PerformDeviceIdUpgrade(string previousDeviceId, abo_funcs abo, bool forDNOfficeSubscriptions, int fenbetecUserNo, string fenbetecPassword)
    {
      // Null means only the device info gets logged, and only if the ID changed.
      if (previousDeviceId == null || previousDeviceId == DeviceInfo.DeviceId)
        return null;

      // With groups g0..g6 and g4 starting with OSInfo.Initials, the plain check compares "g0 g1
      // g2 g3 g5 g6" with DeviceId, and the DNOffice check compares "g0 g1 g2 g3 g5" with
      // DNOfficeDeviceID.
      var idGroups = previousDeviceId.Split(' ');

      // for now only care about upgrades where the 5th id group is changed in the new Device ID
      if (idGroups.Length != 7 || !idGroups[4].StartsWith(DeviceInfo.OSInfo.Initials))
        return null;

      if (string.Join(" ", Enumerable.Range(0, forDNOfficeSubscriptions ? 6 : 7).Where(i => i != 4).Select(i => idGroups[i]))
          != (forDNOfficeSubscriptions ? DeviceInfo.DNOfficeDeviceID : DeviceInfo.DeviceId))
      {
        return new[] { "Upgrade (Entferne O-Gruppe) nicht auf FENBETEC-Registrierungen angewandt, weil die neue " + (forDNOfficeSubscriptions ? "DNOffice-" : "") + "Geräte-ID auch abseits der O-Gruppe unterschiedlich ist." };
      }

      if (forDNOfficeSubscriptions)
      {
        // The old DNOffice ID is the first six groups with the fifth group kept, matching how it
        // was registered before.
        previousDeviceId = string.Join(" ", idGroups.Take(6));

        // Every product is tried even if earlier ones throw; each tuple holds the product, the
        // exception or null, and the result or null.
        var idDeleteResults = new Tuple<string, Exception, DevicesRegistry>[DevicesRegistry.DNOfficeProductIds.Length];
        for (int i = 0; i < idDeleteResults.Length; i++)
        {
          try
          {
            idDeleteResults[i] = Tuple.Create<string, Exception, DevicesRegistry>(DevicesRegistry.DNOfficeProductIds[i], null, DevicesRegistry.UnregisterDeviceForDeviceIdUpgrade(previousDeviceId, abo, DevicesRegistry.DNOfficeProductIds[i], fenbetecUserNo, fenbetecPassword));
          }
          catch (Exception ex)
          {
            idDeleteResults[i] = Tuple.Create<string, Exception, DevicesRegistry>(DevicesRegistry.DNOfficeProductIds[i], ex, null);
          }
        }

        var notifications = new List<string>(DevicesRegistry.DNOfficeProductIds.Length);

        foreach (var result in idDeleteResults)
        {
          if (result.Item2 != null)
          {
            var ex = result.Item2;
            // Prefixes the exception type name directly, only when the message does not already
            // contain it.
            notifications.Add("Upgrade (Entferne O-Gruppe): Geräte-Deregistrierung für Abo " + result.Item1 + ": " + (ex.Message.Contains(ex.GetType().Name) ? ex.Message : ex.GetType().Name + ex.Message));
          }
          else if (result.Item3 != null)
          {
            // A null status means the answer lacked STATUS or could not be parsed; the details are
            // only in the entry written by UnregisterDeviceForDeviceIdUpgrade.
            if (!result.Item3.StatusCode.HasValue)
            {
              notifications.Add("Upgrade (Entferne O-Gruppe): Fehler bei Geräte-Deregistrierung für Abo " + result.Item1 + " (siehe FENBETEC.log).");
            }
          }
        }

        // Lazy query over the fixed array, re-evaluated by each of the loops below.
        var deviceDeleteResults = idDeleteResults.Where(result => result.Item2 == null && result.Item3 != null && result.Item3.StatusCode.HasValue);

        foreach (var result in deviceDeleteResults)
        {
          // Deleted and not-registered are the expected outcomes; any other status is reported
          // with its text.
          if (result.Item3.StatusCode != Status.DeviceDeleted && result.Item3.StatusCode != Status.NotDeletedNotRegistered)
          {
            notifications.Add("Upgrade (Entferne O-Gruppe): Geräte-Deregistrierung für Abo " + result.Item1 + ": Status " + result.Item3.StatusCode + ": " + result.Item3.StatusText);
          }
        }

        // The not-registered summary appears only if nothing was deleted. "Abo" becomes "Abos"
        // when Skip(1).Any() finds more than one product.
        var deleted = deviceDeleteResults.Where(result => result.Item3.StatusCode.Value == Status.DeviceDeleted);
        if (deleted.Any())
        {
          notifications.Add("Upgrade (Entferne O-Gruppe): Geräteregistrierung für Abo" + (deleted.Skip(1).Any() ? "s " : " ") + String.Join(", ", deleted.Select(result => result.Item1)) + " gelöscht.");
        }
        else
        {
          var notRegistered = deviceDeleteResults.Where(result => result.Item3.StatusCode.Value == Status.NotDeletedNotRegistered);
          if (notRegistered.Any())
          {
            notifications.Add("Upgrade (Entferne O-Gruppe): Gerät war nicht für Abo" + (notRegistered.Skip(1).Any() ? "s " : " ") + String.Join(", ", notRegistered.Select(result => result.Item1)) + " registriert.");
          }
        }

        return notifications.ToArray();
      }
      else
      {
        try
        {
          // Outside DNOffice, only DMU is unregistered, using the full seven-group previous ID.
          var deleteResult = UnregisterDeviceForDeviceIdUpgrade(previousDeviceId, abo, ProductIdDMU, fenbetecUserNo, fenbetecPassword);
          return new[] { "Upgrade (Entferne O-Gruppe): " + (deleteResult.StatusCode == Status.DeviceDeleted ? "Geräteregistrierung für Abo DMU gelöscht." : (deleteResult.StatusCode == Status.NotDeletedNotRegistered ? "Gerät war nicht für Abo DMU registriert." : (deleteResult.StatusCode == null ? "Fehler bei Geräte-Deregistrierung für Abo DMU (siehe FENBETEC.log)." : "Geräte-Deregistrierung für Abo DMU: Status " + deleteResult.StatusCode + ": " + deleteResult.StatusText))) };
        }
        catch (Exception ex)
        {
          return new[] { "Upgrade (Entferne O-Gruppe): Geräte-Deregistrierung für Abo DMU: " + (ex.Message.Contains(ex.GetType().Name) ? ex.Message : ex.GetType().Name + ex.Message) };
        }
      }
    }

    /// <summary>
    /// Does no argument checks; it logs each answer or exception under "DeviceIdUpgrade" and
    /// rethrows, so the caller turns the exception into a notice.
    /// </summary>
    private static DevicesRegistry UnregisterDeviceForDeviceIdUpgrade(string previousDeviceId, abo_funcs abo, string productId, int fenbetecUserNo, string fenbetecPassword)
    {
      try
      {
        string answer = abo.GeraetLoeschen(fenbetecUserNo, fenbetecPassword, previousDeviceId, productId);

        Helper.LogFENBETEC("DeviceIdUpgrade: Geräte-Deregistrierung für \"" + productId + "\": Antwort auf GeraetLoeschen: " + Environment.NewLine + answer + Environment.NewLine);

        XElement answerNode = ParseWebServiceAnswer(answer, false, false);
        XElement devicesNode = (answerNode == null ? null : answerNode.Element("GERAETE"));
        return Parse(devicesNode, previousDeviceId);
      }
      catch (Exception ex)
      {
        string msg = ex.ToString();
        Helper.LogFENBETEC("DeviceIdUpgrade: Geräte-Deregistrierung für \"" + productId + "\": " + msg + (msg.Any(c => c == '\r' || c == '\n') ? Environment.NewLine : ""));
        throw;
      }
    }

    
    /// <summary>
    /// Passes no extra lines, so the file is written only when the ID differs from the first line
    /// of deviceid.log.
    /// </summary>
    public static void LogDeviceInfo(DeviceInfo deviceInfo)
    {
      if (deviceInfo == null)
        throw new ArgumentNullException("deviceInfo");

      new DeviceIdLogOperation().LogAndClose(deviceInfo);
    }

    /// <summary>
    /// Any exception while parsing or reading the error fields is swallowed. A missing FEHLER_CODE
    /// makes the int cast throw after answerNode is set, so the node is returned as if there were
    /// no error. With both flags false, it never throws and returns null for unparsable XML.
    /// </summary>
    private static XElement ParseWebServiceAnswer(string xmlAnswer, bool ExceptionOnParsingFailed = true, bool ExceptionOnAnswerError = true)
    {
      XElement answerNode = null;
      RaeWebServiceException exception = null;

      try
      {
        answerNode = XElement.Parse(xmlAnswer);

        if (ExceptionOnAnswerError)
        {
          var code = (int)answerNode.Element("FEHLER_CODE");
          var text = (string)answerNode.Element("FEHLER_TEXT");

          if (code != 0)
          {
            exception = new RaeWebServiceException(code, text, xmlAnswer);
          }
        }
      }
      catch { }

      // Thrown outside the try, so the empty catch cannot swallow it.
      if (exception != null)
        throw exception;
      if (ExceptionOnParsingFailed && answerNode == null)
        throw new RaeWebServiceException("Error parsing web service answer");

      return answerNode;
    }

    private static DevicesRegistry Parse(XElement devicesNode, string deviceId = null, string deviceName = null, string deviceType = null, string unfilteredDeviceId = null)
    {
      // The unregister paths pass one ID, so both properties hold it.
      if (unfilteredDeviceId == null)
        unfilteredDeviceId = deviceId;

      var statusNode = (devicesNode == null ? null : devicesNode.Element("STATUS"));
      var result = new DevicesRegistry()
      {
        DeviceName         = deviceName,
        DeviceId           = deviceId,
        DeviceType         = deviceType,
        UnfilteredDeviceId = unfilteredDeviceId,
        StatusCode         = (statusNode == null ? null : (Status?)(int)statusNode.Element("CODE")),
        StatusText         = (statusNode == null ? null : (string)statusNode.Element("TEXT")),
        RegisteredDevices  = (devicesNode == null ? null : devicesNode.Elements("GERAET")
                              .Select(device => new RegisteredDevice()
                              {
                                RecordId   = (string)device.Element("DATENSATZID"),
                                Id         = (string)device.Element("GERAETEID"),
                                Name       = (string)device.Element("GERAETENAME"),
                                Type       = (string)device.Element("GERAETETYP"),
                                Product    = (string)device.Element("PRODUKT"),
                                RegTime    = (string)device.Element("REGZEITPUNKT"),
                                LastChange = (string)device.Element("LETZTEAENDERUNG")
                              })
                              .ToArray())
      };

      return result;
    }


    /// <summary>
    /// Return the user number provided by FENBETEC webservice (<see cref="DevicesRegistry.UserNumber"/>)
    /// </summary>
    private static int? QueryFenbetecUserNumber(abo_funcs abo, string fenbetecUserNoOrEmail, string fenbetecPassword)
    {
      int fenbetecUserNo;
      // Numeric text with optional surrounding whitespace, parsed with the invariant culture, is
      // taken as the user number without a service call; for example, " 12345 " gives 12345.
      if (int.TryParse(fenbetecUserNoOrEmail, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, NumberFormatInfo.InvariantInfo, out fenbetecUserNo))
        return fenbetecUserNo;

      // Any other text is sent to LeseNutzerInfos as the login; bad XML, a missing BENUTZER or a
      // non-numeric BENUTZERNR gives null.
      string xmlAnswer = abo.LeseNutzerInfos(fenbetecUserNoOrEmail, fenbetecPassword);

      var answerNode = DevicesRegistry.ParseWebServiceAnswer(xmlAnswer, false, false);
      var userNode   = (answerNode == null ? null : answerNode.Element("BENUTZER"));

      if (userNode == null || !int.TryParse(userNode.Element("BENUTZERNR").Value, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, NumberFormatInfo.InvariantInfo, out fenbetecUserNo))
        return null;

      return fenbetecUserNo;
    }


    #endregion Class specifically for TalneVan Sync
  }


  /// <summary>
  /// Holds deviceid.log open from construction until LogAndClose or Dispose; the newest entries end
  /// up at the top.
  /// </summary>
  class DeviceIdLogOperation : IDisposable
  {
    private FileStream File;

    public string PreviousDeviceId { get; private set; }


    public DeviceIdLogOperation()
    {
      // OpenOrCreate makes an empty file on first use, where PreviousDeviceId becomes null;
      // FileShare.Read blocks other writers while the file is open.
      File = new FileStream(Path.Combine(Helper.GetLogFolderPath(), "deviceid.log"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);

      // The reader is not disposed, since that would close the stream; its buffering moves the
      // position, which LogAndClose resets.
      var reader = new StreamReader(File);

      PreviousDeviceId = reader.ReadLine();
    }


    /// <summary>
    /// Errors are swallowed and the file is disposed on both paths, so a logging failure never
    /// reaches callers.
    /// </summary>
    public void LogAndClose(DeviceInfo deviceInfo, params string[] additionalLines)
    {
      try
      {
        if (File != null && deviceInfo != null)
        {
          // Nothing is written when there are no extra lines and the ID is unchanged, as on a
          // repeated call on the same machine.
          if (additionalLines?.Length > 0 || PreviousDeviceId != deviceInfo.DeviceId)
          {
            File.Position = 0;

            string previousContents = (new StreamReader(File)).ReadToEnd();

            // Overwriting from the start without truncating works because the new text ends with
            // all of the old contents, so it is always longer and no stale bytes remain past its
            // end.
            File.Position = 0;

            var Writer = new StreamWriter(File);

            Writer.Write(deviceInfo.DeviceId);
            Writer.Write(Environment.NewLine);
            // Writes the string form of deviceInfo through its ToString.
            Writer.Write(deviceInfo);

            if (additionalLines?.Length > 0)
            {
              Writer.Write(Environment.NewLine);
              foreach (string line in additionalLines)
                Writer.WriteLine(line);
            }

            if (previousContents != "")
            {
              Writer.Write(Environment.NewLine);
              Writer.Write(previousContents);
            }

            // Flush is required because the writer is never disposed, and disposing the file
            // afterwards does not empty the writer's buffer.
            Writer.Flush();
          }
        }

        this.Dispose();
      }
      catch
      {
        this.Dispose();
      }
    }

    /// <summary>
    /// Clears the field before disposing, so repeated calls such as LogAndClose followed by the
    /// using block do nothing; errors on close are ignored.
    /// </summary>
    public void Dispose()
    {
      var file = this.File;
      this.File = null;

      if (file != null)
      {
        try
        {
          file.Dispose();
        }
        catch { }
      }
    }
  }

}
