/*
 * Hosts a WPF toolbar inside a COM-visible Windows Forms user control and relays its activity to
 * the host. Toolbar notifications arrive as enum values and leave as string-keyed ProcessingKey
 * events. Host commands go through SetSpecificFunctions to the hosted toolbar. A separate class
 * keeps two checkable context-menu flags that raise change notifications for binding.
 */
using System;
using System.Windows.Forms.Integration;
using System.Windows;
using System.Windows.Forms;
using static RalviDor.ToolbarHelper;
using System.Windows.Forms.VisualStyles;
using System.Windows.Forms.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Media;
using System.Runtime.InteropServices;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Reporting;
using Infragistics.Windows.Editors;
using Infragistics.Windows;
using Infragistics.Controls.Editors;
using System.Web;

namespace RalviDor
{
    /// <summary>
    /// Each flag setter raises PropertyChanged, so bound menu items keep their checked state in
    /// step.
    /// </summary>
    public class ContextMenuStatisticIsChecked : INotifyPropertyChanged
    {
        private bool _contextMenuAufkommen;
        private bool _contextMenuAuslastung = false;
        public bool ContextMenuAufkommen
        {
            get { return _contextMenuAufkommen; }
            set { _contextMenuAufkommen = value; NotifyPropertyChanged("ContextMenuAufkommen"); }
        }
        public bool ContextMenuAuslastung
        {
            get { return _contextMenuAuslastung; }
            set { _contextMenuAuslastung = value; NotifyPropertyChanged("ContextMenuAuslastung"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }

    /// <summary>
    /// COM clients receive events through IToolbarComHelperEvents. With no generated class
    /// interface, they call the control only through the interfaces it implements, such as
    /// IToolbar, under the fixed class id.
    /// </summary>
    [ComSourceInterfaces(typeof(IToolbarComHelperEvents))]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("D4CCA855-B831-43D2-8FB3-7216BC95678E")]
    [ComVisible(true)]
    public class ucToolbarWFBridge : System.Windows.Forms.UserControl, IToolbar
    {
        /// <summary>
        /// Kept out of COM export; COM clients get the event through the event-source interface
        /// instead.
        /// </summary>
        [ComVisible(false)]
        public delegate void ProcessingKeyDel(string commandKey, string subKey, ref string keyValue);
        public event ProcessingKeyDel ProcessingKey;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private ucWFToolbar ucWFToolbar1;

        public ucToolbarWFBridge()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates ucWFToolbar1; subscribing earlier
            // would dereference a null field.
            ucWFToolbar1.ProcessingKey += new ProcessingToolbarKeyDel(ucWFToolbar1_ProcessingKey);
        }
        /// <summary>
        /// Makes both the WPF toolbar and this control visible before relaying. The four known keys
        /// map to event names of the same spelling. Only ElementClicked passes a value, the text of
        /// keyValue. Other keys raise nothing. The result is always null, and any value a
        /// subscriber writes back into keyOption is dropped.
        /// </summary>
        private object ucWFToolbar1_ProcessingKey(ProcessingWFToolbarKeys processKey, object keyValue)
        {
            string keyOption = "";
            object rtnValue = null;

            ucWFToolbar1.Visibility = System.Windows.Visibility.Visible;
            this.Visible = true;

            switch (processKey)
            {
                case ProcessingWFToolbarKeys.GotFocus:
                    keyOption = "";
                    OnProcessingKey("GotFocus", "", ref keyOption);
                    break;
                case ProcessingWFToolbarKeys.ElementClicked:
                    keyOption = keyValue.ToString();
                    OnProcessingKey("ElementClicked", "", ref keyOption);
                    break;
                case ProcessingWFToolbarKeys.CloseToolbar:
                    keyOption = "";
                    OnProcessingKey("CloseToolbar", "", ref keyOption);
                    break;
                case ProcessingWFToolbarKeys.OpenToolbar:
                    keyOption = "";
                    OnProcessingKey("OpenToolbar", "", ref keyOption);
                    break;
            }
            return rtnValue;
        }

        /// <summary>
        /// Shows the host and this control, then hands the request to the hosted toolbar. Only for
        /// GetLastKey is the value it writes back turned into a string for the caller. RepaintView
        /// and every other option are forwarded unchanged.
        /// </summary>
        public void SetSpecificFunctions(ToolbarFunctions keyOption, ref object optionValue)
        {
            this.elementHost1.Visible = true;
            this.Visible = true;
            switch (keyOption)
            {
                case ToolbarFunctions.GetLastKey:
                    ucWFToolbar1.SetSpecificFunctions(keyOption, ref optionValue);
                    optionValue = optionValue.ToString();
                    break;
                case ToolbarFunctions.RepaintView:
                    ucWFToolbar1.SetSpecificFunctions(keyOption, ref optionValue);
                    break;
                default:
                    ucWFToolbar1.SetSpecificFunctions(keyOption, ref optionValue);
                    break;
            }
        }
        /// <summary>
        /// Raises ProcessingKey only when someone subscribes. Because keyValue is passed by ref, a
        /// handler can write back a reply that the caller then sees.
        /// </summary>
        protected void OnProcessingKey(string commandKey, string subKey, ref string keyValue)
        {
            if (ProcessingKey != null) {
                ProcessingKey(commandKey, subKey, ref keyValue);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docks the ElementHost to fill the control and sets the WPF toolbar as its child. Layout
        /// is suspended while the pieces are put together.
        /// </summary>
        private void InitializeComponent()
        {
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.ucWFToolbar1 = new ucWFToolbar();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(526, 271);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.ucWFToolbar1;
            // 
            // ucToolbarWFBridge
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.elementHost1);
            this.Name = "ucToolbarWFBridge";
            this.Size = new System.Drawing.Size(526, 271);
            this.ResumeLayout(false);
        }
    }
}
