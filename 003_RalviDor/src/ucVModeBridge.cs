/*
 * Exposes a WinForms UserControl to COM that hosts a WPF view-mode control through an ElementHost.
 * It follows the same two-way relay as the tree bridge, on a smaller scale. Outbound, only the
 * RefreshAllViews key is turned into a string command on this control's ProcessingKey event.
 * Inbound, SetSpecificFunctions handles RepaintView and ShutDownAll locally and then forwards
 * every key to the hosted control.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections.Generic;
namespace RalviDor
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IVModeComHelperEvents))]
    [ComVisibleAttribute(true)]
    [Guid("57DC3C4A-B215-414C-9028-5351C1E5D09A")]
    public partial class ucVModeBridge : System.Windows.Forms.UserControl, IVMode
    {
        private string debugName
        {
            get { return "ucVModeBridge"; }
            set { _debugName = value; }
        }
        private string _debugName = "";
        #region  ERST hinzugefügt
        public ucVModeBridge()
        {
            InitializeComponent();
            ucWFVMode1.ProcessingKey += ucWFVMode1_ProcessingKey;



        }
        
        

        /// <summary>
        /// Every key other than RefreshAllViews is ignored, and the result is always null.
        /// </summary>
        private object ucWFVMode1_ProcessingKey(VModeHelper.ProcessingWFVModeKeys processKey, object keyValue)
        {
            String keyString = "";
            object returnObject = null;

            switch (processKey)
            {
                case VModeHelper.ProcessingWFVModeKeys.RefreshAllViews:
                    keyString = keyValue.ToString();
                    OnProcessingKey("RefreshAllViews", "", ref keyString);
                    break;
            }
            return returnObject;
        }





        #endregion
        #region IVMode Members
        /// <summary>
        /// ShutDownAll stops the hosted control and disposes this bridge. The forwarding line after
        /// the switch still runs for every key, including ShutDownAll.
        /// </summary>
        public void SetSpecificFunctions(VModeFunctions keyOption, ref object optionValue)
        {
            switch (keyOption)
            {
                case VModeFunctions.RepaintView:
                    // Logs the control's position and size before it is made visible and redrawn.
                    DebugFile.SetDebugText(debugName, 16, "SetSpecificOption", "Top: " + this.Top.ToString() + " --- Left: " + this.Left.ToString() + " --- width: " + this.Width.ToString() + " --- height: " + this.Height.ToString(), false);
                    this.Visible = true;
                    this.Refresh();
                    break;
                case VModeFunctions.ShutDownAll:
                    ucWFVMode1.ShutDownAll();
                    this.Dispose();
                    break;
            }
                ucWFVMode1.SetSpecificFunctions(keyOption, ref optionValue);
        }
        #endregion

        #region ProcessingKey

        [ComVisible(false)]
        public delegate void ProcessingKeyDel(String commandKey, String subKey, ref String keyValue);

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
        /// Returns a copy with "" inserted at index 0. ["x"] becomes ["","x"].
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
