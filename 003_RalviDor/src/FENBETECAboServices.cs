/*
 * Decides when a subscription check against the web service is due, runs it for the DNOffice
 * products plus any extra ones, and records the outcome in ValreRiaIni. DNOfficeSubscriptionsCheck
 * asks MustCheckAboNow whether a check is due, then calls the CheckDNOfficeSubscriptions worker
 * through a chain of overloads that mostly fill in defaults or pull one output out of the result.
 * Afterwards it moves the encrypted next-check date in ValreRiaIni.TitleCheck. The worker calls
 * LicensedFor once per product. LicensedFor asks DevicesRegistry to validate this PC, and on a
 * terminal server it may unregister a stale entry and try once more. UpdateDragonSubscriptionValue
 * separately keeps an encrypted Dragon subscription record with its end date and Windows user.
 */
using System;
using Microsoft.Win32;
using System.Windows;
using System.Security.Principal;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Linq;

namespace RalviDor {
  public partial class FENBETECAboServices {
    /// <summary>
    /// Returns null when no check is due and forceCheck is false, the confirmed products after a
    /// check, and None when a due check failed. When MustCheckAboNow gives null, meaning the grace
    /// period after the stored date, a failed check still returns null, so callers can tell "not
    /// checked" from "nothing licensed".
    /// </summary>
    public static CentralFENBETECStoreProducts? DNOfficeSubscriptionsCheck(string fenbetecUserNumberOrEmail,
        string fenbetecPassword, CentralFENBETECStoreProducts additionalProductsToCheck = CentralFENBETECStoreProducts.None,
        bool forceCheck = false) {
      // forceCheck skips the schedule, and mustCheck then counts as true, so a failure also clears
      // stored activations and yields None below.
      bool? mustCheck = forceCheck ? true : MustCheckAboNow();
      if(mustCheck == false)
        return null;
      CentralFENBETECStoreProducts? result = null;

      try {
        // forgetActivations is false only for a forced check, so such a check keeps the stored
        // Forgettables and adds what is confirmed now. forgetOnError is true only when a check was
        // due, so a failure during the grace period leaves the stored products as they are.
        result = CheckDNOfficeSubscriptions(
            fenbetecUserNumberOrEmail: fenbetecUserNumberOrEmail,
            fenbetecPassword: fenbetecPassword,
            forgetActivations: forceCheck == false,
            forgetOnError: mustCheck == true,
            additionalProductsToCheck: additionalProductsToCheck
        );
      } catch {
        // Errorhandling see result == null
      }
      // A confirmed DNOffice moves the next check to the 15th of the following month; e.g. on 3
      // March, Today.AddMonths(1) is 3 April and the stored date becomes 15 April.
      if(result != null && result.Value.HasFlag(CentralFENBETECStoreProducts.DNOffice)) {
        // toDate einen Zeitraum weiter setzen
        DateTime moreTitle = DateTime.Today.AddMonths(1);
        SetNewCheckAboDate(new DateTime(moreTitle.Year, moreTitle.Month, 15));
      } else if(result != null || mustCheck == true) {
        ValreRiaIni.TitleCheck = titleCheckEncryption.Encrypt("27072013");
      }
      return result ?? (mustCheck == true ? CentralFENBETECStoreProducts.None : default(CentralFENBETECStoreProducts?));
    }

    /// <summary>
    /// Takes the strictest settings: stored activations are dropped before the result is merged in
    /// and also on error, and the per-product registries are discarded.
    /// </summary>
    public static CentralFENBETECStoreProducts CheckDNOfficeSubscriptions(string fenbetecUserNumberOrEmail,
        string fenbetecPassword, CentralFENBETECStoreProducts additionalProductsToCheck = CentralFENBETECStoreProducts.None) {
      IDictionary<CentralFENBETECStoreProducts, DevicesRegistry> dummy;
      return CheckDNOfficeSubscriptions(
         fenbetecUserNumberOrEmail: fenbetecUserNumberOrEmail,
         fenbetecPassword: fenbetecPassword,
         forgetActivations: true, forgetOnError: true, devicesRegistries: out dummy,
         additionalProductsToCheck: additionalProductsToCheck);
    }

