/*
 * Creates speech-engine user profiles ("speakers") through the DgnEngineControl COM object,
 * records them in the application's data files, and separately downloads and launches the engine's
 * setup when its executable isn't registered. CreateAndAssignDragonSpeaker starts an STA worker
 * thread, and that thread drives the profile work. CreateDragon15Speaker rejects existing names,
 * picks an acoustic model and vocabulary via FindBestBaseModels and GetLanguageConstants, then
 * creates, saves and closes the speaker. With roaming on, it switches roaming off, builds the
 * profile locally, exports it to the roaming directory, deletes the local copy and turns roaming
 * back on in a finally block. For installation, DragonInstallation sets the shared flags and tray
 * icon, DownloadAndInstallDragon downloads, unpacks and runs setup, and FinishDragonInstallation
 * disposes the icon and clears the flags. Every step appends to one log file through Log.
 */
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Win32;
using RalviDor.Localization;
using DNSTools;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using NotifyIcon = System.Windows.Forms.NotifyIcon;

namespace RalviDor
{
    public static class Dragon
    {
        /// <summary>
        /// Backing field for logFilePath; it stays null until the first read, which fills it with
        /// CreateDragonSpeaker.log inside Helper.GetLogFolderPath().
        /// </summary>
        private static string _logFilePath;
        /// <summary>
        /// Tray icon shared by the installation code. DragonInstallation creates it, DownloadFile
        /// updates its text, UnpackAndInstallDragon shows a balloon on it, and
        /// FinishDragonInstallation takes and disposes it.
        /// </summary>
        private static NotifyIcon InstallationNotifyIcon;
        /// <summary>
        /// Set by DownloadFile once it has shown an error dialog, so FinishDragonInstallation does
        /// not show a second one; reset to false at the start of each installation.
        /// </summary>
        private static bool HasShownMessage;

        // https://learn.microsoft.com/en-us/windows/win32/api/shlobj_core/nf-shlobj_core-shgetknownfolderpath

        [DllImport("Shell32.dll")]
        private static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, uint dwFlags, IntPtr hToken, out IntPtr ppszPath);

