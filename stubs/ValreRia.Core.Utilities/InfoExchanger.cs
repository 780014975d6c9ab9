// Stand-in for ValreRia.Core.Utilities.InfoExchanger: the exchange with the device add-in of a remote
// desktop client. No RDP virtual channel is reachable here, so in a remote session the exchange stops at
// the RDP step (add-in missing); in a local session there is nothing to exchange and it finishes at once.
using System;
using System.Threading.Tasks;

namespace ValreRia.Core.Utilities
{
    public class InfoExchanger : IDisposable
    {
        /// <summary>Where the exchange ended: Rdp = no add-in answered on the RDP channel.</summary>
        public enum Progress { Rdp, Finished }

        public event EventHandler<Progress> Finished;

        private bool disposed;

        /// <summary>Runs the exchange in the background; Finished is raised on a worker thread.</summary>
        public void Start()
        {
            Task.Run(() =>
            {
                string session = Environment.GetEnvironmentVariable("SESSIONNAME");
                bool remote = session != null && session.StartsWith("RDP-", StringComparison.OrdinalIgnoreCase);
                if (!disposed)
                    Finished?.Invoke(this, remote ? Progress.Rdp : Progress.Finished);
            });
        }

        public void Dispose()
        {
            disposed = true;
        }
    }
}