    /// <summary>
    /// Same as above, but the caller chooses whether stored activations are dropped before the
    /// merge.
    /// </summary>
    public static CentralFENBETECStoreProducts CheckDNOfficeSubscriptions(string fenbetecUserNumberOrEmail,
        string fenbetecPassword, bool forgetActivations,
        CentralFENBETECStoreProducts additionalProductsToCheck = CentralFENBETECStoreProducts.None) {
      IDictionary<CentralFENBETECStoreProducts, DevicesRegistry> dummy;
      return CheckDNOfficeSubscriptions(
         fenbetecUserNumberOrEmail: fenbetecUserNumberOrEmail,
         fenbetecPassword: fenbetecPassword,
         forgetActivations: forgetActivations, forgetOnError: true, devicesRegistries: out dummy,
         additionalProductsToCheck: additionalProductsToCheck);
    }

    public static CentralFENBETECStoreProducts CheckDNOfficeSubscriptions(string fenbetecUserNumberOrEmail,
        string fenbetecPassword, bool forgetActivations, bool forgetOnError,
        CentralFENBETECStoreProducts additionalProductsToCheck = CentralFENBETECStoreProducts.None) {
      IDictionary<CentralFENBETECStoreProducts, DevicesRegistry> dummy;
      return CheckDNOfficeSubscriptions(
         fenbetecUserNumberOrEmail: fenbetecUserNumberOrEmail,
         fenbetecPassword: fenbetecPassword,
         forgetActivations: forgetActivations, forgetOnError: forgetOnError, devicesRegistries: out dummy,
         additionalProductsToCheck: additionalProductsToCheck);
    }

    /// <summary>
    /// Yields the web service answer of the single registry chosen by AboLizenzModell, with both
    /// forget flags on.
    /// </summary>
    public static CentralFENBETECStoreProducts CheckDNOfficeSubscriptions(string fenbetecUserNumberOrEmail,
        string fenbetecPassword, out string webServiceAnswer,
        CentralFENBETECStoreProducts additionalProductsToCheck = CentralFENBETECStoreProducts.None) {
      return CheckDNOfficeSubscriptions(
         fenbetecUserNumberOrEmail: fenbetecUserNumberOrEmail,
         fenbetecPassword: fenbetecPassword,
         forgetActivations: true, forgetOnError: true,
         webServiceAnswer: out webServiceAnswer,
         additionalProductsToCheck: additionalProductsToCheck);
    }

    public static CentralFENBETECStoreProducts CheckDNOfficeSubscriptions(string fenbetecUserNumberOrEmail,
        string fenbetecPassword, bool forgetActivations, out string webServiceAnswer,
        CentralFENBETECStoreProducts additionalProductsToCheck = CentralFENBETECStoreProducts.None) {
      return CheckDNOfficeSubscriptions(
         fenbetecUserNumberOrEmail: fenbetecUserNumberOrEmail,
         fenbetecPassword: fenbetecPassword,
         forgetActivations: forgetActivations, forgetOnError: true,
         webServiceAnswer: out webServiceAnswer,
         additionalProductsToCheck: additionalProductsToCheck);
    }

    public static CentralFENBETECStoreProducts CheckDNOfficeSubscriptions(string fenbetecUserNumberOrEmail,
        string fenbetecPassword, bool forgetActivations, bool forgetOnError, out string webServiceAnswer,
        CentralFENBETECStoreProducts additionalProductsToCheck = CentralFENBETECStoreProducts.None) {
      DevicesRegistry devicesRegistry;
      var result = CheckDNOfficeSubscriptions(
         fenbetecUserNumberOrEmail: fenbetecUserNumberOrEmail,
         fenbetecPassword: fenbetecPassword,
         forgetActivations: forgetActivations, forgetOnError: forgetOnError,
         devicesRegistry: out devicesRegistry,
         additionalProductsToCheck: additionalProductsToCheck);
      // A missing registry gives a null answer instead of a NullReferenceException.
      webServiceAnswer = devicesRegistry == null ? null : devicesRegistry.WebServiceAnswer;
      return result;
    }

