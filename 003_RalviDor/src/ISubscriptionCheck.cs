/*
 * COM-visible subscription check record with a fixed Guid. It holds who is checked, the created
 * and finished times, any error text, and the device registrations.
 */
using static RalviDor.OSETasks;
using System;
using System.Runtime.InteropServices;

namespace RalviDor
{
    [ComVisible(true)]
    [Guid("E668A64B-25B3-4B2F-B73A-A0C930075C13")]
    public interface ISubscriptionCheck
    {
        string AuthorName { get; set; }
        int FenbetecUserNumber { get; set; }
        string EmailAddress { get; set; }
        DateTime Created { get; set; }
        string ErrorMessage { get; set; }
        DateTime Finished { get; set; }
        OSEDeviceRegistration[] DeviceRegistrations { get; }
        void SetDeviceRegistrations(ref OSEDeviceRegistration[] value);
        /// <summary>
        /// Passed judges the check as a whole, while HasPassed judges a single registration.
        /// </summary>
        bool Passed { get; }
        bool HasPassed(OSEDeviceRegistration registration);
    }
}
