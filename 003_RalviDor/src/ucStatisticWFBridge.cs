/*
 * Hosts a WPF statistic control inside a COM-visible WinForms user control and relays that
 * control's key notifications to the host as string commands. The constructor subscribes to the
 * WPF control's ProcessingKey event. The handler maps each key to a command name and raises this
 * control's own ProcessingKey event with a ref string value, which subscribers may overwrite. File
 * lists are joined into one \x01-delimited string first.
 */
namespace RalviDor
{
    using System;
    using System.Linq;
    using System.Windows.Forms;

    [System.Runtime.InteropServices.ComSourceInterfaces(typeof(RalviDor.IStatisticViewComHelperEvents))]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.Guid("FBAAFF5D-0889-4CDA-825B-F426A7286478")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public partial class ucStatisticWFBridge : UserControl, IStatisticView
    {
        #region variables
        /// <summary>
        /// Height saved before the print height is applied, so that a later non-print call can
        /// restore it; it stays 0 until a "print" call has run.
        /// </summary>
        private int chartHeight;
        #endregion

        public ucStatisticWFBridge()
        {
            this.InitializeComponent();
            // Must follow InitializeComponent, because ucWFStatistic1 is only created there.
            this.ucWFStatistic1.ProcessingKey += new ProcessingStatisticKeyDel(ucWFStatistic1_ProcessingKey);
        }

        /// <summary>
        /// Processing keys from the wpf control 
        /// </summary>
        private object ucWFStatistic1_ProcessingKey(StatisticHelper.ProcessingWFStatisticKeys processKey, object subKey, object keyValue)
        {
            StatisticHelper.DropFilesList dropFilesList = new StatisticHelper.DropFilesList();
            string newKeyValue = "";
            object returnValue = null;

            // Every key, whatever its kind, makes both the WPF control and this host visible
            // before it is dispatched.
            this.ucWFStatistic1.Visibility = System.Windows.Visibility.Visible;
            this.Visible = true;
            switch (processKey)
            {
                case StatisticHelper.ProcessingWFStatisticKeys.ColumnClick:
                    newKeyValue = keyValue.ToString();
                    this.OnProcessingKey("ColumnClick", "", ref newKeyValue);
                    // Only ColumnClick hands the subscriber's rewritten string back to the WPF
                    // control; every other key returns null.
                    returnValue = newKeyValue;
                    break;
                case StatisticHelper.ProcessingWFStatisticKeys.SetChartHeightForPrint:
                    // Example: with the control at 490 high, "print" stores 490 and sets 1000, and
                    // any other subKey sets 490 back; a non-print call with nothing stored sets
                    // the height to 0.
                    if (subKey.ToString() == "print")
                    {
                        this.chartHeight = this.Height;
                        this.Height = 1000;
                    }
                    else
                    {
                        this.Height = this.chartHeight;
                    }
                    break;
                case StatisticHelper.ProcessingWFStatisticKeys.DropFiles:
                    dropFilesList = (StatisticHelper.DropFilesList)keyValue;
                    // Example: files a.txt and b.txt become "\x01a.txt\x01b.txt\x01", and an empty
                    // list gives "\x01"; the folder path travels as the subKey.
                    newKeyValue = "\x01";
                    foreach (string fileName in dropFilesList.FileList)
                    {
                        newKeyValue = newKeyValue + fileName + "\x01";
                    }
                    this.OnProcessingKey("DropFiles", dropFilesList.FolderPath, ref newKeyValue);
                    break;
                case StatisticHelper.ProcessingWFStatisticKeys.FolderCheckEnabled:
                    newKeyValue = keyValue.ToString();
                    this.OnProcessingKey("FolderCheckEnabled", "", ref newKeyValue);
                    break;
                case StatisticHelper.ProcessingWFStatisticKeys.FolderCheckDisabled:
                    newKeyValue = keyValue.ToString();
                    this.OnProcessingKey("FolderCheckDisabled", "", ref newKeyValue);
                    keyValue = newKeyValue;
                    break;
                case StatisticHelper.ProcessingWFStatisticKeys.ImportSclipDragDrop:
                    dropFilesList = (StatisticHelper.DropFilesList)keyValue;
                    newKeyValue = "\x01";
                    foreach (string fileName in dropFilesList.FileList)
                    {
                        newKeyValue = newKeyValue + fileName + "\x01";
                    }
                    this.OnProcessingKey("ImportSclipDragDrop", dropFilesList.FolderPath, ref newKeyValue);
                    break;
                case StatisticHelper.ProcessingWFStatisticKeys.PlayerDnDAbo:
                    newKeyValue = keyValue.ToString();
                    this.OnProcessingKey("PlayerDnDAbo", "", ref newKeyValue);
                    break;
                case StatisticHelper.ProcessingWFStatisticKeys.ToDocumentFolder:
                    dropFilesList = (StatisticHelper.DropFilesList)keyValue;
                    newKeyValue = "\x01";
                    foreach (string fileName in dropFilesList.FileList)
                    {
                        newKeyValue = newKeyValue + fileName + "\x01";
                    }
                    this.OnProcessingKey("ToDocumentFolder", dropFilesList.FolderPath, ref newKeyValue);
                    break;
            }
            return returnValue;
        }
        /// <summary>
        /// set functions like Filter and sort 
        /// </summary>
        public void SetSpecificFunctions(StatisticViewFunctions keyOption, ref object optionValue)
        {
            // Only RepaintView is acted on; other options are ignored and optionValue is left
            // unchanged.
            if (keyOption == StatisticViewFunctions.RepaintView)
            {
                this.Visible = true;
                this.Refresh();
            }
        }
        [System.Runtime.InteropServices.ComVisible(false)]
        public delegate void ProcessingKeyDel(string commandKey, string subKey, ref string keyValue);
        public event ProcessingKeyDel ProcessingKey;
        protected void OnProcessingKey (string commandKey, string subKey, ref string keyValue)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // invocation list, even if a subscriber detaches in between.
            ProcessingKeyDel handler  = this.ProcessingKey;
            if (handler != null)
            {
                // With several subscribers, each one receives the keyValue as left by the one
                // before it, because the ref argument is shared across the invocation list.
                handler (commandKey, subKey, ref keyValue);
            }
        }
    }
}