    public static CentralFENBETECStoreProducts CheckDNOfficeSubscriptions(string fenbetecUserNumberOrEmail,
        string fenbetecPassword, out DevicesRegistry devicesRegistry,
        CentralFENBETECStoreProducts additionalProductsToCheck = CentralFENBETECStoreProducts.None) {
      return CheckDNOfficeSubscriptions(
         fenbetecUserNumberOrEmail: fenbetecUserNumberOrEmail,
         fenbetecPassword: fenbetecPassword,
         forgetActivations: true, forgetOnError: true,
         devicesRegistry: out devicesRegistry,
         additionalProductsToCheck: additionalProductsToCheck);
    }

    public static CentralFENBETECStoreProducts CheckDNOfficeSubscriptions(string fenbetecUserNumberOrEmail,
        string fenbetecPassword, bool forgetActivations, out DevicesRegistry devicesRegistry,
        CentralFENBETECStoreProducts additionalProductsToCheck = CentralFENBETECStoreProducts.None) {
      return CheckDNOfficeSubscriptions(
         fenbetecUserNumberOrEmail: fenbetecUserNumberOrEmail,
         fenbetecPassword: fenbetecPassword,
         forgetActivations: forgetActivations, forgetOnError: true,
         devicesRegistry: out devicesRegistry,
         additionalProductsToCheck: additionalProductsToCheck);
    }

    /// <summary>
    /// Narrows the per-product dictionary to one registry: AboLizenzModell 0 picks DNOffice and any
    /// other value picks DNOfficeBasis. The worker always checks both, and a lookup miss yields
    /// null rather than throwing.
    /// </summary>
    public static CentralFENBETECStoreProducts CheckDNOfficeSubscriptions(string fenbetecUserNumberOrEmail,
        string fenbetecPassword, bool forgetActivations, bool forgetOnError,
        out DevicesRegistry devicesRegistry,
        CentralFENBETECStoreProducts additionalProductsToCheck = CentralFENBETECStoreProducts.None) {
      IDictionary<CentralFENBETECStoreProducts, DevicesRegistry> devicesRegistries;
      var result = CheckDNOfficeSubscriptions(
         fenbetecUserNumberOrEmail: fenbetecUserNumberOrEmail,
         fenbetecPassword: fenbetecPassword,
         forgetActivations: forgetActivations, forgetOnError: forgetOnError,
         devicesRegistries: out devicesRegistries,
         additionalProductsToCheck: additionalProductsToCheck);
      {
        if(ValreRiaIni.AboLizenzModell == 0) {
          if(devicesRegistries == null
              || ! devicesRegistries.TryGetValue(CentralFENBETECStoreProducts.DNOffice, out devicesRegistry))
            devicesRegistry = null;
        } else {
          if(devicesRegistries == null
            || ! devicesRegistries.TryGetValue(CentralFENBETECStoreProducts.DNOfficeBasis, out devicesRegistry))
            devicesRegistry = null;
        }
      }
      return result;
    }

    public static CentralFENBETECStoreProducts CheckDNOfficeSubscriptions(string fenbetecUserNumberOrEmail,
        string fenbetecPassword, out IDictionary<CentralFENBETECStoreProducts, DevicesRegistry> devicesRegistries,
        CentralFENBETECStoreProducts additionalProductsToCheck = CentralFENBETECStoreProducts.None) {
      return CheckDNOfficeSubscriptions(
         fenbetecUserNumberOrEmail: fenbetecUserNumberOrEmail,
         fenbetecPassword: fenbetecPassword,
         forgetActivations: true, forgetOnError: true,
         devicesRegistries: out devicesRegistries,
         additionalProductsToCheck: additionalProductsToCheck);
    }

