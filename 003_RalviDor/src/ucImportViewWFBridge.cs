namespace RalviDor
{
    using System.Collections.Generic;
    using System.Windows.Forms;

    /// <summary>
    /// COM control of the import view: hosts the WPF ucWFImport and passes its commands to the host
    /// as ProcessingKey events (IImportViewComHelperEvents), like the other uc*Bridge classes.
    /// </summary>
    [System.Runtime.InteropServices.ComSourceInterfaces(typeof(RalviDor.IImportViewComHelperEvents))]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.Guid("2DE56DF3-B5E9-4F68-94B8-E8DEAFA20709")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public partial class ucImportViewWFBridge : UserControl, IImportView
    {
        public ucImportViewWFBridge()
        {
            this.InitializeComponent();
            this.ucWFImport1.ProcessingKey += new ProcessingImportKeyDel(ucWFImport1_ProcessingKey);
        }

        /// <summary>
        /// Processing keys from the wpf control: the key's name goes to the host, a file list as one
        /// string with \x01 before, between and after the names. The host's answer is handed back.
        /// </summary>
        private object ucWFImport1_ProcessingKey(TreeImportViewList.ProcessingDNImportKeys processKey, object subKey, object keyValue)
        {
            string newKeyValue;
            IEnumerable<string> fileList = keyValue as IEnumerable<string>;
            if (fileList != null && !(keyValue is string))
            {
                newKeyValue = "\x01";
                foreach (string fileName in fileList)
                {
                    newKeyValue = newKeyValue + fileName + "\x01";
                }
            }
            else
                newKeyValue = keyValue == null ? "" : keyValue.ToString();
            this.OnProcessingKey(processKey.ToString(), subKey == null ? "" : subKey.ToString(), ref newKeyValue);
            return newKeyValue;
        }

        /// <summary>
        /// InitializeImport loads the device tree, RefreshView reads devices and files again,
        /// RefreshComboxData the device type list; RepaintView shows the control.
        /// </summary>
        public void SetSpecificFunctions(ImportViewFunctions keyOption, ref object optionValue)
        {
            switch (keyOption)
            {
                case ImportViewFunctions.InitializeImport:
                    this.ucWFImport1.InitializeImport();
                    break;
                case ImportViewFunctions.RefreshView:
                    this.ucWFImport1.RefreshView();
                    break;
                case ImportViewFunctions.RefreshComboxData:
                    this.ucWFImport1.RefreshDeviceChoice();
                    break;
                case ImportViewFunctions.RepaintView:
                    this.Visible = true;
                    this.Refresh();
                    break;
            }
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public delegate void ProcessingKeyDel(string commandKey, string subKey, ref string keyValue);
        public event ProcessingKeyDel ProcessingKey;
        protected void OnProcessingKey(string commandKey, string subKey, ref string keyValue)
        {
            ProcessingKeyDel handler = this.ProcessingKey;
            if (handler != null)
            {
                handler(commandKey, subKey, ref keyValue);
            }
        }
    }
}
