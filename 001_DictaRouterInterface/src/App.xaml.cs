using System;
using System.IO;
using System.Linq;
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
            foreach (string arg in e.Args)
            {
                if (string.Equals(arg, Global.NO_ABO, StringComparison.OrdinalIgnoreCase))
                    Global.ArgSubscriptionStatus = Global.NO_ABO;
                else if (Directory.Exists(arg))
                    RoutesFolderPath = arg;
            }
            Global.LanguageFromValreRiaIniFile = ReadValreRiaLanguage();
            Resources.MergedDictionaries.Add(Utils.GetLanguageDictionary());
        }

        private void App_Exit(object sender, ExitEventArgs e)
        {
            // The logger's writer is a foreground thread: the process ends only when it is stopped.
            Logger.Shutdown();
        }

        /// <summary>
        /// The Language of section [DN2000] in the user's ValreRia.ini: 1 is English, anything else German.
        /// </summary>
        private static int ReadValreRiaLanguage()
        {
            try
            {
                string ini = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia.ini");
                if (!File.Exists(ini))
                    return 0;
                string section = string.Empty;
                foreach (string raw in File.ReadAllLines(ini))
                {
                    string line = raw.Trim();
                    if (line.StartsWith("["))
                        section = line.Trim('[', ']');
                    else if (section.Equals("DN2000", StringComparison.OrdinalIgnoreCase) && line.StartsWith("Language=", StringComparison.OrdinalIgnoreCase))
                        return line.Substring("Language=".Length).Trim() == "1" ? 1 : 0;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.SeverityLevel.Warning, "ReadValreRiaLanguage : " + ex.Message);
            }
            return 0;
        }
    }
}