    public static CentralFENBETECStoreProducts CheckDNOfficeSubscriptions(string fenbetecUserNumberOrEmail,
        string fenbetecPassword, bool forgetActivations, out IDictionary<CentralFENBETECStoreProducts, DevicesRegistry> devicesRegistries,
        CentralFENBETECStoreProducts additionalProductsToCheck = CentralFENBETECStoreProducts.None) {
      return CheckDNOfficeSubscriptions(
         fenbetecUserNumberOrEmail: fenbetecUserNumberOrEmail,
         fenbetecPassword: fenbetecPassword,
         forgetActivations: forgetActivations, forgetOnError: true,
         devicesRegistries: out devicesRegistries,
         additionalProductsToCheck: additionalProductsToCheck);
    }

    /// <summary>
    /// The product ID the web service knows for each central product.
    /// </summary>
    private static readonly IDictionary<CentralFENBETECStoreProducts, string> centralProductIds = new Dictionary<CentralFENBETECStoreProducts, string> {
      { CentralFENBETECStoreProducts.DNGoUpgrade, DevicesRegistry.ProductIdDNGoUpgrade },
      { CentralFENBETECStoreProducts.DNOffice, DevicesRegistry.ProductIdDNOffice },
      { CentralFENBETECStoreProducts.DNSpracherkennung, DevicesRegistry.ProductIdDNSpeechRecognition },
      { CentralFENBETECStoreProducts.DNDragon30, DevicesRegistry.ProductIdDNDragon30 },
      { CentralFENBETECStoreProducts.DNSpracherkennungProfessional, DevicesRegistry.ProductIdDNSpeechRecognitionProfessional },
      { CentralFENBETECStoreProducts.DNOfficeBasis, DevicesRegistry.ProductIdDNOfficeBasis },
    };

    /// <summary>
    /// The worker behind every overload. DNOffice, DNOfficeBasis and additionalProductsToCheck are
    /// each validated for this PC (LicensedFor), and the result is the set of products the
    /// service confirmed. It is stored in ValreRiaIni.SubscribedCentralProducts: with
    /// forgetActivations the stored Forgettables are dropped first, otherwise they are kept. A
    /// failed check is logged and thrown on; with forgetOnError the stored Forgettables are dropped
    /// before. devicesRegistries holds the registry of every product checked before a failure.
    /// </summary>
    public static CentralFENBETECStoreProducts CheckDNOfficeSubscriptions(string fenbetecUserNumberOrEmail,
        string fenbetecPassword, bool forgetActivations, bool forgetOnError,
        out IDictionary<CentralFENBETECStoreProducts, DevicesRegistry> devicesRegistries,
        CentralFENBETECStoreProducts additionalProductsToCheck = CentralFENBETECStoreProducts.None) {
      // DNOffice and DNOfficeBasis are always checked. The extras are ORed in, so passing them
      // again, or passing None, changes nothing.
      var productsToCheck = CentralFENBETECStoreProducts.DNOffice | CentralFENBETECStoreProducts.DNOfficeBasis | additionalProductsToCheck;
      var registries = new Dictionary<CentralFENBETECStoreProducts, DevicesRegistry>();
      devicesRegistries = registries;
      // Snapshot taken before any web call. Both writes below start from this value, not from
      // whatever the setting holds when the loop ends.
      var stored = (CentralFENBETECStoreProducts)ValreRiaIni.SubscribedCentralProducts;
      var licensed = CentralFENBETECStoreProducts.None;
      try {
        // Only flags that have an entry in centralProductIds are checked. Any other flag in
        // additionalProductsToCheck is neither validated nor returned.
        foreach(var product in centralProductIds.Keys.Where(p => productsToCheck.HasFlag(p))) {
          DevicesRegistry devicesRegistry;
          if(LicensedFor(centralProductIds[product], fenbetecUserNumberOrEmail, fenbetecPassword, out devicesRegistry))
            licensed |= product;
          // The registry is kept even when the product was refused, so callers can read the status
          // and the service answer of a refusal.
          registries[product] = devicesRegistry;
        }
      } catch(Exception ex) {
        Helper.LogFENBETEC("Abo-Prüfung fehlgeschlagen: " + ex.Message);
        if(forgetOnError)
          ValreRiaIni.SubscribedCentralProducts = (int)(stored & ~CentralFENBETECStoreProducts.Forgettables);
        throw;
      }
      // Products are only added here, except for Forgettables dropped by forgetActivations. E.g.
      // with stored = DNGoUpgrade and licensed = DNOfficeBasis, the result is DNOfficeBasis plus
      // DNGoUpgrade unless DNGoUpgrade is among the Forgettables and forgetActivations is set.
      ValreRiaIni.SubscribedCentralProducts = (int)((forgetActivations ? stored & ~CentralFENBETECStoreProducts.Forgettables : stored) | licensed);
      // Returns only what this call confirmed, not the merged set just stored.
      return licensed;
    }

