using System;
using System.IO;
using System.Windows;

namespace DictaRouterInterface
{
    /// <summary>
    /// The editor's start: the arguments ("noabo" hides the subscription settings; a folder replaces the routes
    /// folder), the language chosen in ValreRia, the string resources; StartupUri then shows MainWindow.
    /// </summary>
    public partial class App : Application
    {
        public string RoutesFolderPath { get; set; }

        private void App_Startup(object sender, StartupEventArgs e)
        {
            // Every argument is checked. "noabo" in any case sets the subscription status. Any
            // other argument naming an existing folder becomes the routes folder, and the last
            // such folder wins. Anything else is ignored.
            foreach (string arg in e.Args)
            {
                if (string.Equals(arg, Global.NO_ABO, StringComparison.OrdinalIgnoreCase))
                    Global.ArgSubscriptionStatus = Global.NO_ABO;
                else if (Directory.Exists(arg))
                    RoutesFolderPath = arg;
            }
            // This must run before the merge below, since GetLanguageDictionary picks its file by
            // this value.
            Global.LanguageFromValreRiaIniFile = ReadValreRiaLanguage();
            Resources.MergedDictionaries.Add(Utils.GetLanguageDictionary());
        }

        private void App_Exit(object sender, ExitEventArgs e)
        {
            // The logger's writer is a foreground thread: the process ends only when it is stopped.
            Logger.Shutdown();
        }

        /// <summary>
        /// The language chosen in ValreRia (RalviDor's ValreRiaIni, section [DN2000] Language): 1 is English, anything else German.
        /// </summary>
        private static int ReadValreRiaLanguage()
        {
            try
            {
                return RalviDor.ValreRiaIni.Language == 1 ? 1 : 0;
            }
            catch (Exception ex)
            {
                // Any failure is logged as a warning and falls back to 0, German.
                Logger.Log(Logger.SeverityLevel.Warning, "ReadValreRiaLanguage : " + ex.Message);
            }
            return 0;
        }
    }
}
