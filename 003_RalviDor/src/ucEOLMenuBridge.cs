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
        [ComVisible(false)]
        public delegate void ProcessingKeyDel(string commandKey, string subKey, ref string keyValue);
        public event ProcessingKeyDel ProcessingKey;

        public ucEOLMenuBridge()
        {
            InitializeComponent();

            // This subscription must come after InitializeComponent, which creates ucWFEOLMenu1.
            ucWFEOLMenu1.ProcessingKey += new ProcessingEOLMenuDel(UcWFEOLMenu1_ProcessingKey);
        }

        private object UcWFEOLMenu1_ProcessingKey(ProcessingWFEOLMenuKeys processKey, object keyValue)
        {
            // The host's handler may overwrite this through the ref parameter. For the create,
            // send and resize keys, that reply is returned to the menu.
            string strCommandKey = "";
            object strEventKeyValue = null;

            // Any event from the menu makes both the menu and this control visible before it is
            // handled.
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
                    // The int cast truncates the scaled size toward zero before it is sent to the
                    // host as text. A null keyValue converts to 0, and text that is not a number
                    // makes Convert.ToInt32 throw.
                    strCommandKey = ((int)(System.Convert.ToInt32(keyValue) * DotNetStatic.VB6ScreenMod)).ToString();
                    OnProcessingKey("NewResizeOfEOLMenu", "", ref strCommandKey);
                    strEventKeyValue = strCommandKey;
                    break;

                case ProcessingWFEOLMenuKeys.SaveDictation:

                    // A keyValue of any other type makes this cast throw.
                    strCommandKey = DictationInfoString((GridViewHelper.DictationInfos)keyValue, ucWFEOLMenu1.printGroupList);

                    // The host's reply to SaveDictation is not returned, because strEventKeyValue
                    // stays null for this key.
                    OnProcessingKey("SaveDictation", "", ref strCommandKey);

                    break;
                case ProcessingWFEOLMenuKeys.GetVB6Parameter:
                    OnProcessingKey("GetVB6Parameter", "", ref strCommandKey);
                    string strParameter = strCommandKey;

                    // The host's answer is applied only if it contains at least one "@#@".
                    // Names match in any case, unknown names are skipped, and a flag is set only
                    // by the exact value "1".
                    foreach (var para in SplitParameters(strParameter))
                    {
                        switch (para.Key)
                        {
                            case "iseolconference":
                                ucWFEOLMenu1.isEOLConference = (para.Value == "1" ? true : false);
                                break;

                            case "rewriteeol":
                                ucWFEOLMenu1.rewriteEOL = (para.Value == "1" ? true : false);
                                break;

                            case "isclonedictation":
                                ucWFEOLMenu1.isCloneDictation = (para.Value == "1" ? true : false);
                                break;

                            case "isbarcodescan":
                                ucWFEOLMenu1.isBarcodeScan = (para.Value == "1" ? true : false);
                                break;

                            case "externalcall":
                                ucWFEOLMenu1.ExternalCall = para.Value;
                                break;

                            case "printgrouplist":
                                ucWFEOLMenu1.printGroupList = (para.Value == "1" ? true : false);
                                break;
                        }
                    }
                    break;
            }
            return strEventKeyValue;
        }

        public void SetSpecificFunctions(EOLMenuFunctions keyOption, ref object optionValue)
        {
            ucWFEOLMenu1.Visibility = Visibility.Visible;
            this.Visible = true;
            elementHost1.Visible = true;

            if (keyOption == EOLMenuFunctions.RepaintView)
            {
                this.Visible = true;
                this.Refresh();
                ucWFEOLMenu1.SetSpecificFunctions(EOLMenuFunctions.RepaintView, ref optionValue);
            }

            // Every option is passed to the inner menu before the bridge handles it here.
            // RepaintView therefore reaches the inner menu twice.
            ucWFEOLMenu1.SetSpecificFunctions(keyOption, ref optionValue);
            // This only matters for the two button-visibility options. They set it to Collapsed
            // unless the value is "1".
            Visibility eolButtonVisible = Visibility.Visible;

            switch (keyOption)
            {
                case (EOLMenuFunctions.IsVisible):
                    ucWFEOLMenu1.ControlIsVisible(optionValue.ToString() == "1" ? true : false);
                    break;
                case (EOLMenuFunctions.RunSaveEOLData):
                    ucWFEOLMenu1.SaveDictationFile();
                    break;
                case (EOLMenuFunctions.SaveImmediatly):
                    // Convert.ToBoolean takes a bool, a number (non-zero is true) or the text
                    // "True"/"False". The text "1" throws here, unlike the "1" checks used for the
                    // strings the host sends.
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
                    eolButtonVisible = (optionValue.ToString() == "1" ? Visibility.Visible : Visibility.Collapsed);
                    ucWFEOLMenu1.SetVisibleButton(EOLButtonList.SendAsEmail, eolButtonVisible);
                    break;
                case (EOLMenuFunctions.SetButtonVisibleSendToGo):
                    eolButtonVisible = (optionValue.ToString() == "1" ? Visibility.Visible : Visibility.Collapsed);
                    ucWFEOLMenu1.SetVisibleButton(EOLButtonList.SendToGo, eolButtonVisible);
                    break;
                case (EOLMenuFunctions.PrepareEOLData):
                    string strPreperateInfo = optionValue.ToString();

                    // PrepareEOLData runs only when the text contains "@#@". Keys that are not
                    // given keep these defaults: isNewFileName true, the other flags false, and
                    // akte and datei empty.
                    if (strPreperateInfo.IndexOf("@#@") > -1)
                    {
                        bool eolNoReset = false;
                        bool isNewFileName = true;
                        bool isPlayer = false;
                        bool dontChangeExterninfo = false;
                        string akte = "";
                        string datei = "";

                        foreach (var para in SplitParameters(strPreperateInfo))
                        {
                            switch (para.Key)
                            {
                                case "datei":
                                    datei = para.Value;
                                    break;
                                case "akte":
                                    akte = para.Value;
                                    break;
                                case "eolnoreset":
                                    eolNoReset = para.Value == "1" ? true : false;
                                    break;
                                case "isnewfilename":
                                    isNewFileName = para.Value == "1" ? true : false;
                                    break;
                                case "isplayer":
                                    isPlayer = para.Value == "1" ? true : false;
                                    break;
                                case "dontchangeexterninfo":
                                    dontChangeExterninfo = para.Value == "1" ? true : false;
                                    break;
                            }
                        }

                        ucWFEOLMenu1.PrepareEOLData(ref eolNoReset, ref akte, datei, isNewFileName, isPlayer, dontChangeExterninfo);
                        ucWFEOLMenu1.Refresh();
                        elementHost1.Refresh();
                        this.Refresh();
                    }
                    break;
            }
        }

        /// <summary>
        /// With no subscriber, keyValue is left as the caller passed it.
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
