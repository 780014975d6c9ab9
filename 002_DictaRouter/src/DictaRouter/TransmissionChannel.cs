/*
 * Collects dictation audio files from job source folders into a send queue and delivers them, with
 * their companion files, to a filesystem target. Scan walks each JobInfo source folder, wraps each
 * .wav or .wav.enc file in a DictationInfo, keeps those accepted by NeedsToTransmit for the job's
 * conditions, and appends new ones to SendQueue, the state both methods share.
 * TransmitToFilesystemTarget drains SendQueue. Per entry it finds companions by name pattern and
 * checks free space, then moves, shrinks or copies each file and deletes sources unless IsBackup
 * is set. Within this class only Scan fills SendQueue. Messages go to Logger and, through
 * ValreRiaLog, into a daily debug file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Mail;
using System.Web.Services.Description;
using System.Net.Sockets;
using System.Diagnostics.Eventing.Reader;


namespace DictaRouter
{
    class TransmissionChannel
    {
        long lpFreeBytesAvailable;
        long lpTotalNumberOfBytes;
        long lpTotalNumberOfFreeBytes;

        /// <summary>
        /// When true, TransmitToFilesystemTarget leaves source files in place after delivering
        /// them; when false, every source file not listed in skips is deleted.
        /// </summary>
        public bool IsBackup = false;

        /// <summary>
        /// Destination of this channel. Scan only creates it when it contains ":\" or is a UNC
        /// path, and the space check reads its first three characters as a drive root.
        /// </summary>
        public string Target = "";
        /// <summary>
        /// Base folder for job sources that contain no ":\". Path.Combine returns a rooted second
        /// argument unchanged, so UNC sources are not altered by it.
        /// </summary>
        public string DictNetBasePath = "";

        string AppVersion = "";

        public List<JobInfo> Jobs = new List<JobInfo>();
        /// <summary>
        /// Filled by Scan without duplicates by FullName and drained entry by entry in
        /// TransmitToFilesystemTarget; entries skipped there stay for a later run.
        /// </summary>
        public List<DictationInfo> SendQueue = new List<DictationInfo>();

        string lastLogPath = "";

        public TransmissionChannel()
        {
            System.Reflection.Assembly curAss = System.Reflection.Assembly.GetExecutingAssembly();
            AppVersion = curAss.GetName().Version.ToString().Replace(".0", "");
        }

        public void Scan()
        {
            // scans the job source folders for data files that match the criteria
            // and adds them to the send queue of this channel

            try
            {
                // An unready target ends the whole scan, so no job adds entries in this run.
                if (!Utils.TargetDriveReady(Target))
                {
                    Logger.Log(Logger.SeverityLevel.Warning, "Ziellaufwerk nicht bereit, Job wird übersprungen --> " + Target);
                    return;
                }

                // Creating the folder here means later transmission finds it in place; a failed
                // creation ends the scan like an unready drive.
                if (Target.Contains(@":\") || Utils.IsPathUncFormat(Target))
                {
                    try
                    {
                        if (!System.IO.Directory.Exists(Target))
                        {
                            System.IO.Directory.CreateDirectory(Target);
                        }
                    }
                    catch
                    {
                        Logger.Log(Logger.SeverityLevel.Warning, "Ziellaufwerk nicht bereit, Job wird übersprungen --> " + Target);
                        return;
                    }
                }

                foreach (JobInfo ji in Jobs)
                {
                    String sourceDir = ji.Source;
                    // A source with no drive separator is taken as relative to DictNetBasePath,
                    // e.g. "in" becomes DictNetBasePath\in.
                    if (!sourceDir.Contains(":\\"))
                    {
                        sourceDir = System.IO.Path.Combine(DictNetBasePath, sourceDir);
                    }

                    // An unready source only skips this job; the remaining jobs are still scanned.
                    if (!Utils.SourceFolderReady(sourceDir))
                    {
                        Logger.Log(Logger.SeverityLevel.Warning, "Quellordner nicht bereit, wird übersprungen --> " + sourceDir);
                        continue;
                    }

                    Logger.Log(Logger.SeverityLevel.Info, "Jobziel [" + Target + "] sucht nach Diktate von: " + sourceDir);
                    List<String> files = new List<string>();
                    // Both plain and encrypted audio are collected; companion files are not queued
                    // here but are found again by pattern during transmission.
                    files.AddRange(System.IO.Directory.GetFiles(sourceDir, "*.wav"));
                    files.AddRange(System.IO.Directory.GetFiles(sourceDir, "*.wav.enc"));
                    foreach (String file in files)
                    {
                        // Files whose name starts with "2$stop", in any letter case, are never
                        // queued.
                        if (new System.IO.FileInfo(file).Name.ToLower().StartsWith("2$stop")) continue;

                        DictationInfo dic = new DictationInfo(file);

                        // if true, the erasure of dic.wav will be done in TransmitToFilesystemTarget()
                        dic.EraseAudioOnMove = ji.EraseAudioOnMove;

                        // Only dictations accepted for this job's conditions are considered for
                        // the queue.
                        if (dic.NeedsToTransmit(ji.Conditions))
                        {
                            bool isQueued = false;
                            // Duplicates are detected by comparing FullName against every queued
                            // entry, so repeated scans and overlapping jobs add each file once. A
                            // log line is written for each comparison.
                            foreach (DictationInfo queuedDic in SendQueue)
                            {
                                Logger.Log(Logger.SeverityLevel.Info, "DictationInfo Check in SendQueue checkfullname : "+queuedDic.FullName + " & DIfullname "+dic.FullName);

                                if (queuedDic.FullName == dic.FullName)
                                {
                                    isQueued = true;
                                    break;
                                }
                            }

                            if (!isQueued)
                            {
                                Logger.Log(Logger.SeverityLevel.Info, "hinzugefügt zur Liste [" + Target + "]: " + dic.FullName);
                                SendQueue.Add(dic);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception stops the scan at that point; entries queued before it remain in
                // SendQueue.
                Logger.Log(Logger.SeverityLevel.Error, " Scan : " + e.ToString() + " "); 
            }
        }

        /// <summary>
        /// Runs one pass over SendQueue. Removes each entry whose files were processed and leaves
        /// entries that failed the space or drive check, or threw, in the queue.
        /// </summary>
        public void TransmitToFilesystemTarget()
        {
            // copies the audio data files to the specified filesystem target
            // filesystem means: local filesystem or network drive

            int tosskips = 0;
            // Source files that must not be deleted. The list is shared by all queue entries in
            // this call: entries skipped as reworked, failed moves, failed shrinks and failed
            // copies.
            List<String> skips = new List<string>();
            if (!Utils.TargetDriveReady(Target))
            {
                Logger.Log(Logger.SeverityLevel.Warning, "Übertragung: Ziellaufwerk nicht bereit, Job wird übersprungen --> " + Target);
                return;
            }

            if (!System.IO.Directory.Exists(Target))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(Target);
                }
                catch
                {
                    Logger.Log(Logger.SeverityLevel.Warning, "Zielordner kann nicht angelegt werden, Job wird übersprungen --> " + Target);
                    return;
                }
            }

            for (int i = 0; i < SendQueue.Count; ++i)
            {
                DictationInfo dic = SendQueue[i];

                // if true, the audio is replaced by a placeholder on the target
                Boolean isEraseAudioOnMove = dic.EraseAudioOnMove;
                String filePattern = "";
                // With a D91 value, every file in the folder whose name contains "91$" followed by
                // that value belongs to the dictation, whatever its extension.
                if (!String.IsNullOrEmpty(dic.D91))
                {
                    filePattern = "*91$"+dic.D91 + "*";
                }
                else
                {
                    // Without D91, companions share the audio name except at character positions 2
                    // to 4. For "ab123xyz.wav" the pattern becomes "ab???xyz*"; for
                    // "x1234.wav.enc" the extension is ".enc", so "x1234.wav*" first turns into
                    // "x1234.*" and then "x1???.*". Names with fewer than five characters before
                    // the extension keep the unmasked pattern.
                    filePattern = dic.fileInfo.Name.Replace(dic.fileInfo.Extension, "") + "*";
                    filePattern = filePattern.Replace(".wav", ".");
                    filePattern = filePattern.Replace(".WAV", ".");
                    StringBuilder sb = new StringBuilder(filePattern);
                    if (sb.Length > 5)
                    {
                        sb[2] = '?';
                        sb[3] = '?';
                        sb[4] = '?';
                    }
                    filePattern = sb.ToString();

                }
                // A queue entry with an unready source folder stays in the queue and is not
                // counted in tosskips.
                if (!Utils.SourceFolderReady(dic.fileInfo.DirectoryName))
                {
                    Logger.Log(Logger.SeverityLevel.Warning, "Quellordner nicht bereit, überspringe " + dic.fileInfo.DirectoryName);
                    continue;
                }

                string[] fileNames = System.IO.Directory.GetFiles(dic.fileInfo.DirectoryName, filePattern);

                try
                {
                    // Holds the summed file lengths in bytes, which is the same unit as
                    // AvailableFreeSpace.
                    long sendingSizeMB = 0;
                    foreach (String fileName in fileNames)
                    {
                        System.IO.FileInfo fi = new System.IO.FileInfo(fileName);
                        sendingSizeMB += fi.Length;
                    }

                    try
                    {
                        if (!Utils.IsPathUncFormat(Target))
                        {
                            // For "D:\Diktate" the checked root is "D:\". If the combined size is
                            // not strictly below the free space, the whole entry is held back.
                            System.IO.DriveInfo drive = new System.IO.DriveInfo(Target.Substring(0, 3));
                            if (drive.AvailableFreeSpace <= sendingSizeMB)
                            {
                                ++tosskips;
                                Logger.Log(Logger.SeverityLevel.Error, "Es ist nicht genug platz auf " + Target.Substring(0, 3) + " für diesen Vorgang:\n --->" + dic.FullName);
                                continue;
                            }
                        }
                        else
                        {
                            Logger.Log(Logger.SeverityLevel.Info, "Ignore space check for UNC path " + Target);
                        }
                    }
                    catch
                    {
                        ++tosskips;
                        Logger.Log(Logger.SeverityLevel.Warning, "Das Ziellaufwerk " + Target.Substring(0, 3) + " ist nicht bereit:\n --->" + dic.FullName);
                        continue;
                    }

                    // These flags are reset for each queue entry. The rework and erl checks run
                    // only for the first file that does not already match on the target, and that
                    // answer applies to all its companions.
                    bool checkedForErledigt = false;
                    bool isErledigtFolderUsed = false;

                    bool checkedForWiederInBearbeitung = false;
                    bool isWiederInBearbeitungFolderUsed = false;

                    foreach (String fileName in fileNames)
                    {
                        System.IO.FileInfo file = new System.IO.FileInfo(fileName);
                        // Files that Utils.FilesMatch reports as already matching on the target
                        // are not sent again; only a warning is logged. They are not added to
                        // skips, so the deletion step still removes them.
                        if (!(Utils.FilesMatch(fileName, System.IO.Path.Combine(Target, file.Name))))
                        {
                            // check for wieder in Bearbeitung in source folder
                            if (!checkedForWiederInBearbeitung)
                            {
                                // A reworked dictation is neither moved nor copied. Its files go
                                // into skips so the deletion step keeps them in the source folder.
                                isWiederInBearbeitungFolderUsed = Utils.IsWiederInBearbeitung(fileName, Target);
                                checkedForWiederInBearbeitung = true;
                            }

                            if (isWiederInBearbeitungFolderUsed)
                            {
                                Logger.Log(Logger.SeverityLevel.Info, fileName + " wurde übersprungen, da wieder in Bearbeitung.");
                                skips.Add(fileName);
                                continue;
                            }

                            // check for erledigt in source folder
                            if (!checkedForErledigt)
                            {
                                // When the dictation counts as done, the source file is moved into
                                // an erl subfolder beside it instead of going to Target.
                                isErledigtFolderUsed = Utils.IsErledigt(fileName, System.IO.Path.Combine(Target, "erl"));
                                checkedForErledigt = true;
                            }

                            if (isErledigtFolderUsed)
                            {
                                try
                                { 
                                    System.IO.FileInfo erfile = new System.IO.FileInfo(fileName);
                                    string erlPath = System.IO.Path.Combine(erfile.DirectoryName, "erl");
                                    // The path is lowercased and a doubled erl segment collapsed,
                                    // so a file already inside an erl folder is moved within that
                                    // same folder rather than into erl\erl.
                                    erlPath = erlPath.ToLower().Replace(@"\erl\erl", @"\erl");
                                    if (!System.IO.Directory.Exists(erlPath))
                                    {
                                        try
                                        {
                                            System.IO.Directory.CreateDirectory(erlPath);
                                        }
                                        catch { }
                                    }
                                    erlPath = System.IO.Path.Combine(erlPath, erfile.Name);
                                    // After a successful move the file is not in skips. The later
                                    // File.Delete targets the old path, which no longer exists;
                                    // File.Delete does not throw for a missing file.
                                    System.IO.File.Move(fileName, erlPath);
                                    Logger.Log(Logger.SeverityLevel.Info, fileName + " wurde erledigt.");
                                    ValreRiaLog(Logger.SeverityLevel.Info, fileName + " wurde erledigt.");
                                }
                                catch (Exception e)
                                {
                                    Logger.Log(Logger.SeverityLevel.Error, fileName + " konnte nicht in erledigt verschoben werden:\n" + e.Message);
                                    ValreRiaLog(Logger.SeverityLevel.Error, fileName + " konnte nicht in erledigt verschoben werden:\n" + e.Message);
                                    skips.Add(fileName);
                                }
                                continue;  //dont copy to next location 
                            }




                            String fileNameTransmit = fileName;
                            // In this mode audio files are not copied. The bytes of resource
                            // dn20001 are written under the audio's name on Target. Other
                            // companions are copied as usual, except .eb files.
                            if (isEraseAudioOnMove)
                            {
                                string fileNameLower = fileNameTransmit.ToLower();
                                if (fileNameLower.EndsWith(".wav") || fileNameLower.EndsWith(".wav.enc"))
                                {
                                    try
                                    {
                                        byte[] data = TorsaLioService.Properties.Resources.dn20001;
                                        // The target name drops ".enc" for ".wav.enc" and
                                        // ".WAV.enc", so "x1.wav.enc" arrives as "x1.wav"; other
                                        // letter cases keep their name.
                                        System.IO.File.WriteAllBytes(System.IO.Path.Combine(Target, file.Name).Replace(".wav.enc",".wav").Replace(".WAV.enc",".wav"), data);
                                        Logger.Log(Logger.SeverityLevel.Info, fileName + " wurde nach " + Target + " geschrumpft.");
                                        ValreRiaLog(Logger.SeverityLevel.Info, fileName + " wurde nach " + Target + " geschrumpft.");
                                    }
                                    catch (Exception e)
                                    {
                                        Logger.Log(Logger.SeverityLevel.Error, fileName + " konnte nicht geschrumpft werden:\n" + e.Message);
                                        ValreRiaLog(Logger.SeverityLevel.Error, fileName + " konnte nicht geschrumpft werden:\n" + e.Message);
                                        skips.Add(fileName);
                                    }
                                    // Each branch of this mode ends with continue, so the ordinary
                                    // copy below runs only when the flag is false.
                                    continue;
                                }
                                else
                                {
                                    try
                                    {
                                        // write no EBs
                                        if (!fileNameLower.EndsWith(".eb"))
                                        {
                                            // Overwrites an existing target file of the same name.
                                            System.IO.File.Copy(fileNameTransmit, System.IO.Path.Combine(Target, file.Name), true);
                                            Logger.Log(Logger.SeverityLevel.Info, fileName + " wurde nach " + Target + " kopiert.");
                                            ValreRiaLog(Logger.SeverityLevel.Info, fileName + " wurde nach " + Target + " kopiert.");
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        Logger.Log(Logger.SeverityLevel.Error, fileName + " konnte nicht kopiert werden:\n" + e.Message);
                                        ValreRiaLog(Logger.SeverityLevel.Error, fileName + " konnte nicht kopiert werden:\n" + e.Message);
                                        skips.Add(fileName);
                                    }
                                    continue;
                                }
                            }

                            try
                            {
                                // write no EBs
                                if (!fileNameTransmit.ToLower().EndsWith(".eb"))
                                {
                                    System.IO.File.Copy(fileNameTransmit, System.IO.Path.Combine(Target, file.Name), true);
                                    Logger.Log(Logger.SeverityLevel.Info, fileName + " wurde nach " + Target + " kopiert.");
                                    ValreRiaLog(Logger.SeverityLevel.Info, fileName + " wurde nach " + Target + " kopiert.");
                                }
                            }
                            catch (Exception e)
                            {
                                Logger.Log(Logger.SeverityLevel.Error, fileName + " konnte nicht kopiert werden:\n" + e.Message);
                                ValreRiaLog(Logger.SeverityLevel.Error, fileName + " konnte nicht kopiert werden:\n" + e.Message);
                                skips.Add(fileName);
                            }
                        }
                        else
                        {
                            Logger.Log(Logger.SeverityLevel.Warning, fileName + " existiert bereits auf " + Target);
                            ValreRiaLog(Logger.SeverityLevel.Warning, fileName + " existiert bereits auf " + Target);
                        }
                    }

                    // erase all transmitted files 
                    if (!IsBackup)
                    {
                        foreach (String fileName in fileNames)
                        {
                            if (!(skips.Contains(fileName)))
                            {
                                try
                                {
                                    System.IO.File.Delete(fileName);
                                    Logger.Log(Logger.SeverityLevel.Info, fileName + " wurde gelöscht.");
                                    ValreRiaLog(Logger.SeverityLevel.Info, fileName + " wurde gelöscht.");
                                }
                                catch (Exception e)
                                {
                                    Logger.Log(Logger.SeverityLevel.Error, fileName + " konnte nicht gelöscht werden:\n" + e.Message);
                                    ValreRiaLog(Logger.SeverityLevel.Error, fileName + " konnte nicht gelöscht werden:\n" + e.Message);
                                }
                            }
                        }
                    }
                    // After a removal the index restarts at tosskips, past the entries held back
                    // for space or drive problems. For a queue [A, B, C] with A held back,
                    // tosskips is 1. Removing B sets i to 0, and ++i makes it 1, where C now sits.
                    // The loop stops once only held-back entries remain.
                    SendQueue.RemoveAt(i);
                    i = tosskips - 1;
                    if (SendQueue.Count <= tosskips)
                        break;
                }
                catch (Exception e)
                {
                    // An exception here leaves the entry in the queue, not counted in tosskips,
                    // and moves on to the next index.
                    Logger.Log(Logger.SeverityLevel.Error, e.ToString());
                }
            }
        }

        /// <summary>
        /// Mirrors messages into today's ValreRia debug file. When the folder or a matching file is
        /// missing, the message is dropped silently.
        /// </summary>
        public void ValreRiaLog(Logger.SeverityLevel severityLevel, String msg)
        {
            // write e.g. "copied file"-messages into the current ValreRia debug file
            String destPath = "";
            // A remembered path is used only while it is non-empty and the file still exists;
            // otherwise the debug folder is searched each time.
            if (lastLogPath != "" && System.IO.File.Exists(lastLogPath))
            {
                destPath = lastLogPath;
            }
            if (destPath == "")
            {
                destPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                destPath = System.IO.Path.Combine(destPath, "ValreRia");
                destPath = System.IO.Path.Combine(destPath, "Debug");

                if (!System.IO.Directory.Exists(destPath)) return;

                // The short date follows the current culture. Dots become dashes, so a dd.MM.yyyy
                // date matches file names written as dd-MM-yyyy.
                string cleanDate = System.DateTime.Now.ToShortDateString().Replace(".", "-");

                string[] files = System.IO.Directory.GetFiles(destPath, "ValreRiaDebug " + cleanDate + "*.txt");

                if (files.Length < 1) return;

                // GetFiles returns full paths, and Path.Combine returns a rooted second argument
                // unchanged, so this yields files[0] itself. When several files match, the first
                // returned is used.
                destPath = System.IO.Path.Combine(destPath, files[0]);
            }

            if (System.IO.File.Exists(destPath))
            {
                string severity = "";
                // Levels not listed get "???" in the written line.
                switch (severityLevel)
                {
                    case Logger.SeverityLevel.Info:
                        severity = "INFO";
                        break;
                    case Logger.SeverityLevel.Warning:
                        severity = "WARNUNG";
                        break;
                    case Logger.SeverityLevel.Error:
                        severity = "FEHLER";
                        break;
                    default:
                        severity = "???";
                        break;
                }

                string[] dnetmsg = { "<TorsaLioManager> <" + System.DateTime.Now.ToString() + "> Version " + AppVersion + " #" + severity + "# " + msg };
                try
                {
                    // Write errors are ignored, so a locked debug file never interrupts a
                    // transmission.
                    System.IO.File.AppendAllLines(destPath, dnetmsg);
                }
                catch { }
            }
        }



        /// <summary>
        /// Sends nothing and leaves SendQueue unchanged; it only logs a warning naming Target.
        /// </summary>
        public void TransmitToEMailTarget()
        {
            Logger.Log(Logger.SeverityLevel.Warning, "Der Versand per E-mail an " + Target + " ist zur Zeit nicht möglich. Diese Funktion ist in Arbeit.");
        }

        /// <summary>
        /// Like the e-mail variant, it only logs a warning and leaves SendQueue as it is.
        /// </summary>
        public void TransmitToSocketTarget(bool useMatrix = false)
        {
            Logger.Log(Logger.SeverityLevel.Warning, "Der Netzwerk-Versand an " + Target + " ist zur Zeit nicht möglich. Diese Funktion ist in Arbeit.");
        }
    }
        
}
