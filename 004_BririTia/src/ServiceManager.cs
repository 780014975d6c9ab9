using System;
using System.Linq;
using System.ServiceProcess;

namespace BririTia
{
    /// <summary>
    /// Starts and stops the product's Windows services around an update; failures are logged and the update goes on.
    /// </summary>
    internal static class ServiceManager
    {
        /// <summary>
        /// Longest wait for a status change; when it passes, WaitForStatus throws, and the catch
        /// below logs it like any other failure.
        /// </summary>
        private static readonly TimeSpan timeout = TimeSpan.FromSeconds(30);

        public static bool ServiceExists(string serviceName)
        {
            try
            {
                // Names are compared ignoring case. Any error while listing services makes the
                // service count as missing.
                return ServiceController.GetServices().Any(s => string.Equals(s.ServiceName, serviceName, StringComparison.OrdinalIgnoreCase));
            }
            catch (Exception e)
            {
                Logger.Log(Logger.SeverityLevel.Warning, "ServiceExists " + serviceName + " -> " + e.Message);
                return false;
            }
        }

        public static void StartService(string serviceName)
        {
            try
            {
                using (var service = new ServiceController(serviceName))
                {
                    // Already running: returns without starting or logging, so a second call does
                    // nothing.
                    if (service.Status == ServiceControllerStatus.Running) return;
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running, timeout);
                    Logger.Log(Logger.SeverityLevel.Info, "Service " + serviceName + " started.");
                }
            }
            catch (Exception e)
            {
                // Every failure, a missing service included, is only logged; the caller gets no
                // result and goes on with the service in whatever state it was left.
                Logger.Log(Logger.SeverityLevel.Error, "StartService " + serviceName + " -> " + e.Message);
            }
        }

        public static void StopService(string serviceName)
        {
            try
            {
                using (var service = new ServiceController(serviceName))
                {
                    // Already stopped: returns without stopping or logging; any other state, a
                    // pending one included, goes to Stop.
                    if (service.Status == ServiceControllerStatus.Stopped) return;
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                    Logger.Log(Logger.SeverityLevel.Info, "Service " + serviceName + " stopped.");
                }
            }
            catch (Exception e)
            {
                // As in StartService, failures are logged and swallowed.
                Logger.Log(Logger.SeverityLevel.Error, "StopService " + serviceName + " -> " + e.Message);
            }
        }
    }
}