    /// <summary>
    /// The product-specific shortcuts pass string literals to LicensedFor rather than the
    /// DevicesRegistry.ProductId constants used in centralProductIds.
    /// </summary>
    public static bool LicensedForDNOffice(string fenbetecUserNumberOrEmail, string fenbetecPassword) {
      return LicensedFor("DNOFFICE",
         fenbetecUserNumberOrEmail: fenbetecUserNumberOrEmail, fenbetecPassword: fenbetecPassword);
    }

    public static bool LicensedForDNOffice(string fenbetecUserNumberOrEmail, string fenbetecPassword,
        out string webServiceAnswer) {
      return LicensedFor("DNOFFICE",
         fenbetecUserNumberOrEmail: fenbetecUserNumberOrEmail, fenbetecPassword: fenbetecPassword, webServiceAnswer: out webServiceAnswer);
    }

    public static bool LicensedForDNOffice(string fenbetecUserNumberOrEmail, string fenbetecPassword,
        out DevicesRegistry devicesRegistry) {
      return LicensedFor("DNOFFICE",
         fenbetecUserNumberOrEmail: fenbetecUserNumberOrEmail, fenbetecPassword: fenbetecPassword, devicesRegistry: out devicesRegistry);
    }

    public static bool LicensedForDNSpracherkennung(string fenbetecUserNumberOrEmail, string fenbetecPassword) {
      return LicensedFor("DNSPRACHERKENNUNG",
         fenbetecUserNumberOrEmail: fenbetecUserNumberOrEmail, fenbetecPassword: fenbetecPassword);
    }

    public static bool LicensedForDNSpracherkennung(string fenbetecUserNumberOrEmail, string fenbetecPassword,
        out string webServiceAnswer) {
      return LicensedFor("DNSPRACHERKENNUNG",
         fenbetecUserNumberOrEmail: fenbetecUserNumberOrEmail, fenbetecPassword: fenbetecPassword, webServiceAnswer: out webServiceAnswer);
    }

    public static bool LicensedForDNSpracherkennung(string fenbetecUserNumberOrEmail, string fenbetecPassword,
        out DevicesRegistry devicesRegistry) {
      return LicensedFor("DNSPRACHERKENNUNG",
         fenbetecUserNumberOrEmail: fenbetecUserNumberOrEmail, fenbetecPassword: fenbetecPassword, devicesRegistry: out devicesRegistry);
    }

    public static bool LicensedForDNGoUpgrade(string fenbetecUserNumberOrEmail, string fenbetecPassword) {
      return LicensedFor("DNGOUPGRADE",
         fenbetecUserNumberOrEmail: fenbetecUserNumberOrEmail, fenbetecPassword: fenbetecPassword);
    }

    public static bool LicensedForDNGoUpgrade(string fenbetecUserNumberOrEmail, string fenbetecPassword,
        out string webServiceAnswer) {
      return LicensedFor("DNGOUPGRADE",
         fenbetecUserNumberOrEmail: fenbetecUserNumberOrEmail, fenbetecPassword: fenbetecPassword, webServiceAnswer: out webServiceAnswer);
    }

