/*
 * Static helpers behind the dictation folder tree, covering dropped images, the chart entries in
 * ValreRiaIni, the send-type note and the e-mail provider settings. The chart methods share one
 * scheme: they walk the ChPath slots upward, compare paths lower-cased, and read or write the
 * ChartTypist value of the matching slot as names joined by "@@" with a closing "@@". SetSendType
 * hands the dialog to DontShowSendMsgAgain and stores its don't-show-again answer in ValreRiaIni.
 * The e-mail dialog loads an EMailProviderData object from XML, fills the window from it, and
 * writes the object back only when the dialog is confirmed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace RalviDor
{
    /// <summary>
    /// Static helpers for the dictation folder tree. Chart entries are kept in ValreRiaIni as
    /// numbered pairs of "ChPath" and "ChartTypist" keys in slots 1 to 99.
    /// </summary>
    public class TreeViewHelper
    {
        /// <summary>
        /// Extensions are listed lower-case with a leading dot, so a file's extension matches an
        /// entry only after it has been lower-cased; for example, ".PDF" as returned for
        /// "Report.PDF" matches nothing until it is lower-cased.
        /// </summary>
        internal static string[] strArrAllowedDropExtensions = new string[]{ ".docx", ".doc", ".rtf", ".txt", ".pdf", ".xlsx", ".xls",
                                                                             ".pptx", ".ppt", ".odt", ".ods", ".odp",
                                                                             ".jpg", ".png", ".gif", ".bmp" };

        #region DnD workflow
        /// <summary>
        /// Every member has an explicit value and the values run without gaps from 0 to 54, so an
        /// int cast to this type gives a named member only inside that range.
        /// </summary>
        public enum ProcessingWFTreeKeys
        {
            SelectedNode            = 0,
            IsDragonInstalled       = 1,
            IsAutoDragonPlayerChecked = 2,
            IsAutoDragonRecorderChecked = 3,
            KontaktOrdnerAnlegen    = 4,
            DiktatbaumLinksLayout   = 5,
            LokalerDiktatbaum       = 6,
            NetzDiktatbaum          = 7,
            LaptopModusAn           = 8,
            OeffneArbeitsliste      = 9,
            AnlegenParent           = 10,
            AusgeblendeteOrdnerEinblenden = 11,
            NurUeberwachteOrdnerAnzeigen = 12,
            LeseBenutzerParameter   = 13,
            MarkierteEintraegeEinfuegen = 14,
            ValreRiaKontaktBearbeiten = 15,
            BenutzerProfilBGSRZuordnen = 16,
            Ausblenden              = 17,
            AlsFavoritFestlegen     = 18,
            GetFolderCheckList      = 19,
            RemoveFromFolderCheckList = 20,
            AddFolderCheck          = 21,
            AutomatischeHintergrundSpracherkennungAktiviert = 22,
            AutomatischeHintergrundSpracherkennungDeaktiviert = 23,
            AutoDragonAktivieren    = 24,
            SendenAnDragonFuerValreRiaAktiviert = 25,
            SendenAnDragonFuerValreRiaDeaktiviert = 26,
            LoescheDiktatOrdner     = 27,
            DiktatordnerUmbennenen  = 28,
            DiktatOrdnerAnsichtSchliessen = 29,
            ErledigteLoeschen       = 30,
            DokumenteImportieren    = 31,
            PlayerDnDAbo            = 32,
            ImportSclipDragDrop     = 33,
            ToDocumentFolder        = 34,
            FolderCheckEnabled      = 35,
            FolderCheckDisabled     = 36,
            StandardDragDrop        = 37,
            AutomatischerAppVersandAktivieren = 38,
            BenutzerChannel         = 39,
            ValreRiaMailOutlookImport = 40,
            UpdateStatisticTree     = 41,
            GetChannelActive        = 42,
            DiktatAnsicht           = 43,
            ErledigteSyncDiktate    = 44,
            GotFocus                = 45,
            OwnUserFile             = 46,
            DocumentBackToCloudList = 47,
            OeffneDiktatverwaltung  = 48,
            IsDragonAbo             = 49,
            EMailProviderRefresh    = 50,
            StartDGAuto             = 51,
            isPlayerRecorderBusy    = 52,
            SendOwnUserInfo         = 53,
            RDPLaufwerkSync         = 54
        }

        /// <summary>
        /// Plain holder with three settable properties and no checks; the two strings start empty.
        /// </summary>
        internal class DropFilesList
        {
            private string fileExtension = "";
            public string FileExtension
            {
                get { return fileExtension; }
                set
                {
                    fileExtension = value;
                }
            }
            private string folderPath = "";
            public string FolderPath
            {
                get { return folderPath; }
                set
                {
                    folderPath = value;
                }
            }
            /// <summary>
            /// Starts null and has to be assigned through FileList before items can be added to it.
            /// </summary>
            private List<string> filesList;
            public List<string> FileList
            {
                get { return filesList; }
                set
                {
                    filesList = value;
                }
            }
        }
        #endregion DnD workflow
        #region channelStuff
        /// <summary>
        /// chnNone has the value 0, so it is what default(enuChannel) or an unassigned field of
        /// this type holds.
        /// </summary>
        public enum enuChannel
        {
            chnNone = 0,
            chnDropbox = 1,
            chnBitTorrent = 2,
            chnWLAN = 3,
            chnGmail = 4,
            chnEMail = 5,
            chnDeSync = 6
        }
        #endregion channelStuff

        private static string _debugName = "";

        /// <summary>
        /// The getter returns the fixed text "TreeViewHelper" whatever the setter stored, so every
        /// DebugFile call in this class is tagged with that name.
        /// </summary>
        private static string debugName
        {
            get { return "TreeViewHelper"; }
            set { _debugName = value; }
        }

        /// <summary>
        /// Bitmaps in druckfreie jpg umwandeln
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns>die evtl. gekonvertierte Datei</returns>
        internal static string ConvertBitmapToJPG(string filePath)
        {
            string originalFilePath = filePath;
            // The last four characters are taken as the extension, so only three-letter extensions
            // can match: "scan.PNG" gives ".png", while a path shorter than four characters makes
            // Substring throw.
            string originalExtension = originalFilePath.Substring(originalFilePath.Length - 4).ToLower();
            // The target is everything before the last dot plus ".jpg", so "C:\Scans\page.bmp" is
            // converted into "C:\Scans\page.jpg" in the same folder.
            if (originalExtension == ".png" || originalExtension == ".bmp")
            {
                // es ist ein PNG oder BMP; in ein jpg konvertieren
                string newFilePath = originalFilePath.Substring(0, originalFilePath.LastIndexOf(".")) + ".jpg";
                // Bitmap.FromFile keeps the source file open until the bitmap is disposed, so the
                // file can't be deleted before the Dispose call further down.
                Bitmap sourceBMP = (Bitmap)Bitmap.FromFile(originalFilePath);

                // Drawing onto a fresh bitmap that was cleared to white turns the transparent
                // areas of a PNG white, since JPEG stores no alpha channel.
                using (Bitmap destinationBMP = new Bitmap(sourceBMP.Width, sourceBMP.Height))
                {
                    using (Graphics graphicsDest = Graphics.FromImage(destinationBMP))
                    {
                        graphicsDest.Clear(System.Drawing.Color.White);
                        graphicsDest.DrawImage(sourceBMP, 0, 0, sourceBMP.Width, sourceBMP.Height);
                    }
                    System.Drawing.Imaging.Encoder myEncoder = System.Drawing.Imaging.Encoder.Quality;
                    // The quality value 95 is on the 0 to 100 scale used by the JPEG encoder.
                    EncoderParameter myEncoderParameter = new EncoderParameter(myEncoder, 95L);
                    // ImageFormat.Jpeg.ToString() gives "Jpeg", so after ToLower the lookup asks
                    // for the MIME type "image/jpeg".
                    ImageCodecInfo myImageCodecInfo = GetEncoderInfo("image/" + ImageFormat.Jpeg.ToString().ToLower());
                    System.Drawing.Imaging.EncoderParameters myEncoderParameters = new System.Drawing.Imaging.EncoderParameters(1);
                    myEncoderParameters.Param[0] = myEncoderParameter;
                    destinationBMP.Save(newFilePath, myImageCodecInfo, myEncoderParameters);
                }
                // The source is released only after the destination has been saved, because the
                // drawing above still reads from it.
                sourceBMP.Dispose();
                // The returned path switches to the JPG only when the new file exists; the
                // original is deleted only when its path contains "_dnsclip" in any case, and
                // every other original stays next to the new JPG.
                if (File.Exists(newFilePath))
                {
                    if (originalFilePath.ToLower().IndexOf("_dnsclip")>-1)
                    {
                        File.Delete(originalFilePath);
                    }
                    originalFilePath = newFilePath;
                }
            }
            // Gives the .jpg path after a successful conversion and the unchanged input for every
            // other extension or when no file was written.
            return originalFilePath;
        }

        /// <summary>
        /// Walks the installed GDI+ encoders in order and returns the first whose MimeType equals
        /// the argument exactly, which makes the comparison case-sensitive; it returns null when
        /// none matches.
        /// </summary>
        internal static ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            int j;
            ImageCodecInfo[] encoders;
            encoders = ImageCodecInfo.GetImageEncoders();
            for (j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            return null;
        }

        // File send-Funktion fuer Dateien im Dictat/Schreibwerk-Ordner automatisch oder manuell einstellen
        internal static bool SetSendType(bool lastChecked, string userName, string pathName, bool isAutoSend)
        {
            // A box that was already checked comes back unchanged and no dialog is shown.
            // Otherwise the result becomes true either when the note of the chosen send type is
            // switched off (DontShowSendAutomatically/ManuallyMsgAgain) or when the user confirms it.
            if (lastChecked==false)
            {
                // isAutoSend chooses which of the two ValreRiaIni flags is read here and set
                // below, so the automatic and the manual note are suppressed independently of each
                // other.
                if ((isAutoSend ? ValreRiaIni.DontShowSendAutomaticallyMsgAgain : ValreRiaIni.DontShowSendManuallyMsgAgain) == false)
                {
                    // The chosen text serves as a template whose [FolderName] and [UserName]
                    // markers are filled in by DontShowSendMsgAgain.
                    string message = isAutoSend == true ? RalviDor.Localization.NewContact.SendAutomaticallyUsageNote_2Params: RalviDor.Localization.NewContact.SendManuallyUsageNote_1Param;
                    // lastChecked travels by ref: a confirmed dialog sets it to true even when the
                    // user clears the don't-show-again box, and the return value only decides
                    // whether the flag gets stored.
                    if (DontShowSendMsgAgain(message, userName, pathName, ref lastChecked)==true)
                    {
                        if (isAutoSend == true)
                        {
                            ValreRiaIni.DontShowSendAutomaticallyMsgAgain = true;
                        }
                        else
                        {
                            ValreRiaIni.DontShowSendManuallyMsgAgain = true;
                        }
                    }
                }
                else
                {
                    // When the note is already suppressed, the box becomes checked at once and no
                    // dialog is shown.
                    lastChecked = true;
                }
            }
            return lastChecked;

        }

        /// <summary>
        /// The folder text falls back first to userName and then to a localized default, and
        /// userName falls back to its own default; with folderName "" and userName "TYPIST1", both
        /// markers become "TYPIST1".
        /// </summary>
        internal static bool DontShowSendMsgAgain(string message, string userName, string folderName, ref bool lastChecked)
        {
            if (String.IsNullOrEmpty(folderName))
            {
                folderName = userName;
            }
            // This second check applies only when folderName and userName were both empty.
            if (String.IsNullOrEmpty(folderName))
            {
                folderName = RalviDor.Localization.NewContact.SendUsageNoteDefaultFolderName;
            }
            if (String.IsNullOrEmpty(userName))
            {
                userName = RalviDor.Localization.NewContact.SendUsageNoteDefaultUserName;
            }
            // Replace matches the markers case-sensitively, so a marker written in another case
            // stays in the text.
            message = message.Replace("[FolderName]", folderName)
                             .Replace("[UserName]", userName);
            MessageWindow dmw = new MessageWindow(message);
            // The dialog opens with DontShowAgain already set to true and with a cancel button;
            // after OK, the value as the user left it is returned.
            dmw.DontShowAgain = true;
            dmw.ShowCancelButton = true;
            // ShowDialog returns bool?, so only an explicit true counts as confirmation;
            // cancelling or closing the dialog returns false and leaves lastChecked unchanged.
            if (dmw.ShowDialog() == true)
            {
                lastChecked = true;
                return dmw.DontShowAgain;
            }
            return false;
        }

        /// <summary>
        /// liest eventuelle Drehinformationen aus der Digiclip-Datei aus,
        /// dreht das Bild und speichert die Datei ggf.
        /// </summary>
        /// <param name="fileName">Digiclip-Datei</param>
        /// <returns></returns>
        internal static string RotateImge(string fileName)
        {
            // Stays at no change unless the image carries a property item whose value maps to
            // another RotateFlipType.
            RotateFlipType flip = RotateFlipType.RotateNoneFlipNone;
            // Image.FromFile keeps the file open, which is why the image is disposed before
            // File.Delete replaces the file.
            System.Drawing.Image img = System.Drawing.Image.FromFile(fileName);

            System.Drawing.Imaging.PropertyItem[] pi = img.PropertyItems;
            foreach (System.Drawing.Imaging.PropertyItem Item in pi)
            {
                // Only the property item with Id 274 is looked at; its first two bytes are read as
                // an Int16 and mapped to a RotateFlipType by the switch.
                if (Item.Id == 274)
                {
                    // For example, 6 maps to Rotate90FlipNone and 3 to Rotate180FlipNone, while 1
                    // and any value outside 1 to 8 mean no change.
                    switch (BitConverter.ToInt16(Item.Value, 0))
                    {
                        case 1:
                            flip = RotateFlipType.RotateNoneFlipNone;
                            break;
                        case 2:
                            flip = RotateFlipType.RotateNoneFlipX;
                            break;
                        case 3:
                            flip = RotateFlipType.Rotate180FlipNone;
                            break;
                        case 4:
                            flip = RotateFlipType.Rotate180FlipX;
                            break;
                        case 5:
                            flip = RotateFlipType.Rotate90FlipX;
                            break;
                        case 6:
                            flip = RotateFlipType.Rotate90FlipNone;
                            break;
                        case 7:
                            flip = RotateFlipType.Rotate270FlipX;
                            break;
                        case 8:
                            flip = RotateFlipType.Rotate270FlipNone;
                            break;
                        default:
                            flip = RotateFlipType.RotateNoneFlipNone;
                            break;
                    }
                    // A value of 1 or an unknown value leaves the file on disk untouched.
                    if (flip != RotateFlipType.RotateNoneFlipNone)
                    {
                        img.RotateFlip(flip);
                        // Removing the item after the turn keeps the saved file from carrying the
                        // value that caused this rotation.
                        img.RemovePropertyItem(274);
                        // "D:\clips\photo.jpg" is saved as "D:\clips\photo-save.jpg" in JPEG
                        // format, whatever the extension. The original is then deleted and the new
                        // file moved to the old name, so the caller's path stays valid.
                        string newFileName = fileName.Substring(0, fileName.LastIndexOf(".")) + "-save" + fileName.Substring(fileName.LastIndexOf("."));
                        img.Save(newFileName, ImageFormat.Jpeg);
                        img.Dispose();
                        File.Delete(fileName);
                        File.Move(newFileName, fileName);
                    }
                }
            }
            img.Dispose();
            // Always returns the name it was given, whether or not the file was rewritten.
            return fileName;
        }

        /// <summary>
        /// wenn ein neuer Ordner aufgemacht wird, wird dieser im Diagramm als Sprecherordner eingetragen
        /// </summary>
        /// <param name="pathOfFolder"></param>
        /// <param name="folderName"></param>
        internal static void SetFolderToChart(string pathOfFolder, string folderName)
        {
            // nextIndex will hold the slot whose ChPath equals the path, and emptyIndex the first
            // slot with an empty ChPath; -1 means none was found.
            int nextIndex = -1;
            int emptyIndex = -1;
            // Names added here are stored upper-case, and the comparisons below ignore case
            // anyway.
            folderName = folderName.ToUpper();
            List<string> userList = new List<string>();
            DebugFile.SetDebugText(debugName, 8, "SetFolderToChart Foldername: ", folderName, false);
            // The scan stops at the first matching slot or at the first empty ChPath, so a path
            // stored in a slot after an empty one isn't found, and a new entry goes into the empty
            // slot instead.
            for (int iInd = 1; iInd < 100; iInd++)
            {
                string currentFolder = ValreRiaIni.ReadStringWithIndex("ChPath", iInd).ToLower();
                if (currentFolder == pathOfFolder.ToLower())
                {
                    nextIndex = iInd;
                    string currentFolderName = ValreRiaIni.ReadStringWithIndex("ChartTypist", iInd);
                    // A value without "@@" leaves userList empty, so that slot is rewritten
                    // holding only the new name.
                    if (currentFolderName.IndexOf("@@") > -1)
                    {
                        // Splitting "A@@B@@" gives "A", "B" and a trailing ""; Remove drops only
                        // that first empty element.
                        userList = Regex.Split(currentFolderName, "@@").ToList<string>();
                        userList.Remove("");
                    }
                    break;
                }
                else
                {
                    if (currentFolder == "" && emptyIndex == -1)
                    {
                        emptyIndex = iInd;
                        break;
                    }
                }
            }
            // When no slot matches and no slot up to 99 is empty, nothing is written.
            if (nextIndex == -1)
            {
                if (emptyIndex != -1)
                {
                    ValreRiaIni.WriteStringWithIndex("ChPath", pathOfFolder, emptyIndex);
                    userList.Add(folderName);
                    // For a new slot and the name "typist1", the value written is "TYPIST1@@".
                    string currentFolderName2 = string.Join("@@", userList.ToArray()) + "@@";
                    ValreRiaIni.WriteStringWithIndex("ChartTypist", currentFolderName2, emptyIndex);
                }
            }
            else
            {
                var userInChart = from s in userList
                                  where s.ToLower() == folderName.ToLower()
                                  select s;
                // A name that is already present in any case isn't added a second time, and the
                // slot isn't rewritten.
                if (userInChart.ToList().Count == 0)
                {
                    userList.Add(folderName);
                    string currentFolderName3 = string.Join("@@", userList.ToArray()) + "@@";
                    ValreRiaIni.WriteStringWithIndex("ChartTypist", currentFolderName3, nextIndex);
                }
            }
        }
        // versteckten Ordner als Sprecherordner im Chart entfernen
        internal static void RemoveFolderFromChart(string pathOfFolder, string folderName)
        {
            int nextIndex = -1;
            folderName = folderName.ToUpper();
            List<string> userList = new List<string>();
            // Unlike SetFolderToChart, this scan goes past empty slots and searches all of them up
            // to 99 for the path.
            for (int iInd = 1; iInd < 100; iInd++)
            {
                string currentFolder = ValreRiaIni.ReadStringWithIndex("ChPath", iInd).ToLower();
                if (currentFolder == pathOfFolder.ToLower())
                {
                    nextIndex = iInd;
                    string currentFolderName = ValreRiaIni.ReadStringWithIndex("ChartTypist", iInd);
                    if (currentFolderName.IndexOf("@@") > -1)
                    {
                        userList = Regex.Split(currentFolderName, "@@").ToList<string>();
                        userList.Remove("");
                    }
                    break;
                }
            }
            if (nextIndex != -1)
            {
                var userInChart = from s in userList
                                  where s.ToLower() == folderName.ToLower()
                                  select s;
                if (userInChart.ToList().Count > 0)
                {
                    // The remaining names are written back with a closing "@@", so removing the
                    // only name leaves the value "@@".
                    userList.Remove(folderName);
                    string currentFolderName2 = string.Join("@@", userList.ToArray()) + "@@";
                    ValreRiaIni.WriteStringWithIndex("ChartTypist", currentFolderName2, nextIndex);
                }
            }
        }
        // prueft, ob der gegebene Ordner in der Chart vorhanden ist
        internal static bool IsFolderInChart(string pathOfFolder, string folderName)
        {
            bool isInChart = false;
            int nextIndex = -1;
            List<string> userList = new List<string>();
            // The path is compared as given, with no trailing backslash added, so "C:\X" and
            // "C:\X\" count as different entries here.
            for (int iInd = 1; iInd < 100; iInd++)
            {
                string currentFolder = ValreRiaIni.ReadStringWithIndex("ChPath", iInd).ToLower();
                if (currentFolder == pathOfFolder.ToLower())
                {
                    nextIndex = iInd;
                    string currentFolderName = ValreRiaIni.ReadStringWithIndex("ChartTypist", iInd);
                    if (currentFolderName.IndexOf("@@") > -1)
                    {
                        userList = Regex.Split(currentFolderName, "@@").ToList<string>();
                    }
                    break;
                }
            }
            if (nextIndex != -1)
            {
                var userInChart = from s in userList
                                  where s.ToLower() == folderName.ToLower()
                                  select s;
                // The name is compared ignoring case; the result is also false when no slot holds
                // the path.
                isInChart = userInChart.ToList().Count > 0 ? true : false;
            }
            return isInChart;
        }

        /// <summary>
        /// Returns the stored names for the path together with the empty last element that Split
        /// leaves after the closing "@@"; an unknown path or a value without "@@" gives an empty
        /// list.
        /// </summary>
        internal static List<string> GetFoldersInChartList(string pathOfFolder)
        {
            List<string> result = new List<string>();
            int nextIndex = -1;
            List<string> userList = new List<string>();
            for (int iInd = 1; iInd < 100; iInd++)
            {
                string currentFolder = ValreRiaIni.ReadStringWithIndex("ChPath", iInd).ToLower();
                // A trailing backslash is appended once before comparing, so "C:\Dictation\A"
                // matches a stored "c:\dictation\a\".
                if (!pathOfFolder.EndsWith("\\")) pathOfFolder += "\\";
                if (currentFolder == pathOfFolder.ToLower())
                {
                    nextIndex = iInd;
                    string currentFolderName = ValreRiaIni.ReadStringWithIndex("ChartTypist", iInd);
                    if (currentFolderName.IndexOf("@@") > -1)
                    {
                        result = Regex.Split(currentFolderName, "@@").ToList<string>();
                    }
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Replaces the whole name list of the path rather than merging it, and upper-cases every
        /// name.
        /// </summary>
        internal static void SetFoldersInChartList(string pathOfFolder, List<string> listOfFolders)
        {
            List<string> result = new List<string>();
            int nextIndex = -1;
            int emptyIndex = -1;
            for (int iInd = 1; iInd < 100; iInd++)
            {
                string currentFolder = ValreRiaIni.ReadStringWithIndex("ChPath", iInd).ToLower();
                if (!pathOfFolder.EndsWith("\\")) pathOfFolder += "\\";
                if (currentFolder == pathOfFolder.ToLower())
                {
                    // nextIndex only records that a slot matched, and its value 0 is never used as
                    // a slot; the write uses iInd directly.
                    nextIndex = 0;
                    // ["a","b"] is stored as "A@@B@@", and an empty list as "@@".
                    ValreRiaIni.WriteStringWithIndex("ChartTypist", string.Join("@@", listOfFolders.ToArray()).ToUpper() + "@@", (int)iInd);
                    break;
                }
                else if(currentFolder=="")
                {
                    emptyIndex = iInd;
                    break;
                }
            }
            // When the path has no slot and all 99 slots are taken, nothing is written.
            if (nextIndex == -1)
            {
                if (emptyIndex != -1)
                {
                    ValreRiaIni.WriteStringWithIndex("ChPath", pathOfFolder, emptyIndex);
                    ValreRiaIni.WriteStringWithIndex("ChartTypist", string.Join("@@", listOfFolders.ToArray()).ToUpper() + "@@", (int)emptyIndex);
                }
            }
        }

        #region EMail Provider

        /// <summary>
        /// Einstellungen für E-Mail Anbieter anzeigen
        /// </summary>
        /// <returns>true, wenn der Dialog mit OK bestätigt und die Einstellungen gespeichert wurden</returns>
        internal static bool ShowEMailClientProviderSettingsDialog(int ownerHandle = 0, bool showProviderData = false)
        {
            // The settings live in %AppData%\ValreRia\WFEMailClient\EMailProviderData.xml. The
            // directory is created when missing, and from here on the variable folder holds the
            // file path.
            string folder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ValreRia", "WFEMailClient");
            if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
            // With no settings file, the dialog is filled from a newly constructed
            // EMailProviderData.
            EMailProviderData pdefRed = new EMailProviderData();
            folder = System.IO.Path.Combine(folder, "EMailProviderData.xml");
            XmlSerializer xSer = new XmlSerializer(typeof(EMailProviderData));
            // A file that can't be deserialized makes Deserialize throw, and the dialog is never
            // shown.
            if (File.Exists(folder))
            {
                StreamReader sr = new StreamReader(folder);
                pdefRed = (EMailProviderData)xSer.Deserialize(sr);
                sr.Close();
            }
            EMailSettingsWindow dlg = new EMailSettingsWindow();
            dlg.EMailAddress = pdefRed.EMailAdress;
            // The account name goes into ExchangeName only when it is neither empty nor the e-mail
            // address. On save, an empty ExchangeName falls back to the address, so the two stay
            // paired.
            if (!(new string[] { dlg.EMailAddress, "" }.Contains(pdefRed.EMailAccountName)))
            {
                dlg.ExchangeName = pdefRed.EMailAccountName;
            }
            dlg.ShowKnownProviderData = showProviderData;
            // An empty stored password stays empty instead of being passed to Decrypt.
            if (pdefRed.EMailAccountPassword != "")
            {
                dlg.Password = Encryption.ValreRiaIniEncryption.Decrypt(pdefRed.EMailAccountPassword);
            }
            else
            {
                dlg.Password = "";
            }
            dlg.UseExchange = pdefRed.UseExchange;
            // The dialog's IMAP fields are loaded from, and saved back to, the POP-named
            // properties YourPOPServer and PortPOP3.
            dlg.IMAPServer = pdefRed.YourPOPServer;
            dlg.IMAPPort = pdefRed.PortPOP3;
            dlg.IMAPName = pdefRed.YourIMAPName;
            dlg.IMAPEncryption = pdefRed.IMAPSSL;
            dlg.SMTPServer = pdefRed.YourSMTPServer;
            dlg.SMTPPort = pdefRed.PortSMTP;
            dlg.SMTPName = pdefRed.YourSMTPName;
            dlg.SMTPEncryption = pdefRed.SMTPSSL;
            // A non-zero handle makes that native window the dialog's owner through
            // WindowInteropHelper, which lets a WPF dialog be owned by a non-WPF window.
            if (ownerHandle != 0)
            {
                var wih = new System.Windows.Interop.WindowInteropHelper(dlg);
                wih.Owner = new IntPtr(ownerHandle);
            }
            // Only a confirmed dialog writes the file; cancelling leaves it unchanged and returns
            // false.
            if (dlg.ShowDialog() == true)
            {
                pdefRed.EMailAdress = dlg.EMailAddress;
                pdefRed.EMailAccountName = string.IsNullOrEmpty(dlg.ExchangeName) ? dlg.EMailAddress : dlg.ExchangeName;
                // The password is always encrypted on save, even when it is empty.
                pdefRed.EMailAccountPassword = Encryption.ValreRiaIniEncryption.Encrypt(dlg.Password);
                pdefRed.UseExchange = dlg.UseExchange;
                pdefRed.YourPOPServer = dlg.IMAPServer;
                pdefRed.PortPOP3 = dlg.IMAPPort;
                pdefRed.YourIMAPName = dlg.IMAPName;
                pdefRed.IMAPSSL = dlg.IMAPEncryption;
                pdefRed.YourSMTPServer = dlg.SMTPServer;
                pdefRed.PortSMTP = dlg.SMTPPort;
                pdefRed.YourSMTPName = dlg.SMTPName;
                pdefRed.SMTPSSL = dlg.SMTPEncryption;
                XmlSerializer xs = new XmlSerializer(typeof(EMailProviderData));
                // folder holds the XML file path at this point, and StreamWriter replaces the
                // file's previous content.
                TextWriter tw = new StreamWriter(folder);
                xs.Serialize(tw, pdefRed);
                tw.Close();
                return true;
            }
            return false;
        }

        #endregion EMail Provider
    }
}
