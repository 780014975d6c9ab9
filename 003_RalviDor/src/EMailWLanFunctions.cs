/*
 * Scans one folder for files whose names contain ".send.wlan#" and reads a path prefix from each
 * file's moveaftersend_ovr= line. When the matching "wav.enc" file exists, it renames the marker
 * file to ".sent" if the "eb" file also exists. Otherwise it renames it back to ".send" once the
 * timestamp in its name is older than the timeout.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;

namespace RalviDor
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class EMailWLanFunctions : IEMailWLanFunctions
    {
        public EMailWLanFunctions()
        {
        }

        /// <summary>
        /// A missing folder or one without files does nothing.
        /// </summary>
        public void CheckForWLANFiles(string sourcePath, int timeOutSeconds)
        {
            if (Directory.Exists(sourcePath) &&
                (sourcePath != ""))
            {
                string[] dirs = Directory.GetFiles(sourcePath);

                if (dirs.Length != 0)
                {
                    foreach (string dir in dirs)
                    {
                        // The marker test ignores case; the same lowercase search later finds
                        // where the base name ends.
                        if (dir.ToLower().IndexOf(".send.wlan#") > -1)
                        {
                            StreamReader sr = File.OpenText(dir);

                            string s;
                            string news = "";
                            string newwav = "";
                            string[] delpath = new string[2];
                            // Every line is checked for all three keys, and a later line with the
                            // same key overwrites the earlier value.
                            while ((s = sr.ReadLine()) != null)
                            {
                                if (s.ToLower().IndexOf("filename=") > -1)
                                {
                                    news = s.Substring(s.ToLower().IndexOf("filename=") + 9);
                                }
                                if (s.ToLower().IndexOf("delfinally=") > -1)
                                {
                                    // s is overwritten here, so a moveaftersend_ovr= key on the
                                    // same line is seen only if it comes after delfinally=.
                                    s = s.Substring(s.ToLower().IndexOf("delfinally=") + 11);
                                    delpath = s.Split('\t');
                                }

                                if (s.ToLower().IndexOf("moveaftersend_ovr=") > -1)
                                {
                                    newwav = s.Substring(s.ToLower().IndexOf("moveaftersend_ovr=") + 18);
                                    // This cuts at the first tab and also drops the character
                                    // before it. For "r1.x\tmore" the tab is at 4, which leaves
                                    // "r1.", so the checks below look for "r1.wav.enc" and
                                    // "r1.eb".
                                    newwav = newwav.Substring(0, newwav.IndexOf('\t') - 1);
                                }
                            }
                            sr.Close();
                            
                            // Sind wav.enc und .eb-Datei parallel einsortiert, muss relevant werden wann die .eb-Datei am Ende erscheint,
                            // d.h., die Datei ist fertig eingereicht und die Zwischendatei darf weg (danach).
                            
                            if (File.Exists(newwav + "wav.enc"))
                            {
                                // Reached only when newwav + "wav.enc" exists; without it the
                                // marker file is left unchanged.
                                string newebpath = newwav + "eb";

                                if (File.Exists(newebpath))
                                {
                                    // Everything from the marker on is replaced, so
                                    // "job.send.wlan#x" becomes "job.sent"; the last argument
                                    // tells the two move calls apart.
                                    string noWlanPath = dir.Substring(0, dir.ToLower().IndexOf(".send.wlan#")) + ".sent";
                                    FileSystemHelper.LoggedFileMove(dir, noWlanPath, "DTSL.EMailWLanFunctions.CheckForWLANFiles", "1");
                                }
                                else
                                {
                                    if (dir.IndexOf("@@7$") != -1)
                                    {
                                        // The timestamp runs from just after "@@7$" to the next
                                        // "@@" and must match dd-MM-yyyy HH$mm$ss, otherwise
                                        // ParseExact throws out of this method.
                                        string send_time = dir.Substring(dir.IndexOf("@@7$") + 4);
                                        send_time = send_time.Substring(0, send_time.IndexOf("@@"));
                                        DateTime old_Datetime = DateTime.ParseExact(send_time, "dd-MM-yyyy HH$mm$ss", System.Globalization.CultureInfo.CurrentUICulture);

                                        
                                        // With timeOutSeconds = 60, a timestamp 90 seconds older
                                        // than local time renames the file to ".send", while one
                                        // 30 seconds old leaves it unchanged.
                                        if ((DateTime.Now - old_Datetime).TotalSeconds > timeOutSeconds && dir.ToLower().IndexOf(".send.wlan#") > -1)
                                        {
                                            // Timeout ist abgelaufen, also wird die .wlan-Datei wieder in eine .send-Datei umbenannt.
                                            string noWlanPath = dir.Substring(0, dir.ToLower().IndexOf(".send.wlan#")) + ".send";
                                            FileSystemHelper.LoggedFileMove(dir, noWlanPath, "DTSL.EMailWLanFunctions.CheckForWLANFiles", "2");
                                        }
                                    }
                                }
                            }
                            else
                            {
                                sr.Close();
                            }
                        }
                    }
                }
            }
        }
    }
}