        /// <summary>
        /// Returns at once. Profile creation, the data-file updates and any error dialog all happen
        /// on a new thread. A null speakerName or contactName does nothing, and a null or empty
        /// language list is replaced by a German/English default list.
        /// </summary>
        public static void CreateAndAssignDragonSpeaker(string speakerName, string contactName, string[] prioritizedLanguageCodes)
        {
            // Both names are used in file entries and engine calls; without them nothing is
            // started and nothing is logged.
            if ((speakerName == null) || (contactName == null))
            {
                return;
            }
            {
                // The calling thread is kept only so its culture can be copied onto the worker
                // before it starts.
                Thread thread = Thread.CurrentThread;
                Thread worker = new Thread(
                    start:
                        () =>
                        {
                            try
                            {
                                LogTrace("Start CreateAndAssignDragonSpeaker-Thread: Profil \"" + speakerName + "\" für Kontakt \"" + contactName + "\" in (priorisierter/n) Sprache(n) " + (prioritizedLanguageCodes == null ? "<null>" : "[" + String.Join(",", prioritizedLanguageCodes) + "]"));
                                // The trailing null entry is skipped later, because
                                // GetLanguageConstants returns null for it and FindBestBaseModels
                                // ignores languages that map to nothing. Exact codes come before
                                // the wildcard ones, so a specific variant wins over any variant
                                // of the same language.
                                if ((prioritizedLanguageCodes == null) || (prioritizedLanguageCodes.Length == 0))
                                {
                                    //versuche es im deutschen und im englischen und lasse offen, ob irgendein Vokabular passt
                                    prioritizedLanguageCodes = new string[] {
                                        "de",
                                        "de-DE",
                                        "de-*",
                                        "en",
                                        "en-GB",
                                        "en-US",
                                        "en-*",
                                        null,
                                    };
                                }
                                // Returns the name of the vocabulary created for the new speaker.
                                // It returns null when the speaker already exists, the roaming
                                // directory is missing, the engine reports no speakers, or no
                                // model pair fits; in those cases a message may already have been
                                // shown.
                                string topicName = CreateDragon15Speaker(ref speakerName, prioritizedLanguageCodes, contactName);
                                // Stops without touching either data file, so a failed or refused
                                // creation leaves the stored assignments unchanged.
                                if (String.IsNullOrEmpty(topicName))
                                {
                                    LogTrace("Ende CreateAndAssignDragonSpeaker, weil topicName=" + (topicName == null ? "<null>" : "\"\""));
                                    return;
                                }
                                LogTrace("Sprachprofilerstellung abgeschlossen; ordne Profil \"" + speakerName + "\" mit Vokabular \"" + topicName + "\" dem Kontakt \"" + contactName + "\" zu");
                                //Vorsicht, OptionsHelper darf nicht innerhalb von Dragon.CreateDragon15Speaker() benutzt werden, weil sonst ein beim Zugriff auf eine Netzlaufwerksressource auftretender HResult 80080005 nicht gefangen wird.

                                string[] choosenUserProfile = OptionsHelper.ReadFromDataFile(OptionsHelper.ReadDataFilesName.DragonChoosenUserProfiles);
                                // Entries look like "Contact1 -> Speaker1  --->  Vocab1". The
                                // prefix "Contact1 -> " identifies the contact, so a contact holds
                                // at most one assignment per distinct prefix.
                                string prefix = contactName + " -> ";
                                string newEntry = prefix + speakerName + "  --->  " + topicName;
                                bool found = false;
                                // Every line starting with the prefix is overwritten, compared
                                // case-insensitively. Duplicates for the same contact therefore
                                // all end up with the new entry instead of being removed.
                                for (int i = 0; i < choosenUserProfile.Length; i++)
                                {
                                    if (choosenUserProfile[i].StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                                    {
                                        choosenUserProfile[i] = newEntry;
                                        found = true;
                                    }
                                }
                                // Without a match, the array is copied into one that is one slot
                                // longer, and the new entry goes in the last slot.
                                if (!found)
                                {
                                    string[] content = new string[choosenUserProfile.Length + 1];
                                    choosenUserProfile.CopyTo(content, 0);
                                    content[choosenUserProfile.Length] = newEntry;
                                    choosenUserProfile = content;
                                }
                                // The whole array is written back, so the file's line order is
                                // kept and only the matched lines change.
                                OptionsHelper.WriteToDataFile(OptionsHelper.ReadDataFilesName.DragonChoosenUserProfiles, choosenUserProfile);
                                LogTrace("Vermerke Profil \"" + speakerName + "\" mit Vokabular \"" + topicName + "\" in ValreRias Liste");

                                string[] existingDragonProfiles = OptionsHelper.ReadFromDataFile(OptionsHelper.ReadDataFilesName.DragonProfiles);
                                newEntry = speakerName + " */* " + topicName;
                                if (!existingDragonProfiles.Any(line => String.Equals(line, newEntry, StringComparison.OrdinalIgnoreCase)))
                                {
                                    string[] content = new string[existingDragonProfiles.Length + 1];
                                    existingDragonProfiles.CopyTo(content, 0);
                                    content[existingDragonProfiles.Length] = newEntry;
                                    OptionsHelper.WriteToDataFile(OptionsHelper.ReadDataFilesName.DragonProfiles, content);
                                }

                                LogTrace("Ende CreateAndAssignDragonSpeaker-Thread");
                            }
                            catch (Exception exception)
                            {
                                // The message carries the HRESULT chain from ToStringWithHResult,
                                // so COM failures from the engine can be identified in the log and
                                // the dialog.
                                string message = ToStringWithHResult(exception);
                                Log("Fehler bei Dragon-Profil-Erstellung: " + message);
                                //eine Exception wird hier weinger ausgehalten; versuche, selbst eine Rückmeldung anzuzeigen
                                try
                                {
                                    // If the application's own message window cannot be shown from
                                    // this worker thread, the plain WPF MessageBox is used. An
                                    // exception from that fallback would end the thread unhandled.
                                    MessageWindow.ShowMessage(message, "Fehler bei Dragon-Profil-Erstellung", true, MessageWindow.MainButtons.OK, null, System.Windows.TextAlignment.Justify);
                                }
                                catch
                                {
                                    System.Windows.MessageBox.Show(message, "Fehler bei Dragon-Profil-Erstellung");
                                }
                            }
                        }
                );
                // The worker gets the caller's culture and UI culture so the localized resource
                // strings and log formatting match what the calling thread would produce.
                worker.CurrentCulture = thread.CurrentCulture;
                worker.CurrentUICulture = thread.CurrentUICulture;
                // STA is set before Start because the worker creates COM objects and shows WPF
                // windows, and WPF requires an STA thread.
                worker.SetApartmentState(ApartmentState.STA);
                worker.Start();
            }
        }

        /// <summary>
        /// Decides roaming mode once: a non-null exportPath means roaming was on, and every later
        /// branch keys off it. In roaming mode, the outer finally always tries to register, close
        /// the speaker, re-enable roaming and unregister. Each of those steps catches its own
        /// errors, so any exception from the creation steps still reaches the caller. The ref
        /// parameter is passed through to the engine calls unchanged.
        /// </summary>
        private static string CreateDragon15Speaker(ref string name, string[] prioritizedLanguageCodes, string contactName)
        {
            LogTrace("Erstelle Dragon-EngineControl-COM-Object");
            // Creates the engine object from a fixed CLSID; the same CLSID is used again later to
            // obtain a fresh instance after roaming is switched off.
            DgnEngineControl engineControl = (DgnEngineControl)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("DE2DB781-BE83-11D1-A572-006008AAC4E2")));
            string exportPath = null;
            LogTrace("Bestimme, ob Roaming aktiviert ist");
            // Roaming state is read before anything is changed; the roaming speaker directory
            // becomes the export target for the finished profile.
            if ((bool)engineControl.get_RoamingUserOption(DgnRoamingUserOptionConstants.dgnruoptionRoamingUserOn))
            {
                LogTrace("Roaming: Frage aktuelles Benutzerprofil-Verzeichnis ab");
                exportPath = engineControl.SpeakerDirectory;
                LogTrace("Roaming: Benutzerprofil-Verzeichnis: " + exportPath);
                // An unreachable roaming directory aborts before any engine setting is changed, so
                // nothing has to be restored.
                if (!System.IO.Directory.Exists(exportPath))
                {
                    Log("Netzwerkverzeichnis für die Server-Profilbenutzer (Dragon-Roaming-Benutzer-Verzeichnis) ist nicht verfügbar");
                    MessageWindow.ShowMessage(RalviDor.Localization.Dragon.ErrorCreateSpeakerRoamingUserDirInaccessible, "ValreRia", true, MessageWindow.MainButtons.OK, null, System.Windows.TextAlignment.Justify);
                    return null;
                }
            }
            else
            {
                LogTrace("Roaming ist nicht aktiviert; Benutzerprofil-Verzeichnis: " + engineControl.SpeakerDirectory);
            }
            LogTrace("Frage Liste bestehender Dragon-Sprecher ab");
            // The comparison is case-insensitive: an existing "speaker1" blocks creating
            // "Speaker1", and the method returns null instead of overwriting a profile.
            DgnStrings speakers = engineControl.Speakers;
            LogTrace("Vorhandene Dragon-Sprecher: " + String.Join(", ", speakers.Cast<string>().Select(s => "\"" + s + "\"")));
            if (speakers == null)
            {
                return null;
            }
            foreach (string sp in speakers.Cast<string>())
            {
                if (String.Equals(sp, name, StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
            }
            // Switching roaming off happens outside the try/finally below. If it fails, the engine
            // is unregistered here and the exception is rethrown, and the finally that re-enables
            // roaming never runs for this failure.
            if (exportPath != null)
            {
                LogTrace("Roaming: Registriere zum Deaktivieren");
                ((IDgnEngine)engineControl).Register(DgnRegisterConstants.dgnregNoTrayMic);
                try
                {
                    LogTrace("Roaming: Deaktiviere Roaming");
                    engineControl.set_RoamingUserOption(DgnRoamingUserOptionConstants.dgnruoptionRoamingUserOn, false);
                }
                catch (Exception ex)
                {
                    LogTrace(ex.GetType().Name + " beim Deaktivieren von Roaming; Versuche, zu deregistrieren");
                    try
                    {
                        engineControl.UnRegister(false);
                    }
                    catch (Exception ex2)
                    {
                        Log("Fehler beim Deregistrieren nach Fehler beim Deaktivieren von Roaming: " + ToStringWithHResult(ex2));
                    }
                    throw;
                }
            }
            // From here on the finally block restores roaming whenever exportPath is set, whether
            // the method returns normally, returns null, or throws.
            try
            {
                if (exportPath != null)
                {
                    LogTrace("Deregistriere nach Deaktivieren von Roaming");
                    // The registered instance is released and dropped, and the code waits one
                    // second before the local settings files are deleted. A new instance is then
                    // created so it starts with roaming already off.
                    engineControl.UnRegister(false);
                    engineControl = null;
                    Thread.Sleep(1000);

                    // Die lokale Kopie der nsuser.ini muss evtl gelöscht werden, weil sie alten Ordner referenziert.
                    foreach (string path in new string[] {
                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.SystemX86), @"config\systemprofile\AppData\Roaming\Nuance\NaturallySpeaking15\nsuser.ini"),
                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Nuance\NaturallySpeaking15\nsuser.ini"),
                    })
                    {
                        LogTrace("Lösche " + path);
                        try
                        {
                            // Deletion errors are only logged, so a missing or locked settings
                            // file does not stop profile creation.
                            FileSystemHelper.LoggedFileDelete(path, "DTSL.Dragon.CreateDragon15Speaker", "");
                        }
                        catch (Exception ex)
                        {
                            Log("Ignoriere Fehler beim Löschen von \"" + path + "\": " + ToStringWithHResult(ex));
                        }
                    }

                    // This new instance's SpeakerDirectory is the local one, which is where the
                    // speaker is created before export.
                    engineControl = (DgnEngineControl)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("DE2DB781-BE83-11D1-A572-006008AAC4E2")));
                    LogTrace("Roaming: Lokales Benutzerprofil-Verzeichnis: " + engineControl.SpeakerDirectory);