    public static bool LicensedForDNGoUpgrade(string fenbetecUserNumberOrEmail, string fenbetecPassword,
        out DevicesRegistry devicesRegistry) {
      return LicensedFor("DNGOUPGRADE",
         fenbetecUserNumberOrEmail: fenbetecUserNumberOrEmail, fenbetecPassword: fenbetecPassword, devicesRegistry: out devicesRegistry);
    }

    public static bool LicensedForDNDragon30(string fenbetecUserNumberOrEmail, string fenbetecPassword) {
      return LicensedFor("DNDRAGON30",
         fenbetecUserNumberOrEmail: fenbetecUserNumberOrEmail, fenbetecPassword: fenbetecPassword);
    }

    public static bool LicensedForDNDragon30(string fenbetecUserNumberOrEmail, string fenbetecPassword,
        out string webServiceAnswer) {
      return LicensedFor("DNDRAGON30",
         fenbetecUserNumberOrEmail: fenbetecUserNumberOrEmail, fenbetecPassword: fenbetecPassword, webServiceAnswer: out webServiceAnswer);
    }

    public static bool LicensedForDNDragon30(string fenbetecUserNumberOrEmail, string fenbetecPassword,
        out DevicesRegistry devicesRegistry) {
      return LicensedFor("DNDRAGON30",
         fenbetecUserNumberOrEmail: fenbetecUserNumberOrEmail, fenbetecPassword: fenbetecPassword, devicesRegistry: out devicesRegistry);
    }

    /// <summary>
    /// Discards the registry and returns only whether this PC's registration was validated.
    /// </summary>
    public static bool LicensedFor(string productId, string fenbetecUserNumberOrEmail, string fenbetecPassword) {
      DevicesRegistry dummy;
      return LicensedFor(productId, fenbetecUserNumberOrEmail, fenbetecPassword, out dummy);
    }

    public static bool LicensedFor(string productId, string fenbetecUserNumberOrEmail, string fenbetecPassword, out string webServiceAnswer) {
      DevicesRegistry dr;
      var result = LicensedFor(productId, fenbetecUserNumberOrEmail, fenbetecPassword, out dr);
      webServiceAnswer = dr == null ? null : dr.WebServiceAnswer;
      return result;
    }

    /// <summary>
    /// Validates this PC for productId with device type "pc" and no device ID passed, and returns
    /// DeviceValidated of the last answer, which devicesRegistry also holds.
    /// </summary>
    public static bool LicensedFor(string productId, string fenbetecUserNumberOrEmail, string fenbetecPassword, out DevicesRegistry devicesRegistry) {
      // dr keeps the first answer for the lambda below, because an out parameter can't be captured
      // in a lambda.
      var dr = devicesRegistry = DevicesRegistry.ValidateDeviceRegistration(productId,
         fenbetecUserNumberOrEmail, fenbetecPassword, null, "pc");
      // The retry applies only on a terminal server, after the device limit is reached, when the
      // current device ID is not DNOfficeDeviceID and an entry under DNOfficeDeviceID exists with
      // the same name (case-sensitive) and the same type and product (case-insensitive).
      if(devicesRegistry.StatusCode == DevicesRegistry.Status.MaximumDevicesAlreadyRegistered
          && devicesRegistry.DeviceId != DevicesRegistry.DeviceInfo.DNOfficeDeviceID
          && Helper.IsTerminalServer
          && devicesRegistry.RegisteredDevices.Any(
              d => d.Id == DevicesRegistry.DeviceInfo.DNOfficeDeviceID && d.Name == dr.DeviceName
                && String.Equals(d.Type, dr.DeviceType, StringComparison.OrdinalIgnoreCase)
                && String.Equals(d.Product, productId, StringComparison.OrdinalIgnoreCase))
      ) {
        // remove old device registration based on computername
        int userNr = 0;
        // The user number comes from the answer when present. Otherwise the login is used if it
        // parses as an invariant integer, with surrounding whitespace allowed. An e-mail login
        // with no number in the answer only gets the log entry.
        if(devicesRegistry.UserNumber != null
            || Int32.TryParse(fenbetecUserNumberOrEmail,
            System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowTrailingWhite,
            System.Globalization.NumberFormatInfo.InvariantInfo, out userNr)) {
          // The second validation runs only when the service reports DeviceDeleted. Otherwise the
          // first, refused answer stays as the result.
          if(DevicesRegistry.UnregisterDevice(productId,
              devicesRegistry.UserNumber ?? userNr, fenbetecPassword, true).StatusCode == DevicesRegistry.Status.DeviceDeleted)
            devicesRegistry = DevicesRegistry.ValidateDeviceRegistration(productId,
                fenbetecUserNumberOrEmail, fenbetecPassword, null, "pc");
        } else
          Helper.LogFENBETEC("Kann alte DNOffice-Geräte-ID nicht deregistrieren, weil FENBETEC-Benutzernummer in Antwort fehlt.");
      }
      return devicesRegistry.DeviceValidated;
    }

