/*
 * Exposes OSE operations to COM callers through IOSEAccess, forwarding each call to static members
 * of OSE, OSEAuthors and OSETasks. Incoming null strings are replaced by empty strings before
 * forwarding. The two fetch methods replace null results and null nested arrays with empty arrays.
 * Subscription checks and speech-profile queries work by polling: queue them, count the pending
 * ones, then fetch the finished ones.
 */
using System;
using System.Runtime.InteropServices;

namespace RalviDor {
  [Guid("8B660EDF-9B50-4935-BC3F-F97D2DF7CDA4")]
  [ClassInterface(ClassInterfaceType.None)]
  [ComVisible(true)]
  public class OSEAccess: IOSEAccess {
    public bool ActivateOse() {
      return OSE.ActivateOse();
    }

    public bool DNOSEVerifiedRecently(int fenbetecUserNumber, string authorName, string emailAddress) {
      return OSEAuthors.DNOSEVerifiedRecently(fenbetecUserNumber, authorName, emailAddress);
    }

    public bool DNOSEDeviceVerifiedRecently(int fenbetecUserNumber, string deviceId, string deviceName) {
      // COM callers may pass null, and the forwarded calls always get a string, empty if need be.
      if(deviceId == null) deviceId = "";
      if(deviceName == null) deviceName = "";
      return OSEAuthors.DNOSEDeviceVerifiedRecently(fenbetecUserNumber, deviceId, deviceName);
    }

    public void ClearCache() {
      OSEAuthors.ClearCache();
    }

    /// <summary>
    /// Every entry is queued with the second argument true. The array itself is only read here.
    /// </summary>
    public void StartSubscriptionChecks(ref OSETasks.OSESubscriptionCheck[] checks) {
      foreach(var check in checks)
        OSETasks.QueueSubscriptionCheck(check, true);
    }

    public int CountPendingSubscriptionChecks() {
      return OSETasks.CountPendingSubscriptionChecks();
    }

    public OSETasks.OSESubscriptionCheck[] FetchFinishedSubscriptionChecks() {
      // A null result becomes an empty array. In each item, null DeviceRegistrations and each
      // registration's null DictationPaths become empty arrays too.
      var result = OSETasks.FetchFinishedSubscriptionChecks();
      if(result != null) {
        foreach(var item in result) {
          if(item.DeviceRegistrations == null)
            item.DeviceRegistrations = new OSETasks.OSEDeviceRegistration[0];
          else {
            foreach(var dr in item.DeviceRegistrations)
              if(dr.DictationPaths == null) dr.DictationPaths = new string[0];
          }
        }
      }
      else result = new OSETasks.OSESubscriptionCheck[0];
      return result;
    }

    public bool HasSpeechProfile(string authorName, string emailAddress) {
      if(authorName == null) authorName = "";
      if(emailAddress == null) emailAddress = "";
      return OSEAuthors.HasSpeechProfile(authorName, emailAddress);
    }

    public void EnterSpeechProfileQuery(string authorName, string emailAddress, ref string[] dictationPaths) {
      if(authorName == null) authorName = "";
      if(emailAddress == null) emailAddress = "";
      // The array is passed on as the same object, so the caller sees any change OSETasks makes to
      // its elements.
      OSETasks.EnterSpeechProfileQuery(authorName, emailAddress, dictationPaths);
    }

    public void UpdateHasSpeechProfile(string authorName, string emailAddress, bool value, DateTime time) {
      if(authorName == null) authorName = "";
      if(emailAddress == null) emailAddress = "";
      OSE.UpdateHasSpeechProfile(authorName, emailAddress, value, time);
    }

    public OSETasks.SpeechProfileQuery[] FetchFinishedSpeechProfileQueries() {
      var result = OSETasks.FetchFinishedSpeechProfileQueries();
      if(result != null) {
        foreach(var item in result) {
          if(item.DictationPaths == null) item.DictationPaths = new string[0];
        }
      }
      else result = new OSETasks.SpeechProfileQuery[0];
      return result;
    }

    public void EnterOseTranscription(string dictationPath) {
      if(dictationPath == null) dictationPath = "";
      OSETasks.EnterOseTranscription(dictationPath);
    }

    public string RemoveOseTranscription(string dictationPath) {
      if(dictationPath == null) dictationPath = "";
      return OSETasks.RemoveOseTranscription(dictationPath);
    }
  } // class OSEAccess
} // namespace RalviDor
