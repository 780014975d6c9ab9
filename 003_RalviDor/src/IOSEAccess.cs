/*
 * COM-visible OSE access interface with a fixed Guid, which registered clients bind to.
 * Subscription checks use a start, count-pending and fetch-finished set of calls, and speech
 * profile queries use an enter and fetch pair. The two verification calls are keyed by an int
 * FENBETEC user number.
 */
using static RalviDor.OSETasks;
using System;
using System.Runtime.InteropServices;

namespace RalviDor
{
    [ComVisible(true)]
    [Guid("F1AA4D47-031B-4C89-9164-EF3AAE58A842")]
    public interface IOSEAccess
    {
        bool ActivateOse();
        bool DNOSEVerifiedRecently(int fenbetecUserNumber, string authorName, string emailAddress);
        bool DNOSEDeviceVerifiedRecently(int fenbetecUserNumber, string deviceId, string deviceName);
        void ClearCache();
        /// <summary>
        /// The array is passed by ref, so the implementation may replace it.
        /// </summary>
        void StartSubscriptionChecks(ref OSESubscriptionCheck[] checks);
        int CountPendingSubscriptionChecks();
        OSESubscriptionCheck[] FetchFinishedSubscriptionChecks();
        bool HasSpeechProfile(string authorName, string emailAddress);
        void EnterSpeechProfileQuery(string authorName, string emailAddress, ref string[] dictationPaths);
        void UpdateHasSpeechProfile(string authorName, string emailAddress, bool value, DateTime time);
        SpeechProfileQuery[] FetchFinishedSpeechProfileQueries();
        void EnterOseTranscription(string dictationPath);
        string RemoveOseTranscription(string dictationPath);
    }
}