    /// <summary>
    /// Writes an encrypted record "yyyyMMddHHmmss–yyyyMMdd user" (time of writing, end date,
    /// Windows user) when there is a subscription, and an empty string when there isn't. The
    /// optional encryption and now replace the shared key and the clock.
    /// </summary>
    public static void UpdateDragonSubscriptionValue(bool hasDragonSubscription, Encryption encryption = null, DateTime? now = default(DateTime?)) {
      var nowDateTime = now ?? DateTime.Now;
      if(encryption == null)
        encryption = titleCheckEncryption;
      // The end date is the 15th of next month; e.g. now = 20 May gives 15 June, and both the
      // comparison and the new record use it.
      var monthEnd = new DateTime(nowDateTime.Date.AddMonths(1).Year, nowDateTime.Date.AddMonths(1).Month, 15);
      var oldSetting = ValreRiaIni.DragonSubscription;
      if(! String.IsNullOrEmpty(oldSetting)) {
        try {
          oldSetting = encryption.Decrypt(oldSetting);
          // The offsets follow the format written below: 14 timestamp digits, the en dash at 14, 8
          // date digits at 15 to 22, a space at 23 and the user name from 24. A shorter or
          // differently shaped value throws or falls through, and is overwritten.
          if(oldSetting[14] == '–' && oldSetting[23] == ' ') {
            // With a subscription, a record whose end date is already on or after monthEnd is
            // kept. Without one, a record written by a different Windows user is kept, so only the
            // user who wrote the record clears it.
            if(hasDragonSubscription
                ? monthEnd <= DateTime.ParseExact(oldSetting.Substring(15, 8), "yyyyMMdd",
                      System.Globalization.DateTimeFormatInfo.InvariantInfo,
                      System.Globalization.DateTimeStyles.AssumeLocal)
                : Environment.UserName != oldSetting.Substring(24)) {
              return;
            }
          }
        } catch {
          // continue and overwrite old setting
        }
      } else if(! hasDragonSubscription)
        return;
      ValreRiaIni.DragonSubscription = ! hasDragonSubscription ? ""
         : encryption.Encrypt(
                nowDateTime.ToString(@"yyyyMMddHHmmss",
                    System.Globalization.DateTimeFormatInfo.InvariantInfo)
              + "–"
              + monthEnd.ToString(@"yyyyMMdd", System.Globalization.DateTimeFormatInfo.InvariantInfo)
              + " " + Environment.UserName
         );
      // The change stamp is plain text and is written both when the record is set and when it is
      // cleared.
      ValreRiaIni.DragonSubscriptionChanged = nowDateTime.ToString(@"yyyy\-MM\-dd\ HH\:mm\:ss") + " by " + Environment.UserName;
    }
  } // partial class FENBETECAboServices
} // namespace RalviDor
