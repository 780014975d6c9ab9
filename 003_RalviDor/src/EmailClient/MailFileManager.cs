/*
 * Saves email attachments to a temporary folder, the desktop or a user-chosen place, opens them
 * with checks for executables, and shows the file and folder dialogs those steps need. Each
 * successful write goes through Save, which records an AttachmentInfo in the shared
 * AttachmentInfos list. Later calls match list entries against an attachment or a file path to
 * decide whether a save can be skipped. Each save operation has a fire-and-forget void form, void
 * and async forms that run the work on a given Dispatcher, and an async method that does the work.
 * Failures inside the helpers are written to DebugFile and are not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Threading;

using RalviDor;

using FolderBrowserDialogEx = System.Windows.Forms.FolderBrowserDialog;

using LumiSoft.Net.IMAP.Client;

using Microsoft.Win32;

namespace RalviDor.EmailClient
{
    public class MailFileManager
    {
        /// <summary>
        /// Root for files saved with KnownFolders.Temp. The folder is not created here; Save
        /// creates the directories it needs on the first write.
        /// </summary>
        public string TempRoot { get; private set; }


        /// <summary>
        /// Save adds one entry for each new path it writes. Entries are found through
        /// AttachmentInfo.Equals with either an IAttachment or a path. LoadTempAttachments clears
        /// the whole list.
        /// </summary>
        public List<AttachmentInfo> AttachmentInfos { get; private set; } = new List<AttachmentInfo>();



        public MailFileManager()
        {
            SetTempRoot();
        }

        public MailFileManager(string tempRoot)
        {
            SetTempRoot(tempRoot);
        }

        /// <summary>
        /// A null argument falls back to the ValreRiaMail folder under the user's temp path. The
        /// chosen root is stored and also returned.
        /// </summary>
        public string SetTempRoot(string tempRoot = null)
        {
            string temp = tempRoot ?? Path.Combine(Path.GetTempPath(), "ValreRiaMail");
            TempRoot = temp;
            return temp;
        }

        /// <summary>
        /// Rebuilds the list from disk. Existing entries are dropped first, including those for
        /// files saved outside the temp folder. If the temp folder is missing,
        /// Directory.GetDirectories throws; the error is logged and the list stays empty.
        /// </summary>
        public void LoadTempAttachments()
        {
            AttachmentInfos.Clear();

            try
            {
                // Scans the default temp location, not TempRoot, so attachments stored under a
                // custom root from the constructor or SetTempRoot are not reloaded here. Every
                // file below a subfolder becomes a temporary entry, with the name of its
                // containing folder turned into an id with MathD.PathToId.
                string[] mailIds = Directory.GetDirectories(Path.Combine(Path.GetTempPath(), "ValreRiaMail"));
                foreach (string dir in mailIds)
                {
                    string[] attachments = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
                    foreach (string file in attachments)
                        AddAttachmentInfo(MathD.PathToId(Path.GetFileName(Path.GetDirectoryName(file))), Path.GetFileName(file), file, true);
                }
            }
            catch (Exception e)
            {
                DebugFile.SetDebugText("EmailClient", LogLevel.ERROR, "MailManagerLoadTempAttachments", e.Message, false);
            }
        }

        /// <summary>
        /// Deletes cached attachment folders under the default temp location and, like
        /// LoadTempAttachments, ignores a custom TempRoot. An error is logged and ends the loop, so
        /// later folders can remain.
        /// </summary>
        public void ClearTempFolder()
        {
            try
            {
                string targetPath = Path.Combine(Path.GetTempPath(), "ValreRiaMail");
                // Guard before a recursive delete: the target must end in ValreRiaMail and have at
                // least four path segments. For example, C:\Temp\ValreRiaMail splits into three
                // segments, so nothing is deleted; a usual per-user temp path has more.
                if (
                    string.IsNullOrWhiteSpace(targetPath) ||
                    Path.GetFileName(targetPath) != "ValreRiaMail" ||
                    targetPath.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries).Length < 4 /* !! KEEP */
                ) return;

                // Only subdirectories are deleted; files lying directly in the ValreRiaMail folder
                // and the folder itself stay.
                string[] temps = Directory.GetDirectories(targetPath);
                foreach (string tempDir in temps)
                    Directory.Delete(tempDir, true);
            }
            catch (Exception e)
            {
                DebugFile.SetDebugText("EmailClient", LogLevel.ERROR, "MailManagerClearTempFolder", e.Message, false);
            }
        }

        /// <summary>
        /// Registers a temp-folder entry for an attachment without writing the file. The path comes
        /// from CraftFilePath with KnownFolders.Temp, so no dialog appears.
        /// </summary>
        public AttachmentInfo AddTempAttachmentInfo(IAttachment attachment)
        {
            AttachmentInfo info = AttachmentInfos.FirstOrDefault(j => j.Equals(attachment));

            if (info != null && !AttachmentInfos.Contains(info))
                AttachmentInfos.Add(info);
            else
            {
                info = new AttachmentInfo(attachment, CraftFilePath(attachment, KnownFolders.Temp), true);
                if (info != null && !AttachmentInfos.Contains(info))
                    AttachmentInfos.Add(info);
            }

            return info;
        }

        /// <summary>
        /// Returns the list entry equal to the given info, or null when none matches.
        /// </summary>
        public AttachmentInfo AddAttachmentInfo(AttachmentInfo attachment)
        {
            AttachmentInfo info = AttachmentInfos.FirstOrDefault(j => j.Equals(attachment));

            if (info != null && !AttachmentInfos.Contains(info))
                AttachmentInfos.Add(info);

            return info;
        }

        /// <summary>
        /// Works like AddTempAttachmentInfo but takes the path and the temporary flag from the
        /// caller, for a file whose location is already known.
        /// </summary>
        public AttachmentInfo AddAttachmentInfo(IAttachment attachment, string path, bool temporary)
        {
            AttachmentInfo info = AttachmentInfos.FirstOrDefault(j => j.Equals(attachment));

            if (info != null && !AttachmentInfos.Contains(info))
                AttachmentInfos.Add(info);
            else
            {
                info = new AttachmentInfo(attachment, path, temporary);
                if (info != null && !AttachmentInfos.Contains(info))
                    AttachmentInfos.Add(info);
            }

            return info;
        }

        /// <summary>
        /// Matches on the path instead of an attachment, because no IAttachment exists here.
        /// LoadTempAttachments uses this overload for files it finds on disk.
        /// </summary>
        public AttachmentInfo AddAttachmentInfo(string contentId, string displayName, string path, bool temporary)
        {
            AttachmentInfo info = AttachmentInfos.FirstOrDefault(j => j.Equals(path));

            if (info != null && !AttachmentInfos.Contains(info))
                AttachmentInfos.Add(info);
            else
            {
                info = new AttachmentInfo(contentId, displayName, path, temporary);
                if (info != null && !AttachmentInfos.Contains(info))
                    AttachmentInfos.Add(info);
            }

            return info;
        }

        public void SaveAttachment(IAttachment attachment, KnownFolders target)
        {
            // Fire-and-forget: the result is dropped and any exception is logged. Dialogs
            // raised in SaveAttachmentAsync run on the calling thread.
            SaveAttachmentAsync(attachment, target).ContinueWith(t =>
                DebugFile.SetDebugText("EmailClient", LogLevel.ERROR, "MailFileManagerSaveAttachment", t.Exception?.InnerException?.Message, false),
                System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// A null dispatcher skips the call. Invoke returns once the lambda reaches its first
        /// await, and the rest of the save continues on the dispatcher thread without being waited
        /// for.
        /// </summary>
        public void SaveAttachment(Dispatcher dispatcher, IAttachment attachment, KnownFolders target)
        {
            dispatcher?.Invoke(async () =>
            {
                return await SaveAttachmentAsync(attachment, target);
            });
        }

        /// <summary>
        /// DispatcherOperation.Result blocks until the dispatcher has run the lambda up to its
        /// first await and handed back the inner task, which is then awaited. The dispatcher must
        /// not be null here.
        /// </summary>
        public async System.Threading.Tasks.Task<AttachmentInfo> SaveAttachmentAsync(Dispatcher dispatcher, IAttachment attachment, KnownFolders target)
        {
            AttachmentInfo info = await dispatcher.InvokeAsync(async () =>
            {
                return await SaveAttachmentAsync(attachment, target);
            }).Result;

            return info;
        }

        /// <summary>
        /// Returns null when the attachment is null, no path can be built, a dialog is cancelled,
        /// overwriting is declined or the write fails. KnownFolders.Assigned gets no path from
        /// CraftFilePath, so it always yields null.
        /// </summary>
        public async System.Threading.Tasks.Task<AttachmentInfo> SaveAttachmentAsync(IAttachment attachment, KnownFolders target)
        {
            if (attachment == null)
                return null;

            string path = CraftFilePath(attachment, target, Localization.MailWindow.TextSaveFile);

            // Asks about overwriting only for fixed targets. The Choose dialog already has
            // OverwritePrompt set, and temp files are replaced without asking. Example: saving
            // report.pdf to the desktop where that file already exists asks once; answering No
            // returns null and nothing is written.
            if (path != null)
                if (target != KnownFolders.Temp && target != KnownFolders.Choose)
                    if (MathD.FileExists(path))
                    {
                        bool overwrite =
                            new MessageDialog().ShowMessage(Localization.MailWindow.AskOverwriteFile.Replace("#", Path.GetFileName(path)),
                            Localization.MailWindow.AskOverwriteFileTitle, false, (int)MessageWindow.MainButtons.YesNo, null) == "YesButton";
                        if (!overwrite)
                            path = null;
                    }

            // The recorded entry is flagged temporary only when the target is KnownFolders.Temp.
            if (path != null)
                return await Save(attachment, path, target == KnownFolders.Temp);
            else
                return null;
        }

        /// <summary>
        /// Runs the temp save on a thread-pool thread without waiting for it. Temp saves show no
        /// dialogs, so they need no UI thread.
        /// </summary>
        public void SaveTempAttachment(IAttachment attachment, bool saveOnlyIfNeeded)
        {
            System.Threading.Tasks.Task.Run(async () =>
            {
                return await SaveTempAttachmentAsync(attachment, saveOnlyIfNeeded);
            });
        }

        /// <summary>
        /// This overload calls Invoke without a null check, so the dispatcher must be non-null.
        /// </summary>
        public void SaveTempAttachment(Dispatcher dispatcher, IAttachment attachment, bool saveOnlyIfNeeded)
        {
            dispatcher.Invoke(async () =>
            {
                return await SaveTempAttachmentAsync(attachment, saveOnlyIfNeeded);
            });
        }

        /// <summary>
        /// Marshals the same way as the dispatcher overload of SaveAttachmentAsync.
        /// </summary>
        public async System.Threading.Tasks.Task<AttachmentInfo> SaveTempAttachmentAsync(Dispatcher dispatcher, IAttachment attachment, bool saveOnlyIfNeeded)
        {
            AttachmentInfo info = await dispatcher.InvokeAsync(async () =>
            {
                return await SaveTempAttachmentAsync(attachment, saveOnlyIfNeeded);
            }).Result;

            return info;
        }

        /// <summary>
        /// Always targets TempRoot\&lt;message id&gt;\&lt;content id&gt;\&lt;name&gt;. With
        /// saveOnlyIfNeeded, the existing list entry decides whether a write happens, so repeated
        /// opens of one attachment reuse the cached file.
        /// </summary>
        public async System.Threading.Tasks.Task<AttachmentInfo> SaveTempAttachmentAsync(IAttachment attachment, bool saveOnlyIfNeeded)
        {
            if (attachment == null)
                return null;

            string path = CraftFilePath(attachment, KnownFolders.Temp);

            if (saveOnlyIfNeeded)
            {
                AttachmentInfo info = AttachmentInfos.Find(j => j.Equals(attachment));

                if (info != null && !info.Exists) // exists, but doesn't exist on disk and has to be saved
                {
                    // The found entry is updated from Save's result through SetTo and then
                    // returned, so callers keep the same object.
                    info.SetTo(await Save(attachment, path, true));
                    return info;
                }
                else if (info == null) // doesn't exist
                    return await Save(attachment, path, true);
                else // all good - exists and exists on disk
                    return info;
            } 
            else
            {
                // Save has already recorded the entry; AddAttachmentInfo only looks it up again.
                AttachmentInfo ret = await Save(attachment, path, true);
                AddAttachmentInfo(ret);
                return ret;
            }
        }

        /// <summary>
        /// Fire-and-forget form of SaveOpenAttachmentAsync: faults are logged and the result is
        /// dropped.
        /// </summary>
        public void SaveOpenAttachment(IAttachment attachment, KnownFolders target, bool saveOnlyIfNeeded)
        {
            SaveOpenAttachmentAsync(attachment, target, saveOnlyIfNeeded).ContinueWith(t =>
                DebugFile.SetDebugText("EmailClient", LogLevel.ERROR, "MailFileManagerSaveOpenAttachment", t.Exception?.InnerException?.Message, false),
                System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }

        public void SaveOpenAttachment(Dispatcher dispatcher, IAttachment attachment, KnownFolders target, bool saveOnlyIfNeeded)
        {
            dispatcher?.Invoke(async () =>
            {
                return await SaveOpenAttachmentAsync(attachment, target, saveOnlyIfNeeded);
            });
        }

        /// <summary>
        /// With a null dispatcher the ?. chain yields null, and awaiting it throws
        /// NullReferenceException.
        /// </summary>
        public async System.Threading.Tasks.Task<AttachmentInfo> SaveOpenAttachmentAsync(Dispatcher dispatcher, IAttachment attachment, KnownFolders target, bool saveOnlyIfNeeded)
        {
            AttachmentInfo info = await dispatcher?.InvokeAsync(async () =>
            {
                return await SaveOpenAttachmentAsync(attachment, target, saveOnlyIfNeeded);
            }).Result;

            return info;
        }

        /// <summary>
        /// Saves an attachment and then opens it. The extension is checked before anything is
        /// written, and the file header is checked after the write in ActOpenAttachment. Declining
        /// at either step returns null.
        /// </summary>
        public async System.Threading.Tasks.Task<AttachmentInfo> SaveOpenAttachmentAsync(IAttachment attachment, KnownFolders target, bool saveOnlyIfNeeded)
        {
            if (attachment == null)
                return null;

            string path = CraftFilePath(attachment, target, Localization.MailWindow.TextSaveOpenFile);

            // Item1 null means there is no path, from an Assigned target or a cancelled dialog.
            // Item1 false means the user refused to open a file with a known executable extension.
            // Both cases end before any write.
            Tuple<bool?, bool> r = AskOpenFile(path);
            if (r == null || !r.Item1.HasValue)
                return null;

            AttachmentInfo info = null;

            if (r.Item1.Value)
            {
                if (saveOnlyIfNeeded)
                {
                    info = AttachmentInfos.Find(j => j.Equals(attachment));

                    // Saving again when the entry lies elsewhere makes sure the file to be opened
                    // is at the path just crafted, not at an older location.
                    if (info == null || !info.Exists || !info.Equals(path)) // doesn't exist || exists, but doesn't exist on disk or lies elsewhere and has to be saved
                    {
                        if (path != null)
                            if ((info = await Save(attachment, path, target == KnownFolders.Temp)) == null)
                                return null;

                        return ActOpenAttachment(r, path, info);
                    } else // all good - exists and exists on disk
                        return ActOpenAttachment(r, path, info);
                }
                else
                {
                    if (path != null)
                        if ((info = await Save(attachment, path, target == KnownFolders.Temp)) == null)
                            return null;

                    return ActOpenAttachment(r, path, info);
                }
            }

            return null;
        }

        /// <summary>
        /// Last gate before opening. r.Item2 true means AskOpenFile already judged the extension,
        /// so the header check runs only for other extensions and only when IgnoreExecutableCheck
        /// is off.
        /// </summary>
        private AttachmentInfo ActOpenAttachment(Tuple<bool?, bool> r, string path, AttachmentInfo info)
        {
            bool open = true;

            if (!MailManager.Options.IgnoreExecutableCheck && !r.Item2)
                open = !IsExecutable(path);

            if (!open)
                open = AskOpenExecutable(path);

            // Example: invoice.pdf whose first bytes are MZ passes the extension test but fails
            // the header test; if the user then answers No, the file at path is deleted and null
            // returned. In the reuse branch this deletes the previously cached copy.
            if (!open)
            {
                DeleteFile(path);
                return null;
            }

            OpenFile(path);
            return info;
        }

        /// <summary>
        /// Faults of the batch save are logged, and the returned list is dropped.
        /// </summary>
        public void SaveAttachments(IEnumerable<IAttachment> attachments, KnownFolders target, string tempFolderName = "sub")
        {
            SaveAllAttachmentsAsync(attachments, target, tempFolderName).ContinueWith(t =>
                DebugFile.SetDebugText("EmailClient", LogLevel.ERROR, "MailFileManagerSaveAttachments", t.Exception?.InnerException?.Message, false),
                System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }

        public void SaveAllAttachments(Dispatcher dispatcher, IEnumerable<IAttachment> attachments, KnownFolders target, string tempFolderName = "sub")
        {
            dispatcher?.Invoke(async () =>
            {
                return await SaveAllAttachmentsAsync(attachments, target, tempFolderName);
            });
        }

        /// <summary>
        /// A null dispatcher makes the ?. chain yield null, and the await then throws
        /// NullReferenceException.
        /// </summary>
        public async System.Threading.Tasks.Task<List<AttachmentInfo>> SaveAllAttachmentsAsync(Dispatcher dispatcher, IEnumerable<IAttachment> attachments, KnownFolders target, string tempFolderName = "sub")
        {
            List<AttachmentInfo> infos = await dispatcher?.InvokeAsync(async () =>
            {
                return await SaveAllAttachmentsAsync(attachments, target, tempFolderName);
            }).Result;

            return infos;
        }

        /// <summary>
        /// Returns only the entries that were written. An empty list can mean no attachments, an
        /// Assigned target, a cancelled folder dialog or a declined overwrite. The enumerable is
        /// walked several times, so it must yield the same items each time.
        /// </summary>
        public async System.Threading.Tasks.Task<List<AttachmentInfo>> SaveAllAttachmentsAsync(IEnumerable<IAttachment> attachments, KnownFolders target, string tempFolderName = "sub")
        {
            List<AttachmentInfo> ret = new List<AttachmentInfo>();

            // Returns before any dialog opens when there is nothing to save.
            if (attachments == null || attachments.Count() == 0)
                return ret;

            string path = CraftFolderPath(target, tempFolderName, Localization.MailWindow.TextSaveFiles);

            // One Yes/No question covers the whole batch. It appears as soon as any single target
            // file exists, and No cancels every save.
            if (path != null)
                if (target != KnownFolders.Temp)
                    if (attachments.FirstOrDefault(j => j != null && MathD.FileExists(Path.Combine(path, GetAttachmentFileName(j)))) != null)
                    {
                        bool overwrite =
                            new MessageDialog().ShowMessage(Localization.MailWindow.AskOverwriteAllFiles.Replace("#", path),
                            Localization.MailWindow.AskOverwriteAllFilesTitle, false, (int)MessageWindow.MainButtons.YesNo, null) == "YesButton";
                        if (!overwrite)
                            path = null;
                    }
                        

            if (path != null)
            {
                foreach (IAttachment attachment in attachments)
                {
                    string path2;

                    // The temp batch layout differs from CraftFilePath: the folder is
                    // TempRoot\tempFolderName, and each file goes into a subfolder named by its
                    // content id. Example: tempFolderName sub and no content id give
                    // TempRoot\sub\sub\<name>.
                    if (target == KnownFolders.Temp)
                        path2 = Path.Combine(path, attachment.ContentIdFixed ?? tempFolderName, GetAttachmentFileName(attachment));
                    else
                        path2 = Path.Combine(path, GetAttachmentFileName(attachment));

                    // Save logs a failed write, and that attachment is left out of the result
                    // while the rest are still saved.
                    AttachmentInfo info = await Save(attachment, path2, target == KnownFolders.Temp);
                    if (info != null)
                        ret.Add(info);
                }
            }

            return ret;
        }

        /// <summary>
        /// Starts the file through Process.Start and returns its list entry. Returns null for a
        /// null path, a path with no entry, or a failed start, which is logged.
        /// </summary>
        public AttachmentInfo OpenFile(string path)
        {
            if (path == null)
                return null;

            try
            {
                Process.Start(path);

                return AttachmentInfos.Find(j => j.Equals(path));
            }
            catch (Exception e)
            {
                DebugFile.SetDebugText("EmailClient", LogLevel.ERROR, "MailFileManagerOpenFile", e.Message, false);
            }

            return null;
        }

        public void OpenExternalLink(Uri uri)
        {
            // File URIs never reach Process.Start here; only other schemes do.
            if (uri == null || uri.IsFile)
                return;

            // Unless IgnoreLinkWarnings is set, the dialog shows the full URI and only Yes lets it
            // open.
            bool ok = MailManager.Options.IgnoreLinkWarnings;
            if (!ok)
                ok = new MessageDialog().ShowMessage(Localization.MailWindow.DialogOpenExternalLink.Replace("#", uri.ToString()),
                    Localization.MailWindow.DialogOpenExternalLinkTitle, false, (int)MessageWindow.MainButtons.YesNo, null) == "YesButton";

            if (ok)
            {
                try
                {
                    Process.Start(uri.AbsoluteUri);
                }
                catch (Exception ex)
                {
                    DebugFile.SetDebugText("EmailClient", LogLevel.ERROR, "MailFileManagerOpenExternalLink", ex.Message, false);
                }
            }

        }

        /// <summary>
        /// The dispatcher overloads of the dialog helpers return null when no dispatcher is given,
        /// the same as a cancel.
        /// </summary>
        public string AskForTargetPath(Dispatcher dispatcher, string title = null, string startPath = null)
        {
            return dispatcher?.Invoke(() =>
            {
                return AskForTargetPath(title, startPath);
            });
        }

        /// <summary>
        /// Returns the chosen full path, or null on cancel; startPath prefills the file name.
        /// OverwritePrompt lets the dialog itself confirm replacing a file, which is why
        /// SaveAttachmentAsync skips its own question for KnownFolders.Choose.
        /// </summary>
        public string AskForTargetPath(string title = null, string startPath = null)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                DereferenceLinks = true,
                OverwritePrompt = true
            };

            if (title != null)
                dialog.Title = title;
            if (startPath != null)
                dialog.FileName = startPath;

            bool? res = dialog.ShowDialog();

            if (res.HasValue && res.Value)
                return dialog.FileName;

            return null;
        }

        public string AskForSourcePath(Dispatcher dispatcher, string title = null, string startPath = null, string filter = null)
        {
            return dispatcher?.Invoke(() =>
            {
                return AskForSourcePath(title, startPath, filter);
            });
        }

        /// <summary>
        /// Single-file open dialog. RestoreDirectory resets the working directory after the dialog
        /// closes. Returns null on cancel.
        /// </summary>
        public string AskForSourcePath(string title = null, string startPath = null, string filter = null)
        {
            var dialog = new OpenFileDialog
            {
                DereferenceLinks = true
            };

            if (filter != null)
                dialog.Filter = filter;
            dialog.Multiselect = false;
            dialog.RestoreDirectory = true;
            if (title != null)
                dialog.Title = title;
            if (startPath != null)
                dialog.FileName = startPath;

            bool? res = dialog.ShowDialog();

            if (res.HasValue && res.Value)
                return dialog.FileName;

            return null;
        }

        public List<string> AskForSourcePaths(Dispatcher dispatcher, string title = null, string startPath = null, string filter = null)
        {
            return dispatcher?.Invoke(() =>
            {
                return AskForSourcePaths(title, startPath, filter);
            });
        }

        /// <summary>
        /// Multi-select version: returns all chosen paths, or null rather than an empty list on
        /// cancel.
        /// </summary>
        public List<string> AskForSourcePaths(string title = null, string startPath = null, string filter = null)
        {
            var dialog = new OpenFileDialog
            {
                DereferenceLinks = true
            };

            if (filter != null)
                dialog.Filter = filter;
            dialog.Multiselect = true;
            dialog.RestoreDirectory = true;
            if (title != null)
                dialog.Title = title;
            if (startPath != null)
                dialog.FileName = startPath;

            bool? res = dialog.ShowDialog();

            if (res.HasValue && res.Value)
                return new List<string>(dialog.FileNames);

            return null;
        }

        public string AskForFolderPath(Dispatcher dispatcher, string title = null, string startPath = null)
        {
            return dispatcher?.Invoke(() =>
            {
                return AskForFolderPath(title, startPath);
            });
        }

        /// <summary>
        /// Uses the Windows Forms folder browser through the alias declared among the usings.
        /// </summary>
        public string AskForFolderPath(string title = null, string startPath = null)
        {
            // After a cancel the caller gets null; otherwise the selected path is returned.
            using (FolderBrowserDialogEx dialog = new FolderBrowserDialogEx())
            {
                if (title != null)
                    dialog.Description = title;
                if (startPath != null)
                    dialog.SelectedPath = startPath;

                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return null;
                return dialog.SelectedPath;
            }
        }

        private Tuple<bool?, bool /* executable? */> AskOpenFile(Dispatcher dispatcher, string path)
        {
            return dispatcher?.Invoke(() =>
            {
                return AskOpenFile(path);
            });
        }

        /// <summary>
        /// Item1 says whether to go on and is null only for a null path. Item2 says whether the
        /// extension is in KNOWN_EXECUTABLE_EXTENSIONS. With IgnoreExecutableWarnings the question
        /// is skipped, but Item2 still reports the extension.
        /// </summary>
        private Tuple<bool?, bool /* executable? */> AskOpenFile(string path)
        {
            if (path == null)
                return new Tuple<bool?, bool>(null, false);

            bool open = MailManager.Options.IgnoreExecutableWarnings;
            bool executable = MailConstants.KNOWN_EXECUTABLE_EXTENSIONS.Contains(MathD.GetExtension(path));

            // The else belongs to the inner if: other extensions open without a question, while
            // known executable ones open only after Yes.
            if (!open)
                if (executable)
                    open = new MessageDialog().ShowMessage(Localization.MailWindow.AskOpenFile.Replace("#", Path.GetFileName(path)),
                    Localization.MailWindow.AskOpenFileTitle, false, (int)MessageWindow.MainButtons.YesNo, null) == "YesButton";
                else
                    open = true;

            return new Tuple<bool?, bool>(open, executable);
        }

        /// <summary>
        /// A null dispatcher counts as a refusal.
        /// </summary>
        private bool AskOpenExecutable(Dispatcher dispatcher, string path)
        {
            return dispatcher?.Invoke(() =>
            {
                return AskOpenExecutable(path);
            }) ?? false;
        }

        private bool AskOpenExecutable(string path)
        {
            return new MessageDialog().ShowMessage(Localization.MailWindow.AskOpenExecutable.Replace("#", Path.GetFileName(path)),
                Localization.MailWindow.AskOpenExecutableTitle, false, (int)MessageWindow.MainButtons.YesNo, null) == "YesButton";
        }

        /// <summary>
        /// Core write behind every save path. It creates missing directories and lets the
        /// attachment write itself. It then reuses the list entry for that path or adds a new one
        /// flagged asTemp. Any exception is logged and null is returned.
        /// </summary>
        private async System.Threading.Tasks.Task<AttachmentInfo> Save(IAttachment attachment, string path, bool asTemp)
        {
            if (attachment == null || path == null)
                return null;

            try
            {
                // Creates the whole folder chain, for example TempRoot\m1\sub, before the write.
                MathD.CreateDirectories(Path.GetDirectoryName(path));

                await attachment.SaveAsAsync(path).Task;

                // Looks up by path, so writing a second attachment to the same path keeps the
                // first entry and adds no duplicate.
                AttachmentInfo info = AttachmentInfos.Find(j => j.Equals(path));
                if (info == null)
                {
                    info = new AttachmentInfo(attachment, path, asTemp);
                    AttachmentInfos.Add(info);
                }

                return info;
            }
            catch (Exception e)
            {
                DebugFile.SetDebugText("EmailClient", LogLevel.ERROR, "MailFileManagerSave", e.Message, false);
            }

            return null;
        }

        /// <summary>
        /// Errors such as a locked file are logged and not rethrown, so ActOpenAttachment still
        /// returns null afterwards.
        /// </summary>
        private void DeleteFile(string path)
        {
            try
            {
                File.Delete(path);
            }
            catch (Exception e)
            {
                DebugFile.SetDebugText("EmailClient", LogLevel.ERROR, "MailFileManagerDeleteFile", e.Message, false);
            }
        }

        /// <summary>
        /// Assigned has no case in CraftFilePath or CraftFolderPath, so it maps to a null path.
        /// </summary>
        public enum KnownFolders { Choose = 0, Desktop = 1, Assigned = 2, Temp = 3 }
        /// <summary>
        /// Returns null for a null attachment, an unhandled target or a cancelled save dialog.
        /// Choose opens a save dialog prefilled with the cleaned file name.
        /// </summary>
        private string CraftFilePath(IAttachment attachment, KnownFolders target, string askTitle = null)
        {
            if (attachment == null)
                return null;

            switch (target)
            {
                case KnownFolders.Choose:
                    return AskForTargetPath(askTitle, GetAttachmentFileName(attachment));
                case KnownFolders.Temp:
                    // Example: message id m1, no content id and display name a.txt give
                    // TempRoot\m1\sub\a.txt. LoadTempAttachments later turns the innermost folder
                    // name, here sub, back into an id.
                    return Path.Combine(TempRoot, attachment.Message?.MessageIdFixed ?? "sub", attachment.ContentIdFixed ?? "sub", GetAttachmentFileName(attachment));
                case KnownFolders.Desktop:
                    return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), GetAttachmentFileName(attachment));
            }

            return null;
        }

        /// <summary>
        /// Turns a display name into a usable file name: each invalid character becomes an
        /// underscore. Example: a/b:c.txt becomes a_b_c.txt, and a null name becomes attachment.
        /// </summary>
        private static string GetAttachmentFileName(IAttachment attachment)
        {
            string name = attachment.DisplayName;
            if (name == null)
                name = "attachment";

            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');

            // A name made only of dots and spaces, such as .., would point at a parent folder, so
            // its dots become underscores: .. becomes __.
            if (name.Trim('.', ' ').Length == 0)
                name = name.Replace('.', '_');

            return name;
        }

        /// <summary>
        /// Folder counterpart of CraftFilePath. Choose shows the folder browser, Temp uses TempRoot
        /// plus the given subfolder name, and Desktop uses the user's desktop; any other target
        /// gives null.
        /// </summary>
        private string CraftFolderPath(KnownFolders target, string tempFolderName = null, string askTitle = null)
        {
            switch (target)
            {
                case KnownFolders.Choose:
                    return AskForFolderPath(askTitle);
                case KnownFolders.Temp:
                    return Path.Combine(TempRoot, tempFolderName ?? "sub");
                case KnownFolders.Desktop:
                    return Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }

            return null;
        }

        /// <summary>
        /// Reads the first two bytes and compares them with MZ, the signature at the start of DOS
        /// and Windows PE executables. A shorter file leaves zero bytes in the buffer and does not
        /// match; a missing file makes File.Open throw.
        /// </summary>
        private static bool IsExecutable(string filePath)
        {
            byte[] b = new byte[2];
            // Sharing ReadWrite and Delete lets the check run while another process still holds
            // the file open.
            using (FileStream f = File.Open(filePath, System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                f.Read(b, 0, 2);
            }
            return System.Text.Encoding.UTF8.GetString(b).Equals("MZ", StringComparison.OrdinalIgnoreCase);
        }
    }
}
