namespace BririTia
{
    internal static class Program
    {
        /// <summary>
        /// Runs the update checks in order; every branch that ends the run calls Global.TerminateProcess.
        /// </summary>
        private static void Main()
        {
            Logger.Log(Logger.SeverityLevel.Info, "Update check for " + ProductData.ProgramName + " in " + ProductData.ProgramDataFolder + " started.");
            // Runs before every check, so the old updater file is cleaned even on runs that stop
            // at the first check.
            UpdatesManager.CleanOldAutoupdaterExeFile();

            // The checks run in this order and exclude each other: at most one action runs, and
            // the product is updated only when every earlier check lets it through.
            if (UpdatesManager.IsUpdatesCheckPerformedToday)
                UpdatesManager.UpdatesCheckPerformedAlready();
            else if (!VersionInfo.IsAnUpdateAvailable)
                UpdatesManager.ProductIsUptoDate();
            else if (UpdatesManager.IsAnyProcessRunning())
                UpdatesManager.ProcessIsRunning();
            else if (UpdatesManager.IsFileLocked)
                UpdatesManager.CannotAccessFile();
            else if (VersionInfo.IsProductDataFileAvailableAtServer)
                UpdatesManager.UpdateProduct();
            else
                Logger.Log(Logger.SeverityLevel.Warning, ProductData.DataUrl + " is not available at the server, could not proceed with updates!");

            // Reached after the chosen branch returns, and also after the warning in the last
            // branch.
            Global.TerminateProcess();
        }
    }
}
