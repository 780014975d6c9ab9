/*
 * Controls a Windows service by name. It can start the service when it is not running, stop it
 * when it is neither stopped nor stopping, and report whether it is running. Each public method
 * acts only when useWindowsService is true; otherwise it does nothing or returns false. Every
 * exception from the service lookup or status change is swallowed, so callers never see a failure
 * and get no sign of whether the action took effect. A private helper runs sc.exe with the given
 * arguments and returns its standard output as text.
 */
using System.Diagnostics;
using System.Security.Cryptography;
using System.ServiceProcess;

namespace DictaRouterInterface
{
    public static class ServiceHelper
    {
        /// <summary>
        /// ServiceController.Start only requests the start and does not wait for it, so the service
        /// may still be StartPending when this returns.
        /// </summary>
        public static void TryRestart(string serviceName, bool useWindowsService = false)
        {
            if (useWindowsService)
            {
                try
                {
                    var serviceController = new ServiceController(serviceName);
                    // Any state other than Running triggers a start, including StartPending; a
                    // start request that fails in that state is caught and ignored.
                    if (serviceController.Status != ServiceControllerStatus.Running)
                    {
                        try
                        {
                            serviceController.Start();
                        }
                        catch { }
                    }
                }
                catch { }
            }
        }

        public static void StopService(string serviceName, bool useWindowsService = false)
        {
            if (useWindowsService)
            {
                try
                {
                    var serviceController = new ServiceController(serviceName);
                    // Skipping StopPending as well as Stopped means a repeated call during
                    // shutdown issues no second stop request.
                    if (serviceController.Status != ServiceControllerStatus.Stopped &&
                        serviceController.Status != ServiceControllerStatus.StopPending)
                    {
                        try
                        {
                            serviceController.Stop();
                        }
                        catch { }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Returns true only when the flag is set and the status is exactly Running; StartPending,
        /// an unknown service name or a false flag all give false.
        /// </summary>
        public static bool IsServiceRunning(string serviceName, bool useWindowsService = false)
        {
            if (useWindowsService)
            {
                try
                {
                    var serviceController = new ServiceController(serviceName);

                    if (serviceController.Status == ServiceControllerStatus.Running)
                    {
                        return true;
                    }
                }
                catch { }
            }
            return false;
        }

        private static string RunServiceController(string scCommand)
        {
            var process = new Process
            {
                StartInfo =
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,
                    FileName = "sc.exe",
                    Arguments = scCommand,
                },
            };

            process.Start();
            // The output is read to the end before WaitForExit, so a child process that fills the
            // output pipe cannot block while this process waits for it to exit.
            string reply = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return reply;
        }
    }
}