                    LogTrace("Roaming: Frage Liste bestehender lokaler Dragon-Sprecher ab");
                    // The name is checked again against the local speakers, so a leftover local
                    // copy with the same name also blocks creation.
                    speakers = engineControl.Speakers;
                    LogTrace("Roaming: Vorhandene lokale Dragon-Sprecher: " + String.Join(", ", speakers.Cast<string>().Select(s => "\"" + s + "\"")));
                    if (speakers == null)
                    {
                        return null;
                    }
                    foreach (string sp in speakers.Cast<string>())
                    {
                        if (String.Equals(sp, name, StringComparison.OrdinalIgnoreCase))
                        {
                            return null;
                        }
                    }
                }
                // When no model pair fits, the message names the contact and, in parentheses, the
                // first requested language code. For example, codes ["de", ...] produce "(de) ".
                // The finally block still restores roaming.
                if (!FindBestBaseModels(engineControl, prioritizedLanguageCodes, out string baseSpeakerModel, out string baseTopicModel))
                {
                    MessageWindow.ShowMessage(String.Format(RalviDor.Localization.Dragon.ErrorCreateSpeakerMissingVocabulary_2Params,
                        contactName,                                                                                                                        //{0}
                        (prioritizedLanguageCodes == null || prioritizedLanguageCodes.Length == 0 ? "" : "(" + prioritizedLanguageCodes[0] + ") ")          //{1}
                        ), "ValreRia", true, MessageWindow.MainButtons.OK, null, System.Windows.TextAlignment.Justify);
                    return null;
                }
                string topicName = baseTopicModel;
                LogTrace("Erstelle Sprecher \"" + name + "\" mit Diktierquelle Wave-Dateien und Sprachakustikmodell \"" + baseSpeakerModel + "\"");
                // The speaker exists from this call on, so any error in the try block below
                // deletes it again before rethrowing.
                engineControl.SpeakerCreateWithDictationSourceEx(name, DgnDictationSourceConstants.dgndictsrcWaveFiles, baseSpeakerModel);
                try
                {
                    // A vocabulary name with '|' separators is rebuilt from its last two parts,
                    // reversed and trimmed. For example, "A | B | C" splits into ["A ", " B ", "
                    // C"] and becomes "C - B". A name without '|' is used unchanged.
                    string[] topicParts = baseTopicModel.Split('|');
                    if (topicParts.Length>1)
                    {
                        topicName = topicParts[topicParts.Length - 1].Trim() + " - " + topicParts[topicParts.Length - 2].Trim();
                    }
                    LogTrace("Erstelle Vokabular \"" + topicName + "\", basierend auf \"" + baseTopicModel + "\", für Sprecher \"" + name + "\"");
                    // The new vocabulary is created under the rebuilt name from the chosen base
                    // vocabulary and then made the speaker's active one; this name is what the
                    // method returns.
                    engineControl.TopicCreate(name, topicName, baseTopicModel);
                    LogTrace("Aktiviere Vokabular \"" + topicName + "\" für Sprecher \"" + name + "\"");
                    engineControl.SpeakerTopicSelect(name, topicName);

                    if(exportPath == null)
                    {
                        LogTrace("Frage ab, ob lokaler Sprecher geändert wurde und gespeichert werden muss");
                    }
                    // In roaming mode the speaker is always saved before export. Locally it is
                    // saved only when the engine reports it as modified.
                    if ((exportPath != null) || engineControl.SpeakerModified)
                    {
                        LogTrace("Speichere Änderungen am Sprecher");
                        engineControl.SpeakerSave();
                    }

                    // Roaming order: close the speaker, patch options.ini in the local copy, then
                    // export it. The export therefore carries the patched options, and
                    // Type.Missing leaves the optional COM argument at its default.
                    if (exportPath != null)
                    {
                        LogTrace("Roaming: Schließe Sprecher");
                        engineControl.SpeakerClose();
                        LogTrace("Roaming: Setze Optionen in options.ini");
                        SetProfileOptions(engineControl, name);

                        LogTrace("Roaming: Exportiere Sprecher \"" + name + "\" ins Roaming-Benutzer-Verzeichnis " + exportPath);
                        ((IDgnEngine)engineControl).SpeakerExport(name, exportPath, Type.Missing);
                    }
                }
                catch (Exception ex)
                {
                    // Cleanup deletes the half-created speaker. A failure of that delete is only
                    // logged, and the original exception is rethrown.
                    LogTrace(ex.GetType().Name + " beim Erstellen des Benutzerprofils; Versuche, Sprecher \"" + name + "\" zu löschen");
                    try
                    {
                        engineControl.SpeakerDelete(name);
                    }
                    catch (Exception ex2)
                    {
                        Log("Fehler beim Löschen des Sprechers nach Fehler: " + ToStringWithHResult(ex2));
                    }
                    throw;
                }
                // After a successful export the local copy is redundant. It is closed first, with
                // any close error ignored, then deleted; an error from the delete itself
                // propagates.
                if (exportPath != null)
                {
                    LogTrace("Roaming, Fehlervorbeugung: Schließe Sprecher vor dem Löschen der lokalen Kopie");
                    try
                    {
                        engineControl.SpeakerClose();
                    }
                    catch (Exception ex)
                    {
                        Log("Ignoriere Fehler beim Schließen des Sprechers vor dem Löschen der lokalen Kopie: " + ToStringWithHResult(ex));
                    }
                    LogTrace("Roaming: Lösche lokale Kopie des Sprechers \"" + name + "\"");
                    engineControl.SpeakerDelete(name);
                }
                else
                {
                    // Local mode closes the speaker before editing options.ini, so the file is
                    // patched only after the engine has saved it.
                    LogTrace("Schließe Sprecher");
                    engineControl.SpeakerClose();
                    LogTrace("Setze Optionen in options.ini");
                    SetProfileOptions(engineControl, name);
                }
                // The returned name can differ from baseTopicModel because of the '|' rewrite
                // above.
                return topicName;
            }
            finally
            {
                // The restore sequence mirrors the disable sequence: register, close any open
                // speaker, set roaming on, and unregister in an inner finally. Each step catches
                // and logs its own error, so one failure does not skip the rest.
                if (exportPath != null)
                {   //Reaktiviere Roaming
                    LogTrace("Roaming: Registriere zum Reaktivieren");
                    try
                    {
                        ((IDgnEngine)engineControl).Register(DgnRegisterConstants.dgnregNoTrayMic);
                    }
                    catch (Exception ex)
                    {
                        Log("Ignoriere Fehler beim Registrieren zum Reaktivieren von Roaming: " + ToStringWithHResult(ex));
                    }
                    //wenn bei Erstellung des Sprechers eine Exception ist, ist er noch nicht geschlossen
                    LogTrace("Roaming, Fehlervorbeugung: Schließe Sprecher vor dem Reaktivieren");
                    try
                    {
                        engineControl.SpeakerClose();
                    }
                    catch (Exception ex)
                    {
                        Log("Ignoriere Fehler beim Schließen eines Sprechers vor dem Reaktivieren von Roaming: " + ToStringWithHResult(ex));
                    }

                    LogTrace("Roaming: Reaktiviere Roaming");
                    try
                    {
                        engineControl.set_RoamingUserOption(DgnRoamingUserOptionConstants.dgnruoptionRoamingUserOn, true);
                    }
                    catch (Exception ex)
                    {
                        Log("Fehler beim Reaktivieren von Roaming: " + ToStringWithHResult(ex));
                    }
                    finally
                    {
                        LogTrace("Roaming: Deregistriere nach dem Reaktivieren");
                        try
                        {
                            engineControl.UnRegister(false);
                        }
                        catch (Exception ex2)
                        {
                            Log("Fehler beim Deregistrieren nach dem Reaktivieren von Roaming: " + ToStringWithHResult(ex2));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Searches in three nested priority levels: requested language first, then acoustic-model
        /// suffix, then vocabulary suffix, and the first hit wins. A model's language is asked from
        /// the engine only when the model is first considered, then kept in the dictionaries, where
        /// null means "not asked yet". Example: codes ["de"] with a German model ending "|
        /// BestMatch V" and a German vocabulary ending "| Recht" returns that pair at the first
        /// try.
        /// </summary>
        private static bool FindBestBaseModels(DgnEngineControl engineControl, string[] prioritizedLanguageCodes, out string baseSpeakerModel, out string baseTopicModel)
        {
            // Both outputs stay null whenever false is returned.
            baseSpeakerModel = baseTopicModel = null;

            LogTrace("Frage Liste installierter Sprachakustikmodelle ab");
            DgnStrings speakerModels = engineControl.BaseSpeakerModels;
            LogTrace("Installierte Sprachakustikmodelle: " + (speakerModels == null ? "<null>" : "[" + String.Join(", ", speakerModels.Cast<string>().Select(m => "\"" + m + "\"")) + "]"));
            // With no installed acoustic models or no vocabularies, no pair is possible, so the
            // method returns before any language is looked up.
            if ((speakerModels == null) || (speakerModels.Count == 0))
            {
                return false;
            }
            // Keys are the installed model names and values are their languages, null until
            // queried; presizing with Count avoids regrowth.
            Dictionary<string, DgnLanguageConstants?> speakerModelLanguages = new Dictionary<string, DgnLanguageConstants?>(speakerModels.Count);
            foreach (string m in speakerModels.Cast<string>())
            {
                speakerModelLanguages[m] = null;
            }
            LogTrace("Frage Liste installierter Vokabulare ab");
            DgnStrings topicModels = engineControl.BaseTopicModels;
            LogTrace("Installierte Vokabulare: " + (topicModels == null ? "<null>" : "[" + String.Join(", ", topicModels.Cast<string>().Select(m => "\"" + m + "\"")) + "]"));
            if ((topicModels == null) || (topicModels.Count == 0))
            {
                return false;
            }
            Dictionary<string, DgnLanguageConstants?> topicModelLanguages = new Dictionary<string, DgnLanguageConstants?>(topicModels.Count);
            foreach (string m in topicModels.Cast<string>())
            {
                topicModelLanguages[m] = null;
            }
            //suche erst genaue Sprachen, dann offenere
            LogTrace("(1.) Priorisierte Sprache(n): " + (prioritizedLanguageCodes == null ? "<null>" : "[" + String.Join(",", prioritizedLanguageCodes) + "]"));
            // Suffixes are tried in order, and the empty string matches every name because any
            // string ends with "". The last entry therefore accepts any remaining model of a
            // fitting language.
            string[] prioritizedSpeakerModels = new string[]
            {
                "| BestMatch V",
                "| BestMatch IV",
                "",
            };
            LogTrace("(2.) Priorisierte Sprachakustikmodelle: " + (prioritizedSpeakerModels == null ? "<null>" : "[" + String.Join(", ", prioritizedSpeakerModels.Select(m => "\"" + m + "\"")) + "]"));
            // Same scheme for vocabularies: specific domains first, then general and empty
            // vocabularies, then "" as a catch-all for any vocabulary whose language matches.
            string[] prioritizedTopicModels = new string[]
            {
                "| Recht",
                "| Legal",
                "| BestMatch Plus | Allgemein",
                "| Large | General",
                "| Medium | General",
                "| Leeres Vokabular | Allgemein",
                "| Empty Dictation | General",
                "",
            };
            LogTrace("(3.) Priorisierte Vokabulare: " + (prioritizedTopicModels == null ? "<null>" : "[" + String.Join(", ", prioritizedTopicModels.Select(m => "\"" + m + "\"")) + "]"));
            // The caller always passes a non-null list, since CreateAndAssignDragonSpeaker
            // substitutes the default list for null or empty input.
            foreach (string languageCode in prioritizedLanguageCodes)
            {
                DgnLanguageConstants[] dgnLanguages = GetLanguageConstants(languageCode);
                LogTrace("(1) Betrachte Sprache \"" + languageCode + "\": Akzeptierte Dragon-Sprachen: " + (dgnLanguages==null ? "<null>" : "[" + String.Join(", ", dgnLanguages) + "]"));
                if ((dgnLanguages != null) && (dgnLanguages.Length > 0))
                {
                    //überprüfe, ob es ein angefordertes Sprachakustikmodell gibt
                    foreach (string modelSuffix in prioritizedSpeakerModels)
                    {
                        // Keys are copied with ToArray because the loop writes cached languages
                        // back into the same dictionary.
                        foreach (string model in speakerModelLanguages.Keys.ToArray())
                        {
                            if (model.EndsWith(modelSuffix))
                            {
                                if (speakerModelLanguages[model] == null)
                                {
                                    LogTrace("(2) Betrachte Sprachakustikmodell \"" + model + "\": Frage Sprache ab");
                                    // The engine's indexer returns the model's language. It is
                                    // stored so later languages and suffixes reuse it instead of
                                    // asking the COM object again.
                                    speakerModelLanguages[model] = engineControl[model];
                                }
                                // The acoustic model must belong to one of the languages accepted
                                // for the current code; for "en-*" that is any of the seven
                                // English variants.
                                if (dgnLanguages.Contains(speakerModelLanguages[model].Value))
                                {
                                    //suche im zugehörenden Vokabular ein angefordertes Vokabular
                                    foreach (string topicSuffix in prioritizedTopicModels)
                                    {
                                        foreach (string topic in topicModelLanguages.Keys.ToArray())
                                        {
                                            if (topic.EndsWith(topicSuffix))
                                            {
                                                if (topicModelLanguages[topic] == null)
                                                {
                                                    LogTrace("(3) Betrachte Vokabular \"" + topic + "\": Frage Sprache ab");
                                                    // Vocabulary languages come from a separate engine
                                                    // call and are cached the same way as model
                                                    // languages.
                                                    topicModelLanguages[topic] = engineControl.get_BaseTopicModelLanguage(topic);
                                                }
                                                // The vocabulary must have exactly the model's
                                                // language, not just any accepted one. Under "en-*",
                                                // a UK English model pairs only with a UK English
                                                // vocabulary.
                                                if (topicModelLanguages[topic] == speakerModelLanguages[model])
                                                {
                                                    LogTrace("Gefundene Kombination für Sprache " + topicModelLanguages[topic] + ": Sprachakustikmodell \"" + model + "\", Vokabular \"" + topic + "\"");
                                                    baseSpeakerModel = model;
                                                    baseTopicModel = topic;
                                                    return true;
                                                }//andere Sprachkombination
                                            }//Vokabular hat nicht den gesuchten Namen
                                        }//Nächstes Vokabular
                                    }
                                }//andere AM-Sprache
                            }//falscher Sprachakustikmodellname
                        }//nächstes Sprachakustikmodell
                    }
                }//ist keine der erlaubten Sprachen
            }//nächste Sprache
            LogTrace("Keine geeignete Kombination aus Sprachakustikmodell und Vokabular gefunden");
            return false;
        }

        /// <summary>
        /// Maps a language code to the engine languages it accepts. Exact codes are matched
        /// lower-cased, with "en-uk" as an alias for "en-gb". Any other code falls back to its
        /// leading two letters: "de-AT" gives German, "en-NZ" gives all seven English variants, and
        /// "es-MX" all three Spanish ones. Null and unknown codes give null, which makes
        /// FindBestBaseModels skip that entry.
        /// </summary>
        private static DgnLanguageConstants[] GetLanguageConstants(string languageCode)
        {
            if (languageCode == null)
            {
                return null;
            }
            switch (languageCode.ToLowerInvariant())
            {
                case "de": return new DgnLanguageConstants[] { DgnLanguageConstants.dgnlangGerman };
                case "en": return new DgnLanguageConstants[] { DgnLanguageConstants.dgnlangEnglish };
                case "en-au": return new DgnLanguageConstants[] { DgnLanguageConstants.dgnlangAustralianEnglish };
                case "en-ca": return new DgnLanguageConstants[] { DgnLanguageConstants.dgnlangCanadianEnglish };
                case "en-gb": return new DgnLanguageConstants[] { DgnLanguageConstants.dgnlangUKEnglish };
                case "en-in": return new DgnLanguageConstants[] { DgnLanguageConstants.dgnlangIndianEnglish };
                case "en-uk": return new DgnLanguageConstants[] { DgnLanguageConstants.dgnlangUKEnglish };
                case "en-sg": return new DgnLanguageConstants[] { DgnLanguageConstants.dgnlangSingaporeanEnglish };
                case "en-us": return new DgnLanguageConstants[] { DgnLanguageConstants.dgnlangUSEnglish };
                case "es": return new DgnLanguageConstants[] { DgnLanguageConstants.dgnlangSpanish };
                case "es-419": return new DgnLanguageConstants[] { DgnLanguageConstants.dgnlangLatinAmericanSpanish };
                case "es-es": return new DgnLanguageConstants[] { DgnLanguageConstants.dgnlangCastilianSpanish };
                case "fr": return new DgnLanguageConstants[] { DgnLanguageConstants.dgnlangFrench };
                case "it": return new DgnLanguageConstants[] { DgnLanguageConstants.dgnlangItalian };
                case "ja": return new DgnLanguageConstants[] { DgnLanguageConstants.dgnlangJapanese };
                case "nl": return new DgnLanguageConstants[] { DgnLanguageConstants.dgnlangDutch };
                case "pt": return new DgnLanguageConstants[] { DgnLanguageConstants.dgnlangPortuguese };
                default:
                    {
                        // The fallback is a plain prefix test, so wildcard entries such as "de-*"
                        // or "en-*" from the default list land here.
                        if (languageCode.StartsWith("de", StringComparison.OrdinalIgnoreCase))
                        {
                            return new DgnLanguageConstants[] { DgnLanguageConstants.dgnlangGerman };
                        }
                        else if (languageCode.StartsWith("en", StringComparison.OrdinalIgnoreCase))
                        {
                            return new DgnLanguageConstants[] {
                                DgnLanguageConstants.dgnlangAustralianEnglish,
                                DgnLanguageConstants.dgnlangCanadianEnglish,
                                DgnLanguageConstants.dgnlangEnglish,
                                DgnLanguageConstants.dgnlangIndianEnglish,
                                DgnLanguageConstants.dgnlangSingaporeanEnglish,
                                DgnLanguageConstants.dgnlangUKEnglish,
                                DgnLanguageConstants.dgnlangUSEnglish,
                            };
                        }
                        else if (languageCode.StartsWith("es", StringComparison.OrdinalIgnoreCase))
                        {
                            return new DgnLanguageConstants[] {
                                DgnLanguageConstants.dgnlangCastilianSpanish,
                                DgnLanguageConstants.dgnlangLatinAmericanSpanish,
                                DgnLanguageConstants.dgnlangSpanish,
                            };
                        }
                        else if (languageCode.StartsWith("fr", StringComparison.OrdinalIgnoreCase))
                        {
                            return new DgnLanguageConstants[] { DgnLanguageConstants.dgnlangFrench };
                        }
                        else if (languageCode.StartsWith("it", StringComparison.OrdinalIgnoreCase))
                        {
                            return new DgnLanguageConstants[] { DgnLanguageConstants.dgnlangItalian };
                        }
                        else if (languageCode.StartsWith("ja", StringComparison.OrdinalIgnoreCase))
                        {
                            return new DgnLanguageConstants[] { DgnLanguageConstants.dgnlangJapanese };
                        }
                        else if (languageCode.StartsWith("nl", StringComparison.OrdinalIgnoreCase))
                        {
                            return new DgnLanguageConstants[] { DgnLanguageConstants.dgnlangDutch };
                        }
                        else if (languageCode.StartsWith("pt", StringComparison.OrdinalIgnoreCase))
                        {
                            return new DgnLanguageConstants[] { DgnLanguageConstants.dgnlangPortuguese };
                        }
                        else
                        {
                            return null;
                        }
                    }
            }
        }
        /// <summary>
        /// Sets two keys in &lt;SpeakerDirectory&gt;\&lt;profile&gt;\current\options.ini. A missing
        /// file or any error is shown in a message window instead of being thrown, so profile
        /// creation continues either way.
        /// </summary>
        private static void SetProfileOptions(DgnEngineControl engineControl, string profileName)
        {
            try
            {
                string optionsIniFilePath = Path.Combine(engineControl.SpeakerDirectory, profileName, "current", "options.ini");
                if (File.Exists(optionsIniFilePath))
                {
                    /*
                     * Skipped LME=0 -> Skipped LME=1
                     * Periodic Optimizations Are Configured=1 -> Periodic Optimizations Are Configured=3
                    */
                    Ini.WriteValue("Options", "Skipped LME", "1", optionsIniFilePath);
                    // Both keys are written through the Ini helper, which takes section, key,
                    // value and file path in that order.
                    Ini.WriteValue("Options", "Periodic Optimizations Are Configured", "3", optionsIniFilePath);
                }
                else
                {
                    MessageWindow.ShowMessage("Profiloptionen-Datei existiert nicht:" + Environment.NewLine + optionsIniFilePath, "Dragon-Profil-Erstellung", true, MessageWindow.MainButtons.OK, null, System.Windows.TextAlignment.Justify);
                }
            }
            catch (Exception ex)
            {
                MessageWindow.ShowMessage("Fehler bei Setzen der Profiloptionen: " + ex, "Dragon-Profil-Erstellung", true, MessageWindow.MainButtons.OK, null, System.Windows.TextAlignment.Justify);
            }
        }

        /// <summary>
        /// Makes sure the exception text shows its HRESULT. Without an inner exception, the text is
        /// returned unchanged when HResult is 0 or the text already contains "HRes", the 8-digit
        /// hex form, or a decimal form of at least 4 characters. Otherwise "(XXXXXXXX) " is
        /// prefixed. With inner exceptions, the whole chain is listed outermost first. For example,
        /// -2146959355 over an inner 0 gives "(80080005 &gt; 0) " + text.
        /// </summary>
        private static string ToStringWithHResult(this Exception ex)
        {
            string result = ex.ToString();
            if (ex.InnerException == null)
            {
                if (ex.HResult == 0 || Helper.Contains(result, "HRes", StringComparison.OrdinalIgnoreCase))
                {
                    return result;
                }
                if (Helper.Contains(result, ex.HResult.ToString("X8"), StringComparison.OrdinalIgnoreCase))
                {
                    return result;
                }
                // Decimal forms shorter than 4 characters, such as "5" or "-1", are not accepted
                // as proof, since such digits can appear in the text by chance.
                if (ex.HResult.ToString().Length >= 4 && result.Contains(ex.HResult.ToString()))
                {
                    return result;
                }
                return "(" + ex.HResult.ToString("X8") + ") " + result;
            }
            List<int> hResults = new List<int>();
            for (Exception realEx = ex; realEx != null; realEx = realEx.InnerException)
            {
                hResults.Add(realEx.HResult);
            }
            // The prefix is added only if at least one exception in the chain has a nonzero
            // HResult; zeros in a mixed chain are shown as "0".
            if (hResults.Any((int r) => r != 0))
            {
                return "(" + String.Join(" > ", hResults.Select(r => r == 0 ? "0" : r.ToString("X8"))) + ") " + result;
            }
            return result;
        }

        /// <summary>
        /// The getter fills the field on first use, so Helper.GetLogFolderPath() is called only
        /// until a value is stored.
        /// </summary>
        private static string logFilePath
        {
            set
            {
                _logFilePath = value;
            }
            get
            {
                return _logFilePath ?? (_logFilePath = Path.Combine(Helper.GetLogFolderPath(), "CreateDragonSpeaker.log"));
            }
        }
        /// <summary>
        /// Appends one line per call, opening and closing the file each time, prefixed with a local
        /// timestamp in the form yyyy-MM-dd HH:mm:ss.fff and a space. Any write error is swallowed,
        /// so logging never interrupts the profile or installation work.
        /// </summary>
        private static void Log(string message)
        {
            try
            {
                File.AppendAllLines(logFilePath, new string[] { DateTime.Now.ToString(@"yyyy\-MM\-dd\ HH\:mm\:ss\.fff\ ") + message });
            }
            catch { }
        }

        /// <summary>
        /// Trace messages go to the same file as errors, so the log shows the full step sequence in
        /// order.
        /// </summary>
        private static void LogTrace(string message) => Log(message);

        /// <summary>
        /// True from the moment a version is chosen until FinishDragonInstallation runs after setup
        /// exits; while true, DragonInstallation only shows a balloon.
        /// </summary>
        public static bool IsInstalling { get; private set; }
        /// <summary>
        /// True only while the archive is being transferred; DownloadAndInstallDragon clears it as
        /// soon as DownloadFile returns, successful or not.
        /// </summary>
        public static bool IsDownloading { get; private set; }
        /// <summary>
        /// Set by AbortDragonInstallation and reset at the start of each DragonInstallation.
        /// DownloadFile polls it once per second, and DownloadAndInstallDragon checks it before
        /// unpacking.
        /// </summary>
        public static bool AbortInstallationRequested { get; private set; }

        public static bool IsDragonInstalled()
        {
            // An empty path from GetDragonsExecutableFile makes File.Exists return false.
            string executableFilePath = GetDragonsExecutableFile();
            return File.Exists(executableFilePath);
        }

        private static string GetDragonsExecutableFile()
        {
            // Reads the default value of the LocalServer32 key for a fixed CLSID, which holds the
            // executable registered for that COM class. A missing key or value gives null.
            string executableFilePath = (string)Registry.GetValue("HKEY_CLASSES_ROOT\\CLSID\\{dd100002-6205-11cf-ae61-0000e8a28647}\\LocalServer32", "", null);
            if (!String.IsNullOrEmpty(executableFilePath) && File.Exists(executableFilePath))
            {
                return executableFilePath;
            }
            // Returns an empty string, never null, so callers can pass the result straight to
            // File.Exists.
            return String.Empty;
        }

        /// <summary>
        /// Returns true only when the application is not in player mode or the executable is
        /// already present. Starting an install, one already running, a cancelled choice and errors
        /// all return false. The download itself continues in the background after this method
        /// returns.
        /// </summary>
        public static bool DragonInstallation()
        {
            if (!ValreRiaIni.IsPlayer)
            {
                return true;
            }
            MessageDialog messageDialog = new MessageDialog();

            try
            {
                string executableFilePath = GetDragonsExecutableFile();
                if (File.Exists(executableFilePath))
                {
                    return true;
                }
                // A second request during an install only repeats the "download running" balloon;
                // the ?. skips it if the icon has already been disposed.
                if (Dragon.IsInstalling)
                {
                    InstallationNotifyIcon?.ShowBalloonTip(20000, RalviDor.Localization.ucWFToolbar.DragonDownloadBalloonTipHeader, RalviDor.Localization.ucWFToolbar.DragonDownloadBalloonTipDownloadlaeuft, ToolTipIcon.Info);
                    messageDialog = null;
                    return false;
                }
                // Cleared before the dialog so an abort from an earlier run cannot cancel this
                // one. It is checked again after the dialog closes.
                Dragon.AbortInstallationRequested = false;

                // Show selection window and wait for input
                var selectionWindow = new WindowInstallDragonVersion();
                selectionWindow.ShowDialog();
                // Values above -1 mean a version was chosen; DownloadAndInstallDragon takes 0 as
                // the first archive and any other value as the second.
                int choosenDragonInstall = selectionWindow.choosenInstallVersion;
                if (choosenDragonInstall > -1 && !Dragon.AbortInstallationRequested)
                {
                    // The icon is created only after a valid choice, so the progress handler and
                    // the final balloon always have an icon while a download runs.
                    InstallationNotifyIcon = new NotifyIcon
                    {
                        Icon = new Icon(RalviDor.Properties.Resources.DN_Icon_transparent_2_32x32, new System.Drawing.Size(128, 128)),
                        Visible = true,
                    };
                    Dragon.IsInstalling = true;
                    Dragon.IsDownloading = true;

                    Dragon.HasShownMessage = false;
                    Dragon.InstallationNotifyIcon.ShowBalloonTip(20_000, RalviDor.Localization.ucWFToolbar.DragonDownloadBalloonTipHeader, RalviDor.Localization.ucWFToolbar.DragonDownloadBalloonTipDownloadStart, ToolTipIcon.Info);

                    // Not awaited. The continuation runs FinishDragonInstallation whether the task
                    // completes or faults, which is what clears IsInstalling again.
                    DownloadAndInstallDragon(choosenDragonInstall).ContinueWith(FinishDragonInstallation);
                    messageDialog = null;
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Only errors from the synchronous part land here, such as the registry read or
                // the dialog; download errors are handled inside DownloadFile and
                // FinishDragonInstallation.
                Dragon.LogTrace("Error by downloading and starting dragon setup: " + ex.Message);
                messageDialog.ShowMessage(RalviDor.Localization.ucWFToolbar.DragonDownloadDialogServerNichtErreichbar, RalviDor.Localization.ucWFToolbar.DragonDownloadBalloonTipHeader, false, 1, null, 3);
            }

            messageDialog = null;
            return false;
        }

        public static void AbortDragonInstallation()
        {
            Dragon.AbortInstallationRequested = true;
        }

        /// <summary>
        /// Downloads to a ".downloading" file, renames it to "dragon.zip", and then unpacks and
        /// runs setup on a pool thread. An exception at any step faults the returned task and is
        /// reported by FinishDragonInstallation.
        /// </summary>
        private async static Task DownloadAndInstallDragon(int choosenDragonInstall)
        {
            // If the folder lookup fails, the user's temp folder is used instead.
            string downloadsPath = GetDownloadsPath() ?? Path.GetTempPath();
            string downloadFilePath = Path.Combine(downloadsPath, "dragon.zip.downloading");
            // Removes a partial file left by an earlier run; File.Delete does nothing when the
            // file does not exist.
            File.Delete(downloadFilePath);
            string url = "";
            // Choice 0 selects the first archive, and every other value selects the second.
            if(choosenDragonInstall == 0)
            {
                url = "http://dl.example/dl_counter.pl?datei=http://downloads.example/Dragon/Dragon15_30Tage_Testinstallation.zip";
            } else {
                url = "http://dl.example/dl_counter.pl?datei=http://downloads.example/Dragon/Dragon15Pro_30Tage_Testinstallation.zip";
            }
            string successMessageTitle = RalviDor.Localization.ucWFToolbar.DragonDownloadBalloonTipHeader;
            string successMessageText = RalviDor.Localization.ucWFToolbar.DragonDownloadBalloonTipDownloadFinished;
            // This is a stall timeout: DownloadFile gives up when no progress event arrives for 30
            // seconds, however long the whole transfer takes.
            TimeSpan timeout = TimeSpan.FromSeconds(30);
            await DownloadFile(url, downloadFilePath, timeout);

            // DownloadFile reports its own failures and does not throw for them. When it has
            // deleted the partial file, the move below throws, the task faults, and
            // HasShownMessage stops FinishDragonInstallation from showing a second dialog.
            Dragon.IsDownloading = false;
            // Wenn der Download abgebrochen wurde
            if (Dragon.AbortInstallationRequested)
            {
                return;
            }
            // The extension is stripped, so "dragon.zip.downloading" becomes "dragon.zip". Any
            // older file with that name is deleted first because File.Move fails when the
            // destination already exists.
            if (downloadFilePath.EndsWith(".downloading", StringComparison.OrdinalIgnoreCase))
            {
                string renamedFilePath = downloadFilePath.Remove(downloadFilePath.Length - ".downloading".Length);
                File.Delete(renamedFilePath);
                File.Move(downloadFilePath, renamedFilePath);
                downloadFilePath = renamedFilePath;
            }
            // Immer noch asynchron bzw. nebenläufig auf einem neuen Thread ausführen, da die Installation ansonsten noch mit ausgeführt wird, wenn ValreRia den Dragon-Start schon angekickt hat -> man müsste erst ValreRia neu starten
            await Task.Run(() => UnpackAndInstallDragon(successMessageTitle, successMessageText, downloadFilePath));
        }

        /// <summary>
        /// Queries a known folder by GUID through SHGetKnownFolderPath and returns its path, or
        /// null when the call reports a negative HRESULT.
        /// </summary>
        private static string GetDownloadsPath()
        {
            //Constants:
            Guid defaultDownloadsFolderGuid = new Guid("374DE290-123F-4565-9164-39C4925E467B");
            // No flags means default retrieval, and the zero token means the current user.
            uint methodFlags = 0; //00000000

            //Work:
            int getDownloadsHResult = SHGetKnownFolderPath(defaultDownloadsFolderGuid, methodFlags, IntPtr.Zero, out IntPtr unmanagedDestinationAdress);
            // A negative HRESULT is a failure code, so the output pointer is not read.
            string downloadsFolder = getDownloadsHResult < 0 ? null : Marshal.PtrToStringUni(unmanagedDestinationAdress);
            // The function allocates the path string with CoTaskMemAlloc, so it must be released
            // with FreeCoTaskMem after it has been copied into a managed string.
            Marshal.FreeCoTaskMem(unmanagedDestinationAdress);

            //Result:
            return downloadsFolder;
        }

        /// <summary>
        /// Polls the transfer once per second and stops on abort, on a stall, or when the download
        /// task ends. The stall check starts only after the first progress event. On abort, stall
        /// or error, the partial file is deleted and the server-unreachable message is shown.
        /// </summary>
        private static async Task DownloadFile(string url, string output, TimeSpan timeout)
        {
            using (WebClient wcl = new WebClient())
            {
                // The logged-on user's network credentials are sent, so servers or proxies that
                // need Windows authentication can be passed.
                wcl.Credentials = CredentialCache.DefaultNetworkCredentials;
                DateTime? lastReceived = null;
                // Shows received / total in the tray tooltip and records the time of the last
                // progress. Received bytes are always shown in GB, while the total uses a scaled
                // unit. For example, 1,610,612,736 of 3,221,225,472 bytes shows as "1.500 GB /
                // 3.000 GB", with the decimal separator of the current culture.
                wcl.DownloadProgressChanged += (object o, DownloadProgressChangedEventArgs e) =>
                {
                    var totalBytesStr = FormatBytes(e.BytesReceived, true, true);
                    var currentBytesStr = FormatBytes(e.TotalBytesToReceive, true, false);
                    InstallationNotifyIcon.Text = RalviDor.Localization.Dragon.DownloadProgress + " " + totalBytesStr + " / " + currentBytesStr;
                    lastReceived = DateTime.Now;
                };
                Task download = wcl.DownloadFileTaskAsync(url, output);
                while (true)
                {
                    if (Dragon.AbortInstallationRequested)
                    {
                        break;
                    }
                    if (lastReceived.HasValue)
                    {
                        // Progress older than the timeout ends the loop. For example, with a
                        // 30-second timeout, a last event 31 seconds ago stops it.
                        TimeSpan? delta = DateTime.Now - lastReceived;
                        if (!(delta.HasValue && delta < timeout))
                        {
                            break; //download has made no progress before timeout
                        }
                    }
                    // Waits at most one second, or less if the download finishes first, so abort
                    // and stall checks run about once per second.
                    await Task.WhenAny(Task.Delay(1000), download);
                    // IsCompleted is also true for faulted and cancelled tasks; the extra checks
                    // make every way of ending explicit.
                    if (download.IsCompleted || download.IsCanceled || download.Exception != null)
                    {
                        break;
                    }
                }

                AggregateException exception = download.Exception;
                // The download counts as cancelled when the loop left while the download was still
                // running, after an abort or a stall. A faulted download counts as exception
                // instead.
                bool cancelled = !download.IsCompleted && exception == null;

                if (cancelled)
                {
                    // Asks WebClient to stop the running transfer; the file may stay locked
                    // briefly afterwards, hence the retry loop below.
                    wcl.CancelAsync();
                }

                if (cancelled || exception != null)
                {
                    // Tries up to 10 times, one second apart, to delete the partial file. After
                    // the tenth failure the file is left in place and the method carries on.
                    int fails = 0;
                    //wait until file is deletable
                    while (true)
                    {
                        try
                        {
                            File.Delete(output);
                            break;
                        }
                        catch
                        {
                            //timeout if too many fails
                            fails++;
                            if (fails >= 10)
                            {
                                break;
                            }
                            await Task.Delay(1000);
                        }
                    }
                }

                MessageDialog messageDialog = new MessageDialog();

                // Both an error and a cancellation show the same server-unreachable message and
                // set HasShownMessage. A user abort also ends here, because it leaves the download
                // unfinished.
                if (exception != null)
                {
                    Dispatcher.CurrentDispatcher.Invoke(() =>
                    {
                        Dragon.HasShownMessage = true;
                        messageDialog.ShowMessage(RalviDor.Localization.ucWFToolbar.DragonDownloadDialogServerNichtErreichbar, RalviDor.Localization.ucWFToolbar.DragonDownloadBalloonTipHeader, false, 1, null, 3);
                    });
                }

                if (cancelled)
                {
                    Dispatcher.CurrentDispatcher.Invoke(() =>
                    {
                        Dragon.HasShownMessage = true;
                        messageDialog.ShowMessage(RalviDor.Localization.ucWFToolbar.DragonDownloadDialogServerNichtErreichbar, RalviDor.Localization.ucWFToolbar.DragonDownloadBalloonTipHeader, false, 1, null, 3);
                    });
                }
                messageDialog = null;
            }
        }

        /// <summary>
        /// Formats a byte count with three decimals in the current culture. With inGB the value is
        /// always divided down to GB and i stays at 3, giving "GB". Otherwise it is divided by 1024
        /// while at least 1024 remains, and the number of divisions picks the suffix.
        /// </summary>
        static string FormatBytes(long bytes, bool withSuffix, bool inGB)
        {
            string[] Suffix = { "B", "KB", "MB", "GB", "TB" };
            // Index 3 is "GB", the suffix used when inGB skips the loop.
            int i = 3;
            double dblBytes = bytes;

            //für Dragon hier immer GB setzen
            if (!inGB)
            {
                // Example: 1536 bytes enter the loop once, giving dblBytes 1.5 and i 1, so the
                // result is "1.500 KB". Values under 1024 skip the loop and stay in "B".
                for (i = 0; i < Suffix.Length && bytes >= 1024; i++, bytes /= 1024)
                {
                    dblBytes = bytes / 1024.0;
                }
            }
            else
            {
                // Example: 1,610,612,736 bytes divided by 1024 three times gives 1.5 GB.
                dblBytes = bytes / 1024.0 / 1024.0 / 1024.0;
            }
            return withSuffix ? $"{dblBytes:F3} {Suffix[i]}" : $"{dblBytes:F3}";
        }

        /// <summary>
        /// Runs on a pool thread via Task.Run. Any exception faults the installation task and
        /// reaches FinishDragonInstallation. The method returns only after setup exits.
        /// </summary>
        private static void UnpackAndInstallDragon(string successMessageTitle, string successMessageText, string downloadFilePath)
        {
            //unzip folder to windows temp directory
            string tempFolder = Path.Combine(Path.GetTempPath(), "Dragon");
            // The extraction folder is emptied first because ZipFile.ExtractToDirectory throws
            // when a target file already exists.
            if (Directory.Exists(tempFolder))
            {
                Directory.Delete(tempFolder, recursive: true);
            }
            //Unpack Zip to directory, create directories that do not exist yet
            ZipFile.ExtractToDirectory(downloadFilePath, tempFolder);
            //remove downloaded file
            File.Delete(downloadFilePath);
            //start dragon setup
            InstallationNotifyIcon.ShowBalloonTip(20_000, successMessageTitle, successMessageText, ToolTipIcon.Info);

            // Setup is started as "DNSetup.exe" from the extracted folder, which is set as the
            // working directory.
            Process process = new Process();
            process.StartInfo.WorkingDirectory = tempFolder;
            process.StartInfo.FileName = "DNSetup.exe";
            //nur ab windows 6 (vista)
            if (Environment.OSVersion.Version.Major >= 6)
            {
                // The "runas" verb asks Windows for elevation, so the user sees a UAC prompt
                // before setup starts.
                process.StartInfo.Verb = "runas";
            }
            process.Start();
            // Waiting here keeps the task, and with it IsInstalling, active until setup exits.
            // Only then does FinishDragonInstallation dispose the tray icon.
            process.WaitForExit();
        }

        /// <summary>
        /// Starts a program with its own folder as working directory; a start failure is only
        /// logged.
        /// </summary>
        private static void StartProgram(string fileName)
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo(fileName);
                info.WorkingDirectory = Path.GetDirectoryName(fileName);
                Process.Start(info);
            }
            catch (Exception ex)
            {
                Dragon.LogTrace(fileName + "konnte nicht gestartet werden: " + ex.Message);
            }
        }

        /// <summary>
        /// Continuation for every outcome of the installation task. Interlocked.Exchange takes the
        /// icon and clears the shared field in one step, so only one caller can dispose it.
        /// </summary>
        private static void FinishDragonInstallation(Task task)
        {
            //Schließe InstallationNotification
            var notifyIcon = Interlocked.Exchange(ref InstallationNotifyIcon, null);
            notifyIcon?.Dispose();

            // Both flags are cleared before the error report, so a new installation can be started
            // even while the error dialog is open.
            Dragon.IsDownloading = Dragon.IsInstalling = false;
            // Only faulted tasks are reported. A task that ended normally after an abort or a
            // failed download shows nothing more here.
            if (task.IsFaulted)
            {
                Dragon.LogTrace("Error by downloading and starting dragon setup: " + task.Exception.Message);
                if (!Dragon.HasShownMessage)
                {
                    // The dialog is shown on a new STA thread because the continuation does not
                    // run on one. It appears only if DownloadFile has not already shown a message.
                    Thread messageDialogThread = new Thread(new ThreadStart(ShowDragonDownloadErrorMessage));
                    messageDialogThread.SetApartmentState(ApartmentState.STA);
                    messageDialogThread.Start();
                }
            }
        }

        // Runs on a separate STA thread, because the continuation of the async Task is not an STA thread
        private static void ShowDragonDownloadErrorMessage()
        {
            // Uses the same server-unreachable text and arguments as DragonInstallation and
            // DownloadFile, so every download failure reports the same message.
            MessageDialog messageDialog = new MessageDialog();
            messageDialog.ShowMessage(RalviDor.Localization.ucWFToolbar.DragonDownloadDialogServerNichtErreichbar, RalviDor.Localization.ucWFToolbar.DragonDownloadBalloonTipHeader, false, 1, null, 3);
            messageDialog = null;
        }
    }
}
