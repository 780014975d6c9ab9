/*
 * Connects a COM host to two WPF grids hosted in this WinForms control, and carries calls in both
 * directions. Calls from the host enter through SetSpecificOption, which switches on an option
 * key. Each key is either forwarded to the dictation grid or the e-mail grid, swaps which
 * ElementHost is visible, or answers a query by writing into the ref argument. In the other
 * direction, the grids' ProcessingKey callbacks are turned into string command keys and raised as
 * this control's ProcessingKey event, with lists packed into one string separated by char 0x01.
 * The event's ref string carries the host's answer back, and some keys turn that answer into a
 * return value for the grid. The grid handlers are attached in the constructor and detached when
 * the control is disposed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Linq;
using RalviDor.EmailClient;

namespace RalviDor
{
    [ComSourceInterfaces(typeof(IGridViewComHelperEvents))]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("63431CCC-7932-4521-A257-22ADE7F972AF")]
    [ComVisible(true)]
    public partial class ucGridViewWFBridge : UserControl, IGridView
    {
        #region Initialization
        /// <summary>
        /// Passed as the first argument of every DebugFile.SetDebugText call in this class; it is
        /// assigned in the constructor before any logging can happen.
        /// </summary>
        private string debugName { get; set; }
        private string _debugName = "";
        /// <summary>
        /// The grid handlers are attached only after InitializeComponent, because that call is what
        /// creates ucWFGrid1 and ucEMailClientGrid1 and places them inside elementHost1 and
        /// elementHost2.
        /// </summary>
        public ucGridViewWFBridge()
        {
            this.debugName = "ucGridViewWFBridge";
            InitializeComponent();

            // Everything the dictation grid reports comes in through this handler and is re-raised
            // to the host as string commands.
            ucWFGrid1.ProcessingKey += ucWFGrid1_ProcessingKey;
            ucEMailClientGrid1.ProcessingKey += ucEMailClientGrid1_ProcessingKey;
            // The control's own Disposed event is used for cleanup, so that the grids stop calling
            // back into a disposed bridge.
            Disposed += UcWFGrid1_Disposed;
        }

        /// <summary>
        /// Detaches both grid handlers and asks the e-mail grid to close itself, so neither hosted
        /// grid keeps a reference to this control through its event after disposal.
        /// </summary>
        private void UcWFGrid1_Disposed(object sender, EventArgs e)
        {
            ucEMailClientGrid1.ProcessingKey -= ucEMailClientGrid1_ProcessingKey;
            ucEMailClientGrid1.CloseUserControl();
            ucWFGrid1.ProcessingKey -= ucWFGrid1_ProcessingKey;
        }

        #endregion Initialization

        /// <summary>
        /// Central entry point for commands from the host. optionValue is both input and output:
        /// the refresh and state keys read it as a string, with null becoming "", while the query
        /// keys overwrite it with their answer. A query that finds nothing leaves optionValue as
        /// the caller passed it, so the caller cannot tell "no items" from its own initial value
        /// unless it pre-sets one. A keyOption with no matching case does nothing except log,
        /// refresh and return.
        /// </summary>
        public void SetSpecificOption(SetGridViewOptions keyOption, ref object optionValue)
        {
            DebugFile.SetDebugText(this.debugName, 0x10, "ucGridViewWFBridge_SetSpecificOption","keyOption: " + keyOption.ToString(), false);

            string locValue = "";
            List<string> newList = new List<string>();
            switch (keyOption)
            {
               
                // Unlike the refresh keys, this one hands the raw object to the dictation grid
                // without converting it to a string.
                case SetGridViewOptions.GridViewFunctions_LaptopMode:
                    this.ucWFGrid1.SetSpecificOption(SetGridViewOptions.GridViewFunctions_LaptopMode, optionValue);
                    break;
                
                // Both hosts are docked Fill over the same area, so the visible pair decides which
                // grid the user sees; these two keys always set both flags so only one host shows.
                case SetGridViewOptions.ShowDictationGrid:
                    elementHost1.Visible = true;
                    elementHost2.Visible = false;
                    break;
                case SetGridViewOptions.ShowEMailGrid:
                    elementHost1.Visible = false;
                    elementHost2.Visible = true;
                    break;


                case SetGridViewOptions.InitializeGrid:
                    this.ucWFGrid1.InitializeGridView(GridViewHelper.GridViewType.GridViewDictationFolder);
                    // The e-mail grid is set up only when ValreRiaIni.NewEMailClient is set.
                    // GetEMailsFromProvider below follows the same rule.
                    if (ValreRiaIni.NewEMailClient)
                    {
                        ucEMailClientGrid1.InitializeGrid();
                    }
                    break;
                // Re-runs the e-mail grid initialization under the same NewEMailClient condition;
                // when that setting is off, the key does nothing but refresh.
                case SetGridViewOptions.GetEMailsFromProvider:
                    if (ValreRiaIni.NewEMailClient)
                    {
                        ucEMailClientGrid1.InitializeGrid();
                    }
                    break;
                case SetGridViewOptions.InitializeWorkList:
                    this.ucWFGrid1.InitializeGridView(GridViewHelper.GridViewType.GridViewWorkList);
                    break;
                
                // Collects the WFFilename of each dragged entry and returns them to the caller as
                // a string array through optionValue.
                case SetGridViewOptions.GetDropFiles:
                    List<DropFilesToDeleteList> locDrops = ucWFGrid1.GetDraggedFilenames();
                    foreach (DropFilesToDeleteList eachDrop in locDrops)
                    {
                        newList.Add(eachDrop.WFFilename);
                    }
                    if (newList.Count > 0)
                    {
                        // ShiftArrayRight puts an empty string at index 0, so the filenames start
                        // at index 1: two dragged files "a" and "b" come back as ["", "a", "b"].
                        optionValue = ShiftArrayRight(newList);
                    }
                    break;
                // The RefreshGridView variants below all convert optionValue the same way (null
                // becomes "") and pass the string on as the subfolder.
                case SetGridViewOptions.RefreshGridViewWithoutCheck:
                    locValue = optionValue == null ? "" : optionValue.ToString();
                    DebugFile.SetDebugText(this.debugName, 0x10, "ucGridViewWFBridge_SetSpecificOption", "RefreshGridViewWithoutCheck Subfolder: " + locValue, false);
                    this.ucWFGrid1.SetSpecificOption(SetGridViewOptions.RefreshGridViewWithoutCheck, locValue);
                    break;
                case SetGridViewOptions.RefreshGridView:
                    string vsubFolder = (optionValue == null) ? "" : optionValue.ToString();
                    DebugFile.SetDebugText(this.debugName, 0x10, "ucGridViewWFBridge_SetSpecificOption", "Refreshgrid Subfolder: " + vsubFolder, false);
                    this.ucWFGrid1.SetSpecificOption(keyOption, vsubFolder);
                    break;
                case SetGridViewOptions.RefreshGridNewFile:
                    locValue = (optionValue == null) ? "" : optionValue.ToString();
                    DebugFile.SetDebugText(this.debugName, 0x10, "ucGridViewWFBridge_SetSpecificOption", "Refreshgrid Subfolder: " + locValue, false);
                    this.ucWFGrid1.SetSpecificOption(keyOption, locValue);
                    break;
                // Returns the filenames of the selected rows with the same leading empty slot;
                // when nothing is selected, optionValue is not touched.
                case SetGridViewOptions.GetSelectedItems:
                    newList = this.ucWFGrid1.GetSelectedRowFilenames();
                    if (newList.Count > 0)
                    {
                        optionValue = ShiftArrayRight(newList);
                    }
                    break;
                // Same shape as GetSelectedItems, but the names come from GetGlobalSelection on
                // the dictation grid.
                case SetGridViewOptions.GetGlobalSelection:
                    newList = this.ucWFGrid1.GetGlobalSelection();
                    if (newList.Count > 0)
                    {
                        optionValue = ShiftArrayRight(newList);
                    }
                    break;
                // Unlike the other queries, this result goes back exactly as the grid returns it,
                // with no ShiftArrayRight and no empty-count check, so the caller may receive null
                // or an empty collection.
                case SetGridViewOptions.GetActualDictationList:
                    optionValue = ucWFGrid1.GetActualDictationList();
                    break;
                // Shows and repaints this control first, then tells the dictation grid to repaint
                // with an empty argument.
                case SetGridViewOptions.RePaintView:
                    this.Visible = true;
                    this.Refresh();
                    this.ucWFGrid1.SetSpecificOption(SetGridViewOptions.RePaintView, "");
                    break;
                case SetGridViewOptions.DeleteSelectedDictate:
                    this.ucWFGrid1.SetSpecificOption(SetGridViewOptions.DeleteSelectedDictate, "");
                    break;
                case SetGridViewOptions.RefreshGridViewOnce:
                    locValue = (optionValue == null) ? "" : optionValue.ToString();
                    this.ucWFGrid1.SetSpecificOption(SetGridViewOptions.RefreshGridViewOnce, locValue);
                break;
                case SetGridViewOptions.IsDragInternal:
                    // "1" marks the running drag as one inside the grid.
                    locValue = (optionValue == null) ? "" : optionValue.ToString();
                    this.ucWFGrid1.SetSpecificOption(SetGridViewOptions.IsDragInternal, locValue);
                    break;
                // Tells the dictation grid which dictation is currently loaded; the same option is
                // also sent internally after the host answers a GetLoadedFile request.
                case SetGridViewOptions.LoadedDictation:
                    locValue = (optionValue == null) ? "" : optionValue.ToString();
                    this.ucWFGrid1.SetSpecificOption(SetGridViewOptions.LoadedDictation, locValue);
                    break;
                case SetGridViewOptions.PrintListView:
                    this.ucWFGrid1.SetSpecificOption(SetGridViewOptions.PrintListView, "");
                    break;
                case SetGridViewOptions.DeleteDropFiles:
                    this.ucWFGrid1.SetSpecificOption(SetGridViewOptions.DeleteDropFiles, "");
                    break;
                // Third key that runs the same conditional e-mail grid initialization as
                // InitializeGrid and GetEMailsFromProvider.
                case SetGridViewOptions.EMailGridInitialize:
                    if (ValreRiaIni.NewEMailClient)
                    {
                        ucEMailClientGrid1.InitializeGrid();
                    }
                    break;
                case SetGridViewOptions.SendRecordingAsAttachment:
                    var strings = (optionValue as string)?.Split(Convert.ToChar(0x01));
                    if (strings == null || strings.Length < 2)
                    {
                        DebugFile.SetDebugText(debugName, 0x10, "ucGridViewWFBridge_SetSpecificOption", "optionValue is no string with at least 2 #1-separated fields", false);
                        // This break leaves the whole switch, so the Refresh and the "End" log
                        // below still run after a malformed value.
                        break;
                    }
                    if (Enum.TryParse(strings[0], true, out MailContent.ContentType locReplyType))
                    {
                        ucEMailClientGrid1.SendRecordingAsAttachment(locReplyType, strings[1]);
                    }
                    else
                    {
                        DebugFile.SetDebugText(debugName, 0x10, "ucGridViewWFBridge_SetSpecificOption", "Failed to parse ReplyType (first field in optionValue: \"" + strings[0] + "\")", false);
                    }
                   break;
            }

            // Runs for every key, including unknown ones and the early break above.
            this.Refresh();

            DebugFile.SetDebugText(this.debugName, 0x10, "ucGridViewWFBridge_SetSpecificOption", "End", false);
        }

        /// <summary>
        /// Returns a new array, one longer than the input, with "" at index 0 followed by the list
        /// in order; the input list is not modified. An empty list would give [""], but every
        /// caller checks Count &gt; 0 first.
        /// </summary>
        private string[] ShiftArrayRight(List<string> thisList)
        {
            List<string> newList = new List<string>();
            newList.Add("");
            foreach (string eachString in thisList)
            {
                newList.Add(eachString);
            }
            return newList.ToArray();
        }

        private object ucWFGrid1_ProcessingKey(GridViewHelper.ProcessingWFGridKeys processKey, object keyValue)
        {
            DebugFile.SetDebugText(this.debugName, 0x10, "ucGridViewWFBridge_ucWFGrid1_ProcessingKey", "ProcessKey: " + processKey.ToString(), false);
            // Starting with a separator means a list command always begins with char 0x01, even
            // when every entry is blank; keys that never assign locValue, such as GotFocus, send
            // just that one character.
            string locValue = Convert.ToChar(0x01).ToString();
            object returnValue = null;

            List<string> selectedList = new List<string>();
            switch (processKey)
            {
                case GridViewHelper.ProcessingWFGridKeys.LaptopModus:
                    locValue = keyValue.ToString();
                    OnProcessingKey("LaptopModus", "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.DeleteAttachmentFiles:
                    locValue = keyValue.ToString();
                    OnProcessingKey(commandKey: "DeleteAttachmentFiles", subKey: "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.OpenAttachmentFiles:
                    locValue = keyValue.ToString();
                    OnProcessingKey(commandKey: "OpenAttachmentFiles", subKey: "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.AddFilesToDictation:
                    locValue = keyValue.ToString();
                    OnProcessingKey(commandKey: "AddFilesToDictation", subKey: "", ref locValue);
                   break;
                // From here on, every list-carrying key builds locValue with the same loop. The
                // grid must pass a List<string> for these keys, or the cast throws
                // InvalidCastException.
                case GridViewHelper.ProcessingWFGridKeys.ProtocolChangeName:
                    selectedList = (List<string>)keyValue;
                    foreach (string eachString in selectedList)
                    {
                        if (eachString.Trim() != "")
                        {
                            locValue += eachString + Convert.ToChar(0x01).ToString();
                        }
                    }
                    OnProcessingKey("ProtocolChangeName", "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.IsInDragDropMode:
                    locValue = keyValue.ToString();
                    OnProcessingKey("IsInDragDropMode", "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.SetErrTxt:
                    locValue = keyValue.ToString();
                    OnProcessingKey("SetErrTxt", "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.PrepareDragDropFiles:
                    selectedList = (List<string>)keyValue;
                    foreach (string eachString in selectedList)
                    {
                        if (eachString.Trim() != "")
                        {
                            locValue += eachString + Convert.ToChar(0x01).ToString();
                        }
                    }
                    OnProcessingKey("PrepareDragDropFiles", "", ref locValue);
                    // A handler can set the ref string to null; in that case, as when no separator
                    // is present, the grid gets null.
                    if (locValue != null)
                    {
                        if (locValue.IndexOf(Convert.ToChar(0x01)) > -1)
                        {
                            locValue = locValue.Substring(1);
                            returnValue = locValue.Split(Convert.ToChar(0x01)).ToList();
                        }
                    }
                    break;
                // keyValue is ignored here, so the host receives only the initial lone separator
                // character.
                case GridViewHelper.ProcessingWFGridKeys.GotFocus:
                    OnProcessingKey("GotFocus", "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.ColumnButtonSTM:
                    locValue = keyValue.ToString();
                    OnProcessingKey("ColumnButtonSTM", "", ref locValue);
                    break;
                // The command name sent to the host is "WFGridLoadPlayer", not the enum name; host
                // code has to match on this string.
                case GridViewHelper.ProcessingWFGridKeys.LoadFile:
                    locValue = keyValue.ToString();
                    OnProcessingKey("WFGridLoadPlayer", "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.SelectedDictation:
                    locValue = keyValue.ToString();
                    OnProcessingKey("SelectedDictation", "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.ButtonOpenAttachment:
                    locValue = keyValue.ToString();
                    OnProcessingKey("ButtonOpenAttachment", "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.Selected_Erledigt:
                    selectedList = (List<string>)keyValue;
                    foreach (string eachString in selectedList)
                    {
                        if (eachString.Trim() != "")
                        {
                            locValue += eachString + Convert.ToChar(0x01).ToString();
                        }
                    }
                    OnProcessingKey("Selected_Erledigt", "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.Selected_Unerledigt:
                    selectedList = (List<string>)keyValue;
                    foreach (string eachString in selectedList)
                    {
                        if (eachString.Trim() != "")
                        {
                            locValue += eachString + Convert.ToChar(0x01).ToString();
                        }
                    }
                    OnProcessingKey("Selected_Unerledigt", "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.Group_AufErledigtSetzen:
                    selectedList = (List<string>)keyValue;
                    foreach (string eachString in selectedList)
                    {
                        if (eachString.Trim() != "")
                        {
                            locValue += eachString + Convert.ToChar(0x01).ToString();
                        }
                    }
                    OnProcessingKey("Group_AufErledigtSetzen", "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.Group_Loeschen:
                    selectedList = (List<string>)keyValue;
                    foreach (string eachString in selectedList)
                    {
                        if (eachString.Trim() != "")
                        {
                            locValue += eachString + Convert.ToChar(0x01).ToString();
                        }
                    }
                    OnProcessingKey("Group_Loeschen", "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.Group_PrintViewNote:
                    selectedList = (List<string>)keyValue;
                    foreach (string eachString in selectedList)
                    {
                        if (eachString.Trim() != "")
                        {
                            locValue += eachString + Convert.ToChar(0x01).ToString();
                        }
                    }
                    OnProcessingKey("Group_PrintViewNote", "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.Group_Select:
                    selectedList = (List<string>)keyValue;
                    foreach (string eachString in selectedList)
                    {
                        if (eachString.Trim() != "")
                        {
                            locValue += eachString + Convert.ToChar(0x01).ToString();
                        }
                    }
                    OnProcessingKey("Group_Select", "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.Group_SendTo_SendMail:
                    selectedList = (List<string>)keyValue;
                    foreach (string eachString in selectedList)
                    {
                        if (eachString.Trim() != "")
                        {
                            locValue += eachString + Convert.ToChar(0x01).ToString();
                        }
                    }
                    OnProcessingKey("Group_SendTo_SendMail", "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.Selected_Loeschen:
                    selectedList = (List<string>)keyValue;
                    foreach (string eachString in selectedList)
                    {
                        if (eachString.Trim() != "")
                        {
                            locValue += eachString + Convert.ToChar(0x01).ToString();
                        }
                    }
                    OnProcessingKey("Selected_Loeschen", "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.Selected_More_Ausschneiden:
                    selectedList = (List<string>)keyValue;
                    foreach (string eachString in selectedList)
                    {
                        if (eachString.Trim() != "")
                        {
                            locValue += eachString + Convert.ToChar(0x01).ToString();
                        }
                    }
                    OnProcessingKey("Selected_More_Ausschneiden", "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.Selected_More_Dateienanhaengen:
                    selectedList = (List<string>)keyValue;
                    foreach (string eachString in selectedList)
                    {
                        if (eachString.Trim() != "")
                        {
                            locValue += eachString + Convert.ToChar(0x01).ToString();
                        }
                    }
                    OnProcessingKey("Selected_More_Dateienanhaengen", "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.Selected_More_GeschriebenesDokument:
                    selectedList = (List<string>)keyValue;
                    foreach (string eachString in selectedList)
                    {
                        if (eachString.Trim() != "")
                        {
                            locValue += eachString + Convert.ToChar(0x01).ToString();
                        }
                    }
                    OnProcessingKey("Selected_More_GeschriebenesDokument", "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.Selected_More_DiktatLebenslauf:
                    selectedList = (List<string>)keyValue;
                    foreach (string eachString in selectedList)
                    {
                        if (eachString.Trim() != "")
                        {
                            locValue += eachString + Convert.ToChar(0x01).ToString();
                        }
                    }
                    OnProcessingKey("Selected_More_DiktatLebenslauf", "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.Selected_More_KloneMarkiertesDiktat:
                    selectedList = (List<string>)keyValue;
                    foreach (string eachString in selectedList)
                    {
                        if (eachString.Trim() != "")
                        {
                            locValue += eachString + Convert.ToChar(0x01).ToString();
                        }
                    }
                    OnProcessingKey("Selected_More_KloneMarkiertesDiktat", "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.Selected_More_MarkiertesDiktatAlsLaufzettelDrucken:
                    selectedList = (List<string>)keyValue;
                    foreach (string eachString in selectedList)
                    {
                        if (eachString.Trim() != "")
                        {
                            locValue += eachString + Convert.ToChar(0x01).ToString();
                        }
                    }
                    OnProcessingKey("Selected_More_MarkiertesDiktatAlsLaufzettelDrucken", "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.Selected_SendeZurHintergrundSpracherkennung:
                    selectedList = (List<string>)keyValue;
                    foreach (string eachString in selectedList)
                    {
                        if (eachString.Trim() != "")
                        {
                            locValue += eachString + Convert.ToChar(0x01).ToString();
                        }
                    }
                    OnProcessingKey("Selected_SendeZurHintergrundSpracherkennung", "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.Selected_SendeZuOSE:
                    selectedList = (List<string>)keyValue;
                    foreach (string eachString in selectedList)
                    {
                        if (eachString.Trim() != "")
                        {
                            locValue += eachString + Convert.ToChar(0x01).ToString();
                        }
                    }
                    OnProcessingKey("Selected_SendeZuOSE", "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.Selected_SendeZuElo:
                    selectedList = (List<string>)keyValue;
                    foreach (string eachString in selectedList)
                    {
                        if (eachString.Trim() != "")
                        {
                            locValue += eachString + Convert.ToChar(0x01).ToString();
                        }
                    }
                    OnProcessingKey("Selected_SendeZuElo", "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.Selected_SendMail:
                    selectedList = (List<string>)keyValue;
                    foreach (string eachString in selectedList)
                    {
                        if (eachString.Trim() != "")
                        {
                            locValue += eachString + Convert.ToChar(0x01).ToString();
                        }
                    }
                    OnProcessingKey("Selected_SendMail", "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.Selected_SendDNContact:
                    selectedList = (List<string>)keyValue;
                    foreach (string eachString in selectedList)
                    {
                        if (eachString.Trim() != "")
                        {
                            locValue += eachString + Convert.ToChar(0x01).ToString();
                        }
                    }
                    OnProcessingKey("Selected_SendDNContact", "", ref locValue);
                    break;
                // Sent as "SendAbort_Menu_AbortSend", which again differs from the enum member
                // name.
                case GridViewHelper.ProcessingWFGridKeys.SendAbort_AbortSend:
                    selectedList = (List<string>)keyValue;
                    foreach (string eachString in selectedList)
                    {
                        if (eachString.Trim() != "")
                        {
                            locValue += eachString + Convert.ToChar(0x01).ToString();
                        }
                    }
                    OnProcessingKey("SendAbort_Menu_AbortSend", "", ref locValue);
                    break;
                // Handled entirely inside the bridge, with no event raised. It hides and re-shows
                // elementHost1 and repaints it. It does not hide elementHost2, so if the e-mail
                // grid was showing, both hosts end up visible.
                case GridViewHelper.ProcessingWFGridKeys.RefreshGrid:
                    elementHost1.Visible = false;
                    elementHost1.Visible = true;
                    elementHost1.Refresh();
                    break;
                case GridViewHelper.ProcessingWFGridKeys.UnSelected_Print_SeiteEinrichten:
                    locValue = keyValue.ToString();
                    OnProcessingKey(commandKey: "UnSelected_Print_SeiteEinrichten", subKey: "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.UnSelected_View_TooltipsAnzeigen:
                    locValue = keyValue.ToString();
                    OnProcessingKey(commandKey: "UnSelected_View_TooltipsAnzeigen", subKey: "", ref locValue);
                    break;
                case GridViewHelper.ProcessingWFGridKeys.UnSelected_View_GrundeinstellungWiederherstellen:
                    locValue = keyValue.ToString();
                    OnProcessingKey(commandKey: "UnSelected_View_GrundeinstellungWiederherstellen", subKey: "", ref locValue);
                    break;
                // Asks the host which file is loaded, then passes that answer, with null becoming
                // "", straight back to the dictation grid as its LoadedDictation option, all
                // within this one call.
                case GridViewHelper.ProcessingWFGridKeys.GetLoadedFile:
                    locValue = keyValue.ToString();
                    OnProcessingKey("Function_GetLoadedFile", "", ref locValue);
                    string newValue = (locValue == null) ? "" : locValue.ToString();
                    this.ucWFGrid1.SetSpecificOption(SetGridViewOptions.LoadedDictation, newValue);
                    break;

                // Tri-state query and switch. A true keyValue sends subKey "Enable", false sends
                // "Disable", and null or a non-bool sends "IsEnabled". The host's reply of "0",
                // "1" or "-1" becomes false, true or null. Any other reply, including the
                // untouched initial separator when no handler is attached, also returns null.
                case GridViewHelper.ProcessingWFGridKeys.FolderCheckEnabled:
                    bool? realValue = keyValue as bool?;
                    OnProcessingKey("FolderCheck", realValue.HasValue ? realValue.Value == true ?  "Enable" : "Disable" : "IsEnabled", ref locValue);

                    if (locValue == "0") returnValue = false;
                    if (locValue == "1") returnValue = true;
                    if (locValue == "-1") returnValue = null;
                    break;
                // Same protocol as FolderCheckEnabled, sent under the command key
                // "BGNDTranscriptionEnabled".
                case GridViewHelper.ProcessingWFGridKeys.BGNDTranscription:
                    bool? realValue2 = keyValue as bool?;
                    OnProcessingKey("BGNDTranscriptionEnabled", realValue2.HasValue ? realValue2.Value == true ?  "Enable" : "Disable" : "IsEnabled", ref locValue);
                    if (locValue == "0") returnValue = false;
                    if (locValue == "1") returnValue = true;
                    if (locValue == "-1") returnValue = null;
                    break;
                case GridViewHelper.ProcessingWFGridKeys.LockedFile_Menu_UnlockFile:
                    selectedList = (List<string>)keyValue;
                    foreach (string eachString in selectedList)
                    {
                        if (eachString.Trim() != "")
                        {
                            locValue += eachString + Convert.ToChar(0x01).ToString();
                        }
                    }
                    OnProcessingKey("LockedFile_Menu_UnlockFile", "", ref locValue);
                    break;
                // keyValue must be a GridViewHelper.DropField. Its non-blank Field entries are
                // packed with 0x01 separators like a selection list, and its Path travels
                // separately as the subKey.
                case GridViewHelper.ProcessingWFGridKeys.DropToDocumentFolder:
                    GridViewHelper.DropField dropData0 = (GridViewHelper.DropField)keyValue;
                    foreach (string eachField in dropData0.Field)
                    {
                        if (eachField.Trim() != "")
                        {
                            locValue += eachField + Convert.ToChar(0x01).ToString();
                        }
                    }
                    OnProcessingKey(commandKey: "DropToDocumentFolder", subKey: dropData0.Path, keyValue: ref locValue);
                    break;
                // Same packing as DropToDocumentFolder, sent as "DropToFolder" with the
                // DropField's Path as subKey.
                case GridViewHelper.ProcessingWFGridKeys.DropToFolder:
                    GridViewHelper.DropField dropData1 = (GridViewHelper.DropField)keyValue;
                    foreach (string eachField in dropData1.Field)
                    {
                        if (eachField.Trim() != "")
                        {
                            locValue += eachField + Convert.ToChar(0x01).ToString();
                        }
                    }
                    OnProcessingKey(commandKey: "DropToFolder", subKey: dropData1.Path, keyValue: ref locValue);
                    break;
                // Same packing again, sent as "DropMoveData"; the host's reply is not read back
                // for any of the three drop keys.
                case GridViewHelper.ProcessingWFGridKeys.DropMoveData:
                    GridViewHelper.DropField dropData = (GridViewHelper.DropField)keyValue;
                    foreach (string eachField in dropData.Field)
                    {
                        if (eachField.Trim() != "")
                        {
                            locValue += eachField + Convert.ToChar(0x01).ToString();
                        }
                    }
                    OnProcessingKey(commandKey: "DropMoveData", subKey: dropData.Path, keyValue: ref locValue);
                    break;
            }

            DebugFile.SetDebugText(this.debugName, 0x10, "ucGridViewWFBridge_ucWFGrid1_ProcessingKey", "End", false);
            // Repaints the bridge after every key, whether or not it matched a case.
            this.Refresh();
            // Only the FolderCheck, BGNDTranscription and PrepareDragDropFiles cases set a return
            // value; every other key returns null.
            return returnValue;
        }

        /// <summary>
        /// Only EmailRecordClicked is forwarded; all other e-mail grid keys are logged and return
        /// null. The host's reply text is never passed back. Any non-empty reply makes the method
        /// return the grid's own keyValue unchanged, which acts as a yes/no signal.
        /// </summary>
        private object ucEMailClientGrid1_ProcessingKey(ucEMailClientGrid.ProcessingEMailGridKeys processKey, object keyValue)
        {
            DebugFile.SetDebugText(this.debugName, 0x10, "ucGridViewWFBridge_ucEMailClientGrid1_ProcessingKey", $"ProcessKey: {processKey}", false);
            string locValue = "";
            object returnValue = null;

            if (processKey == ucEMailClientGrid.ProcessingEMailGridKeys.EmailRecordClicked)
            {
                // locValue starts empty here, not with a 0x01 separator, so an untouched value (no
                // handler, or a handler that leaves it alone) counts as "no".
                OnProcessingKey("EmailClient", "RecordClicked", ref locValue);
                // if locValue is not an empty string, then we shall return value
                if (!string.IsNullOrEmpty(locValue))
                {
                    returnValue = keyValue;
                }
            }

            DebugFile.SetDebugText(this.debugName, 0x10, "ucGridViewWFBridge_ucEMailClientGrid1_ProcessingKey", "End", false);
            Refresh();
            return returnValue;
        }


        /// <summary>
        /// Hidden from COM as a type. Because keyValue is passed by ref, every subscriber reads and
        /// may overwrite the same string, and with several subscribers each one sees the value left
        /// by the one before. Whatever remains after the last one is the answer the calling method
        /// inspects.
        /// </summary>
        [ComVisible(false)]
        public delegate void ProcessingKeyDel(string commandKey, string subKey, ref string keyValue);
        /// <summary>
        /// Single outlet from the bridge to the host; the class lists IGridViewComHelperEvents as
        /// its COM source interface.
        /// </summary>
        public event ProcessingKeyDel ProcessingKey;

        /// <summary>
        /// With no subscriber, nothing is invoked and keyValue keeps the value the caller built.
        /// The query keys then fall back to their defaults: null for FolderCheck, BGNDTranscription
        /// and EmailRecordClicked, and the caller's own packed list for PrepareDragDropFiles.
        /// </summary>
        protected void OnProcessingKey(string commandKey, string subKey, ref string keyValue)
        {
            ProcessingKey?.Invoke(commandKey, subKey, ref keyValue);
        }


    }
}
