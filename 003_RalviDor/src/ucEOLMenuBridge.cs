/*
 * Wraps a WPF end-of-line menu (ucWFEOLMenu) inside a WinForms user control that COM clients can
 * host, and passes traffic both ways between the two. Requests from the menu arrive in the child's
 * ProcessingKey handler. They are turned into string commands and raised through this control's
 * own ProcessingKey event, whose subscriber can write a reply into the ref string. Calls from the
 * host come in through SetSpecificFunctions, which hands every option to the menu and then applies
 * some option-specific settings. In both directions the menu and this control are made visible
 * before anything else is done.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Windows;

using static RalviDor.EOLMenuHelper;

namespace RalviDor
{
    [Guid("8037789E-8957-4a7f-A239-95586EBFC43B"),
    ComSourceInterfaces(typeof(IEOLMenuComHelperEvents)),
    ClassInterface(ClassInterfaceType.None),
    ComVisible(true)]
    public partial class ucEOLMenuBridge : UserControl, IEOLMenu
    {
        /// <summary>
        /// The keyValue parameter is passed by ref so the subscriber can hand a reply string back
        /// to the menu.
        /// </summary>
        [ComVisible(false)]
        public delegate void ProcessingKeyDel(string commandKey, string subKey, ref string keyValue);
        public event ProcessingKeyDel ProcessingKey;

        /// <summary>
        /// The subscription must come after InitializeComponent, because ucWFEOLMenu1 is only
        /// created there.
        /// </summary>
        public ucEOLMenuBridge()
        {
            InitializeComponent();

            ucWFEOLMenu1.ProcessingKey += new ProcessingEOLMenuDel(UcWFEOLMenu1_ProcessingKey);
        }

        /// <summary>
        /// Returns the subscriber's reply for CreateNewClientFile, both SendDictation cases and
        /// NewResizeOfEOLMenu. It returns null for repaint, SaveDictation, GetVB6Parameter and any
        /// other key.
        /// </summary>
        private object UcWFEOLMenu1_ProcessingKey(ProcessingWFEOLMenuKeys processKey, object keyValue)
        {
            string strCommandKey = "";
            object strEventKeyValue = null;

            ucWFEOLMenu1.Visibility = Visibility.Visible;
            this.Visible = true;

            switch (processKey)
            {
                case ProcessingWFEOLMenuKeys.RepaintParentControl:
                    this.Refresh();
                    break;
                case ProcessingWFEOLMenuKeys.CreateNewClientFile:
                    OnProcessingKey("CreateNewClientFile", "", ref strCommandKey);
                    strEventKeyValue = strCommandKey;
                    break;
                case ProcessingWFEOLMenuKeys.SendDictationUnencrypted:
                    OnProcessingKey("SendDictationUnencrypted", "", ref strCommandKey);
                    strEventKeyValue = strCommandKey;
                    break;
                case ProcessingWFEOLMenuKeys.SendDictationEncrypted:
                    OnProcessingKey("SendDictationEncrypted", "", ref strCommandKey);
                    strEventKeyValue = strCommandKey;
                    break;

                case ProcessingWFEOLMenuKeys.NewResizeOfEOLMenu:
                    // Scales the menu's size value by DotNetStatic.VB6ScreenMod, and the int cast
                    // truncates the result; for example, 400 with a factor of 1.5 gives "600".
                    // Convert.ToInt32 throws if keyValue cannot be converted.
                    strCommandKey = ((int)(System.Convert.ToInt32(keyValue) * DotNetStatic.VB6ScreenMod)).ToString();
                    OnProcessingKey("NewResizeOfEOLMenu", "", ref strCommandKey);
                    strEventKeyValue = strCommandKey;
                    break;

                case ProcessingWFEOLMenuKeys.SaveDictation:

                    // A keyValue that is not a DictationInfos makes this cast throw.
                    GridViewHelper.DictationInfos dictInfo = (GridViewHelper.DictationInfos)keyValue;
                    
                    // Builds a record of "tag$value@@" entries, where the number before the dollar
                    // sign identifies each field.
                    string strInfo = "";
                    if ((dictInfo.DictationStatus != null) && (dictInfo.DictationStatus != ""))
                    {
                        strInfo = "2$" + dictInfo.DictationStatus + "@@";                        
                    }

                    // With no dictation status, tag 2 falls back to "wav", so tag 2 is always
                    // present.
                    if (strInfo == "") strInfo = "2$wav@@";
                    if ((dictInfo.AuthorName != null) && (dictInfo.AuthorName != ""))
                        strInfo += "3$" + dictInfo.AuthorName + "@@";
                    // Tag 4 is written unconditionally. It holds only the day, month and year of
                    // ScheduleTime.
                    strInfo += "4$" + dictInfo.ScheduleTime.ToString("dd-MM-yyyy") + "@@";
                    // Priority and Length are checked only for null, so an empty string still
                    // produces "5$@@" or "6$@@".
                    if ((dictInfo.Priority != null))
                        strInfo += "5$" + dictInfo.Priority + "@@";

                    // Colons in the length become dollar signs, so "00:01:30" is sent as
                    // "6$00$01$30@@".
                    if ((dictInfo.Length != null))
                        strInfo += "6$" + dictInfo.Length.Replace(":", "$") + "@@";

                    // A creation year before 2015, such as that of a default DateTime (year 1), is
                    // replaced by the current time.
                    if (dictInfo.CreateDate.Year < 2015) strInfo += "7$" + DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss") + "@@";
                    else strInfo += "7$" + dictInfo.CreateDate.ToString("dd-MM-yyyy HH:mm:ss") + "@@";
                    if ((dictInfo.File != null) && (dictInfo.File != ""))
                        strInfo += "8$" + dictInfo.File + "@@";
                    if ((dictInfo.Column1 != null) && (dictInfo.Column1 != ""))
                        strInfo += "9$" + dictInfo.Column1 + "@@";
                    if ((dictInfo.Column2 != null) && (dictInfo.Column2 != ""))
                        strInfo += "10$" + dictInfo.Column2 + "@@";
                    if ((dictInfo.Notes != null) && (dictInfo.Notes != ""))
                        strInfo += "11$" + dictInfo.Notes + "@@";
                    if ((dictInfo.Number != null) && (dictInfo.Number != ""))
                        strInfo += "12$" + dictInfo.Number + "@@";
                    if ((dictInfo.Title != null) && (dictInfo.Title != ""))
                        strInfo += "14$" + dictInfo.Title + "@@";
                    if ((dictInfo.Typist != null) && (dictInfo.Typist != ""))
                        strInfo += "16$" + dictInfo.Typist + "@@";
                    
                    if ((dictInfo.DictationID != null) && (dictInfo.DictationID != ""))
                        strInfo += "91$" + dictInfo.DictationID + "@@";
                    if ((dictInfo.BGSRID != null) && (dictInfo.BGSRID != ""))
                        strInfo += "92$" + dictInfo.BGSRID + "@@";
                    if ((dictInfo.DictationStateDocument != null) && (dictInfo.DictationStateDocument != ""))
                        strInfo += "98$" + dictInfo.DictationStateDocument + "@@";

                    // Prefixes the print-group flag followed by "#!#" and appends ".wav". For
                    // example, with printGroupList true and no optional fields set, the command
                    // starts "1#!#2$wav@@4$".
                    strInfo = (ucWFEOLMenu1.printGroupList ? "1" : "0") + "#!#" + strInfo;
                    strCommandKey = strInfo + ".wav";

                    // Any reply the subscriber writes back is not used, because strEventKeyValue
                    // stays null for this case.
                    OnProcessingKey("SaveDictation", "", ref strCommandKey);

                    break;
                case ProcessingWFEOLMenuKeys.GetVB6Parameter:
                    // Asks the host for a parameter string of "name@!@value" pairs separated by
                    // "@#@". For example, "isbarcodescan@!@1@#@externalcall@!@x" sets
                    // isBarcodeScan to true and ExternalCall to "x".
                    OnProcessingKey("GetVB6Parameter", "", ref strCommandKey);
                    string strParameter = strCommandKey;

                    // The string is parsed only if it contains "@#@", so a lone pair without a
                    // separator is not applied.
                    if (strParameter.IndexOf("@#@") > -1)
                    {
                        string[] arrParaList = System.Text.RegularExpressions.Regex.Split(strParameter, "@#@");
                        foreach (string strParaList in arrParaList)
                        {
                            if (strParaList.IndexOf("@!@") > -1)
                            {
                                string[] arrPara = System.Text.RegularExpressions.Regex.Split(strParaList, "@!@");

                                // Names are compared in lower case, and unknown names are skipped.
                                // For the flags, any value other than "1" gives false.
                                switch (arrPara[0].ToLower())
                                {
                                    case "iseolconference":
                                        ucWFEOLMenu1.isEOLConference = (arrPara[1] == "1" ? true : false);
                                        break;

                                    case "rewriteeol":
                                        ucWFEOLMenu1.rewriteEOL = (arrPara[1] == "1" ? true : false);
                                        break;
                                    
                                    case "isclonedictation":
                                        ucWFEOLMenu1.isCloneDictation = (arrPara[1] == "1" ? true : false);
                                        break;

                                    case "isbarcodescan":
                                        ucWFEOLMenu1.isBarcodeScan = (arrPara[1] == "1" ? true : false);
                                        break;

                                    case "externalcall":
                                        ucWFEOLMenu1.ExternalCall = arrPara[1];
                                        break;

                                    case "printgrouplist":
                                        ucWFEOLMenu1.printGroupList = (arrPara[1] == "1" ? true : false);
                                        break;
                                }
                            }
                        }
                    }
                    break;
            }
            return strEventKeyValue;
        }

        /// <summary>
        /// Handles commands sent by the host. It makes the menu, the ElementHost and this control
        /// visible before forwarding keyOption.
        /// </summary>
        public void SetSpecificFunctions(EOLMenuFunctions keyOption, ref object optionValue)
        {
            ucWFEOLMenu1.Visibility = Visibility.Visible;
            this.Visible = true;
            elementHost1.Visible = true;

            // RepaintView also refreshes this control, and the option reaches the menu twice: once
            // here and once through the general forward that follows.
            if (keyOption == EOLMenuFunctions.RepaintView)
            {
                this.Visible = true;
                this.Refresh();
                ucWFEOLMenu1.SetSpecificFunctions(EOLMenuFunctions.RepaintView, ref optionValue);
            }

            // Every option reaches the menu first, so the menu's own handling runs before the
            // property assignments in the switch.
            ucWFEOLMenu1.SetSpecificFunctions(keyOption, ref optionValue);
            Visibility eolButtonVisible = Visibility.Visible;

            switch (keyOption)
            {
                case (EOLMenuFunctions.IsVisible):
                    // The value "1" means visible; any other value means hidden.
                    ucWFEOLMenu1.ControlIsVisible(optionValue.ToString() == "1" ? true : false);
                    break;
                case (EOLMenuFunctions.RunSaveEOLData):
                    ucWFEOLMenu1.SaveDictationFile();
                    break;
                case (EOLMenuFunctions.SaveImmediatly):
                    // Convert.ToBoolean accepts a bool, a nonzero number, or the strings "True"
                    // and "False". A string such as "1" throws a FormatException, unlike the
                    // string checks used elsewhere.
                    ucWFEOLMenu1.saveImmediatly = System.Convert.ToBoolean(optionValue);
                    break;
                case (EOLMenuFunctions.DNCOMFile):
                    ucWFEOLMenu1.dnComFile = optionValue.ToString();
                    break;
                case (EOLMenuFunctions.RewriteEOL):
                    ucWFEOLMenu1.rewriteEOL = System.Convert.ToBoolean(optionValue);
                    break;
                case (EOLMenuFunctions.SetIsCloneDictation):
                    ucWFEOLMenu1.isCloneDictation = System.Convert.ToBoolean(optionValue);
                    break;
                case (EOLMenuFunctions.SetIsEOLConference):
                    ucWFEOLMenu1.isEOLConference = System.Convert.ToBoolean(optionValue);
                    break;
                case (EOLMenuFunctions.PrintGroupList):
                    ucWFEOLMenu1.printGroupList = System.Convert.ToBoolean(optionValue);
                    break;
                case (EOLMenuFunctions.InitializeEOLMenu):
                    ucWFEOLMenu1.Initialize();
                    break;
                case (EOLMenuFunctions.SetButtonVisibleSendAsEmail):
                    // Collapsed hides the button and also removes its layout space. Only "1" shows
                    // it.
                    eolButtonVisible = (optionValue.ToString() == "1" ? Visibility.Visible : Visibility.Collapsed);
                    ucWFEOLMenu1.SetVisibleButton(EOLButtonList.SendAsEmail, eolButtonVisible);
                    break;
                case (EOLMenuFunctions.SetButtonVisibleSendToGo):
                    eolButtonVisible = (optionValue.ToString() == "1" ? Visibility.Visible : Visibility.Collapsed);
                    ucWFEOLMenu1.SetVisibleButton(EOLButtonList.SendToGo, eolButtonVisible);
                    break;
                case (EOLMenuFunctions.PrepareEOLData):
                    // Uses the same "name@!@value" and "@#@" format as GetVB6Parameter. Entries
                    // that are missing keep their defaults: isNewFileName true, the other flags
                    // false, and akte and datei empty.
                    string strPreperateInfo = optionValue.ToString();

                    if (strPreperateInfo.IndexOf("@#@") > -1)
                    {
                        bool eolNoReset = false;
                        bool isNewFileName = true;
                        bool isPlayer = false;
                        bool dontChangeExterninfo = false;
                        string akte = "";
                        string datei = "";

                        string[] arrParaList = System.Text.RegularExpressions.Regex.Split(strPreperateInfo, "@#@");
                        foreach (string strParaList in arrParaList)
                        {
                            if (strParaList.IndexOf("@!@") > -1)
                            {
                                string[] arrPara = System.Text.RegularExpressions.Regex.Split(strParaList, "@!@");

                                switch (arrPara[0].ToLower())
                                {
                                    case "datei":
                                        datei = arrPara[1];
                                        break;
                                    case "akte":
                                        akte = arrPara[1];
                                        break;
                                    case "eolnoreset":
                                        eolNoReset = arrPara[1] == "1" ? true : false;
                                        break;
                                    case "isnewfilename":
                                        isNewFileName = arrPara[1] == "1" ? true : false;
                                        break;
                                    case "isplayer":
                                        isPlayer = arrPara[1] == "1" ? true : false;
                                        break;
                                    case "dontchangeexterninfo":
                                        dontChangeExterninfo = arrPara[1] == "1" ? true : false;
                                        break;
                                }
                            }
                        }

                        // Any values the menu writes back into eolNoReset or akte stay in these
                        // locals and are not passed back through optionValue.
                        ucWFEOLMenu1.PrepareEOLData(ref eolNoReset, ref akte, datei, isNewFileName, isPlayer, dontChangeExterninfo);
                        // Refreshes the menu, then its host, then this control, so the new data is
                        // redrawn.
                        ucWFEOLMenu1.Refresh();
                        elementHost1.Refresh();
                        this.Refresh();
                    }
                    break;
            }
        }

        /// <summary>
        /// With no subscriber attached, keyValue is left as it was, so callers receive the value
        /// they had prepared, often "".
        /// </summary>
        protected void OnProcessingKey(string commandKey, string subKey, ref string keyValue)
        {
            if (ProcessingKey != null)
            {
                ProcessingKey(commandKey, subKey, ref keyValue);
            }
        }
    }
}
