// Stand-in for the DNFramework's RDP virtual channel (ValreRia.Core.Device.RDP): the session check reads
// the session name Windows sets for remote sessions; no DNRemoteDevice client extension is reachable
// here, so an update reports NoConnection.
using System;

namespace ValreRia.Core.Device.RDP
{
    public static class RDS
    {
        public static bool IsSessionRemote()
        {
            var session = Environment.GetEnvironmentVariable("SESSIONNAME");
            return session != null && session.StartsWith("RDP-", StringComparison.OrdinalIgnoreCase);
        }
    }

    public static class RemoteDeviceServer
    {
        /// <summary>Closes the virtual channel; there is none open here.</summary>
        public static void ForceDisposeInstance()
        {
        }
    }

    public static class ClientUpdate
    {
        public static string GetDNRemoteDeviceVersionString() => "not installed";
    }

    public class ClientUpdater : IDisposable
    {
        /// <summary>The states before Finished are running states.</summary>
        public enum Progress { NotStarted, Connecting, Transferring, Finished, Timeout, UpToDate, PatchApplied, Failed, NoConnection, InternalError }

        public Progress Status { get; private set; } = Progress.NotStarted;

        public string ErrorMessage { get; private set; }

        public bool StartUpdate()
        {
            Status = RDS.IsSessionRemote() ? Progress.NoConnection : Progress.Failed;
            ErrorMessage = Status == Progress.Failed ? "not a remote session" : null;
            return Status != Progress.Failed;
        }

        public Progress Finish(TimeSpan timeout)
        {
            return Status < Progress.Finished ? Progress.Timeout : Status;
        }

        public void Dispose()
        {
        }
    }
}
