/*
 * Exposes a WinForms UserControl to COM that hosts a WPF tree control through an ElementHost and
 * relays calls in both directions. Inbound, COM callers call SetSpecificFunctions, which forwards
 * to the hosted tree and then turns some results into flat strings or arrays. Outbound, the hosted
 * tree raises ProcessingKey with an enum key and an object payload. The handler maps these to a
 * command name and a string, then raises this control's own ProcessingKey event, whose subscriber
 * can write a reply into the ref string. For some keys that reply is handed back to the tree. Both
 * directions force the control visible and write begin and end entries to DebugFile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace RalviDor
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(ITreeViewComHelperEvents))]
    [ComVisibleAttribute(true)]
    [Guid("A0741E6E-B79B-45CB-8700-B439B1C7A6A8")]
    public partial class ucTreeViewWFBridge : UserControl, ITreeView
    {
        private string debugName
        {
            get { return "ucTreeViewWFBridge"; }
            set { _debugName = value; }
        }
        private string _debugName = "";
        #region  ERST NEU hinzugefügt

        /// <summary>
        /// InitializeComponent must run first because it creates ucWFTree1, which the next line
        /// subscribes to.
        /// </summary>
        public ucTreeViewWFBridge()
        {
            InitializeComponent();
            ucWFTree1.ProcessingKey += ucWFTree1_ProcessingKey;
            ucWFTree1.Visibility = System.Windows.Visibility.Visible;
            this.Visible = true;
            DebugFile.SetDebugText(debugName, 16, "ucTreeViewWFBridge()", "Begin 1", false);

        }


        /// <summary>
        /// Returns null for every command that has no reply. Only the cases that set returnObject
        /// give the tree a value back, either the subscriber's string or, for IsDragonAbo, a bool.
        /// </summary>
        private object ucWFTree1_ProcessingKey(TreeViewHelper.ProcessingWFTreeKeys processKey, object keyValue)
        {
            DebugFile.SetDebugText(debugName, 16, "ucTreeViewWFBridge()", "ProcessingKey: " + processKey.ToString(), false);

            TreeViewHelper.DropFilesList DropFilesList = new TreeViewHelper.DropFilesList();

            // Cases that never read keyValue, such as IsDragonAbo and GotFocus, send this empty
            // string to the subscriber.
            string keyString = "";
            object returnObject = null;

            ucWFTree1.Visibility = System.Windows.Visibility.Visible;
            this.Visible = true;

            switch (processKey)
            {
                case TreeViewHelper.ProcessingWFTreeKeys.SendOwnUserInfo:
                    // Cases that call keyValue.ToString() require a non-null keyValue, because a
                    // null payload throws a NullReferenceException.
                    keyString = keyValue.ToString();
                    OnProcessingKey("SendOwnUserInfo", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.isPlayerRecorderBusy:
                    keyString = keyValue.ToString();
                    OnProcessingKey("IsPlayerRecorderBusy", "", ref keyString);
                    returnObject = keyString;
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.AutoDragonAktivieren:
                    keyString = keyValue.ToString();
                    OnProcessingKey("AutoDragon", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.EMailProviderRefresh:
                    keyString = keyValue.ToString();
                    OnProcessingKey("EMailProviderRefresh", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.IsDragonAbo:
                    OnProcessingKey("IsDragonAbo", "", ref keyString);
                    // Only the exact reply "1" yields true. Any other reply, including the
                    // unchanged empty string, yields false.
                    returnObject = keyString == "1" ? true : false;
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.OeffneDiktatverwaltung:
                    keyString = keyValue.ToString();
                    OnProcessingKey("OeffneDiktatverwaltung", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.DocumentBackToCloudList:
                    keyString = keyValue.ToString();
                    OnProcessingKey("DocumentBackToCloudList", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.OwnUserFile:
                    keyString = keyValue.ToString();
                    OnProcessingKey("OwnUserFile", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.GotFocus:
                    OnProcessingKey("GotFocus", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.ErledigteSyncDiktate:
                    keyString = keyValue.ToString();
                    OnProcessingKey("ErledigteSyncDiktate", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.DiktatAnsicht:
                    keyString = keyValue.ToString();
                    OnProcessingKey("DiktatAnsicht", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.GetChannelActive:
                    keyString = keyValue.ToString();
                    OnProcessingKey("GetChannelActive", "", ref keyString);
                    returnObject = keyString;
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.DiktatbaumLinksLayout:
                    keyString = keyValue.ToString();
                    OnProcessingKey("DiktatbaumLinksLayout", "", ref keyString);
                    break;
                // The outgoing command name is "SelectNode", not the enum name, so subscribers
                // must match on that string.
                case TreeViewHelper.ProcessingWFTreeKeys.SelectedNode:
                    keyString = keyValue.ToString();
                    OnProcessingKey("SelectNode", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.IsDragonInstalled:
                    keyString = keyValue.ToString();
                    OnProcessingKey("IsDragonInstalled", "", ref keyString);
                    returnObject = keyString;
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.IsAutoDragonPlayerChecked:
                    keyString = keyValue.ToString();
                    OnProcessingKey("IsAutoDragonPlayerChecked", "", ref keyString);
                    returnObject = keyString;
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.IsAutoDragonRecorderChecked:
                    keyString = keyValue.ToString();
                    OnProcessingKey("IsAutoDragonRecorderChecked", "", ref keyString);
                    returnObject = keyString;
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.KontaktOrdnerAnlegen:
                    keyString = keyValue.ToString();
                    OnProcessingKey("KontaktOrdnerAnlegen", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.LokalerDiktatbaum:
                    keyString = keyValue.ToString();
                    OnProcessingKey("LokalerDiktatbaum", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.NetzDiktatbaum:
                    keyString = keyValue.ToString();
                    OnProcessingKey("NetzDiktatbaum", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.OeffneArbeitsliste:
                    keyString = keyValue.ToString();
                    OnProcessingKey("OeffneArbeitsliste", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.AnlegenParent:
                    keyString = keyValue.ToString();
                    OnProcessingKey("AnlegenParent", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.AusgeblendeteOrdnerEinblenden:
                    keyString = keyValue.ToString();
                    OnProcessingKey("AusgeblendeteOrdnerEinblenden", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.LeseBenutzerParameter:
                    keyString = keyValue.ToString();
                    OnProcessingKey("LeseBenutzerParameter", "", ref keyString);
                    // Turns a null written back by the subscriber into an empty string, so the
                    // tree always receives a string.
                    keyString = keyString == null ? "" : keyString;
                    returnObject = keyString;
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.MarkierteEintraegeEinfuegen:
                    keyString = keyValue.ToString();
                    OnProcessingKey("MarkierteEintraegeEinfuegen", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.ValreRiaKontaktBearbeiten:
                    keyString = keyValue.ToString();
                    OnProcessingKey("ValreRiaKontaktBearbeiten", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.Ausblenden:
                    keyString = keyValue.ToString();
                    OnProcessingKey("Ausblenden", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.AlsFavoritFestlegen:
                    keyString = keyValue.ToString();
                    OnProcessingKey("AlsFavoritFestlegen", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.AddFolderCheck:
                    keyString = keyValue.ToString();
                    OnProcessingKey("AddFolderCheck", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.RemoveFromFolderCheckList:
                    keyString = keyValue.ToString();
                    OnProcessingKey("RemoveFromFolderCheckList", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.GetFolderCheckList:
                    keyString = keyValue.ToString();
                    OnProcessingKey("GetFolderCheckList", "", ref keyString);
                    returnObject = keyString;
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.AutomatischeHintergrundSpracherkennungAktiviert:
                    keyString = keyValue.ToString();
                    OnProcessingKey("AutomatischeHintergrundSpracherkennungAktiviert", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.AutomatischeHintergrundSpracherkennungDeaktiviert:
                    keyString = keyValue.ToString();
                    OnProcessingKey("AutomatischeHintergrundSpracherkennungDeaktiviert", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.SendenAnDragonFuerValreRiaAktiviert:
                    keyString = keyValue.ToString();
                    OnProcessingKey("SendenAnDragonFuerValreRiaAktiviert", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.SendenAnDragonFuerValreRiaDeaktiviert:
                    keyString = keyValue.ToString();
                    OnProcessingKey("SendenAnDragonFuerValreRiaDeaktiviert", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.LoescheDiktatOrdner:
                    keyString = keyValue.ToString();
                    OnProcessingKey("LoescheDiktatOrdner", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.DiktatordnerUmbennenen:
                    keyString = keyValue.ToString();
                    OnProcessingKey("DiktatordnerUmbennenen", "", ref keyString);
                    keyValue = keyString;
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.BenutzerProfilBGSRZuordnen:
                    keyString = keyValue.ToString();
                    OnProcessingKey("BenutzerProfilBGSRZuordnen", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.DiktatOrdnerAnsichtSchliessen:
                    keyString = keyValue.ToString();
                    OnProcessingKey("DiktatOrdnerAnsichtSchliessen", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.DokumenteImportieren:
                    keyString = keyValue.ToString();
                    OnProcessingKey("DokumenteImportieren", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.ErledigteLoeschen:
                    keyString = keyValue.ToString();
                    OnProcessingKey("ErledigteLoeschen", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.FolderCheckEnabled:
                    keyString = keyValue.ToString();
                    OnProcessingKey("FolderCheckEnabled", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.FolderCheckDisabled:
                    keyString = keyValue.ToString();
                    OnProcessingKey("FolderCheckDisabled", "", ref keyString);
                    keyValue = keyString;
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.ImportSclipDragDrop:
                    // keyValue must be a DropFilesList, or the cast throws an
                    // InvalidCastException.
                    DropFilesList = (TreeViewHelper.DropFilesList)keyValue;

                    // Payload starts with the character \x01, and each filename is followed by
                    // another \x01. Files a.txt and b.txt give "\x01a.txt\x01b.txt\x01". The
                    // target folder is sent separately as the subKey.
                    keyString += "\x01";
                    foreach (string filename in DropFilesList.FileList)
                    {
                        keyString += filename + "\x01";
                    }
                    OnProcessingKey("ImportSclipDragDrop", DropFilesList.FolderPath, ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.PlayerDnDAbo:
                    keyString = keyValue.ToString();
                    OnProcessingKey("PlayerDnDAbo", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.ToDocumentFolder:
                    DropFilesList = (TreeViewHelper.DropFilesList)keyValue;

                    keyString += "\x01";
                    foreach (string filename in DropFilesList.FileList)
                    {
                        keyString += filename + "\x01";
                    }
                    OnProcessingKey("ToDocumentFolder", DropFilesList.FolderPath, ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.StandardDragDrop:
                    DropFilesList = (TreeViewHelper.DropFilesList)keyValue;

                    // Unlike the other drop cases, this payload starts with the file extension,
                    // then \x00 and \x01, then the filenames. Extension ".doc" with file a.doc
                    // gives ".doc\x00\x01a.doc\x01".
                    keyString += DropFilesList.FileExtension + "\x00" + "\x01";
                    foreach (string filename in DropFilesList.FileList)
                    {
                        keyString += filename + "\x01";
                    }
                    OnProcessingKey("StandardDragDrop", DropFilesList.FolderPath, ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.LaptopModusAn:
                    // The unboxing requires a bool payload. true sends "0" and false sends "1".
                    Boolean on = (Boolean)keyValue;
                    keyString = on ? "0" : "1";
                    OnProcessingKey("LaptopModusAn", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.BenutzerChannel:
                    // The payload goes out as the subKey. The subscriber's reply is collected in a
                    // separate string that starts empty and is returned to the tree.
                    keyString = keyValue.ToString();
                    string initials = "";
                    OnProcessingKey("BenutzerChannel", keyString, ref initials);
                    returnObject = initials;
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.AutomatischerAppVersandAktivieren:
                    keyString = keyValue.ToString();
                    // Splits the payload at its first \x00. For example, "X\x00C:\dir" sends "X"
                    // as the subKey and "C:\dir" as the value. The payload must contain \x00,
                    // because without it IndexOf returns -1 and Substring(0, -1) throws.
                    string autoAppSendFolderPath = keyString.Substring(keyString.IndexOf('\x00') + 1);
                    keyString = keyString.Substring(0, keyString.IndexOf('\x00'));
                    OnProcessingKey("AutomatischerAppVersandAktivieren", keyString, ref autoAppSendFolderPath);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.ValreRiaMailOutlookImport:
                    keyString = keyValue.ToString();
                    OnProcessingKey("ValreRiaMailOutlookImport", "", ref keyString);
                    break;
                case TreeViewHelper.ProcessingWFTreeKeys.UpdateStatisticTree:
                    // The payload must be a List<string>. An empty list raises no event. ["a","b"]
                    // is sent as "a**b**".
                    List<string> statistikNodeList = (List<string>)keyValue;
                    if (statistikNodeList.Count > 0)
                    {
                        keyString = string.Join("**", statistikNodeList.ToArray());
                        // der letzte string in dem Array ist immer "" da es später sonntser zu fehler kommt.
                        keyString += "**";
                        OnProcessingKey("UpdateStatisticTree", "", ref keyString);
                    }
                    break;
                default:
                    break;

            }
            DebugFile.SetDebugText(debugName, 16, "ucTreeViewWFBridge()", "ProcessingKey: end", false);

            return returnObject;
        }

        #endregion

        #region ITreeView Members
        /// <summary>
        /// Forces the host, the element host and the tree visible before forwarding. With
        /// RepaintView the tree receives RepaintView twice: once inside this branch and once in the
        /// general forward below.
        /// </summary>
        public void SetSpecificFunctions(TreeViewFunctions keyOption, ref object optionValue)
        {
            DebugFile.SetDebugText(debugName, 16, "ucTreeViewWFBridge()", "SetSpecificFunctions: " + keyOption.ToString(), false);

            ucWFTree1.Visibility = System.Windows.Visibility.Visible;
            this.Visible = true;
            
            elementHost1.Visible = true;

            if (keyOption == TreeViewFunctions.RepaintView)
            {
                this.Visible = true;
                this.Refresh();
                ucWFTree1.SetSpecificFunctions(TreeViewFunctions.RepaintView, ref optionValue);
            }

            // The tree may replace optionValue through the ref parameter. The two blocks below
            // expect it to hold a List<string> for their keys, or the cast throws.
            ucWFTree1.SetSpecificFunctions(keyOption, ref optionValue);

            List<string> arrayList;

            // Flattens the list by putting "@@" after each entry. ["A","B"] becomes "A@@B@@", and
            // an empty list becomes "".
            if (keyOption == TreeViewFunctions.GetLockedDirectories)
            {
                string returnString = "";

                foreach (string item in (List<string>)optionValue)
                {
                    returnString = returnString + item + "@@";
                }
                optionValue = returnString;
            }

            #region GetFolderNameList
            // Converts the list to a string[] for COM callers. An empty list gives a one-element
            // array whose only entry is null, so the caller never receives a zero-length array.
            if (keyOption == TreeViewFunctions.GetFolderNameList)
            {
                arrayList = (List<string>)optionValue;
                if (arrayList.Count > 0)
                {
                    optionValue = arrayList.ToArray();
                }
                else
                {
                    string[] array = new string[1];
                    optionValue = array;
                }
            }
            #endregion

            DebugFile.SetDebugText(debugName, 16, "ucTreeViewWFBridge()", "SetSpecificFunctions: End", false);

        }

        #endregion


        #region ProcessingKey

        [ComVisible(false)]
        public delegate void ProcessingKeyDel(String commandKey, String subKey, ref String keyValue);

        /// <summary>
        /// Raised through the COM source interface. Because keyValue is passed by ref, each
        /// subscriber sees what an earlier subscriber wrote, and the last written value flows back
        /// to the caller.
        /// </summary>
        public event ProcessingKeyDel ProcessingKey;

        /// <summary>
        /// With no subscriber, keyValue comes back unchanged to the caller.
        /// </summary>
        protected void OnProcessingKey(String commandKey, String subKey, ref String keyValue)
        {
            if (ProcessingKey != null) ProcessingKey(commandKey, subKey, ref keyValue);
        }

        #endregion

        /// <summary>
        /// Returns a copy with "" inserted at index 0. ["x","y"] becomes ["","x","y"], and an empty
        /// list becomes [""].
        /// </summary>
        private String[] ShiftArrayRight(List<String> thisList)
        {
            List<String> newList = new List<string>();

            newList.Add("");

            foreach (String value in thisList)
            {
                newList.Add(value);
            }

            return newList.ToArray();
        }
    }
}
