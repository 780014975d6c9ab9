/*
 * Hosts the WPF control ucWFDictationInfo inside a WinForms UserControl through an ElementHost
 * that fills it, and exposes the whole to COM with an event source interface. The constructor
 * builds the layout first, then subscribes to the hosted control's ProcessingKey requests. COM
 * clients configure it through SetSpecificFunctions and receive key notifications through the
 * ProcessingKey event.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Management;

namespace RalviDor {
	/// <summary>
	/// Hostet das WPF-Steuerelement für Diktatinformationen in einer
	/// WinForms UserControl und stellt es COM zur Verfügung.
	/// </summary>
	[Guid("679D810B-AE8C-46C7-BC5E-C4422D0E405C")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true), ComSourceInterfaces(typeof(IDictationInfoComHelperEvents))]
	public class ucDInfoWFBridge: UserControl, IDictationInfo {

		public ucDInfoWFBridge() {

			this.InitializeComponent();
			// Must follow InitializeComponent, because ucWFDictationInfo1 is only created there.
			this.ucWFDictationInfo1.ProcessingKey += new ProcessingToolbarKeyDel(UcWFDictationInfo1_ProcessingKey);
		}

		/// <summary>
		/// Answers toolbar key requests from the hosted control; the result is null for every
		/// processKey and keyValue.
		/// </summary>
		private object UcWFDictationInfo1_ProcessingKey(ToolbarHelper.ProcessingWFToolbarKeys processKey, object keyValue) {

			string commandKey = "";

			object retValue = null;

      
			return retValue;
		}

		//---------------------------------------------------------------------
		//  Start from COM - Support
		//    Methods
		//---------------------------------------------------------------------
		//---------------------------------------------------------------------


		///' <summary>
		///' Configure external communication of control for this module
		///' </summary>
		///' <param name="keyOption">Function option to configure</param>
		///' <param name="optionValue">Value for the function option</param>
		///' <remarks></remarks>
		public void SetSpecificFunctions(DictationInfoFunctions keyOption, ref object optionValue) {
			// The control becomes visible on every call, whatever the option.
			this.Visible = true;

			// Only InitializeFileBox is forwarded, by ref, to the hosted control; other options
			// change nothing but visibility.
			if (keyOption == DictationInfoFunctions.InitializeFileBox) {
				this.ucWFDictationInfo1.SetSpecificFunctions(keyOption, ref optionValue);
			}
			
        }



		//---------------------------------------------------------------------
		//  Events to COM
		//---------------------------------------------------------------------

		[ComVisible(false)]
		public delegate void ProcessingKeyDel(string commandKey, string subKey, ref string keyValue);

		/// <summary>
		/// keyValue is passed by ref, so a subscriber can replace it and the caller sees the new
		/// string; with no subscriber it stays as given.
		/// </summary>
		protected void OnProcessingKey(string commandKey, string subKey, ref string keyValue) {
			if (ProcessingKey != null) {
				ProcessingKey(commandKey, subKey, ref keyValue);
			}
		}
		public event ProcessingKeyDel ProcessingKey;


		private void ucDInfoWFBridge_Resize(object sender, EventArgs e) {
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			// Base disposal also releases child controls such as elementHost1.
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// elementHost1 is docked Fill, so the WPF content follows the UserControl's size without
		/// any Resize handling.
		/// </summary>
		private void InitializeComponent() {
			this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
			this.ucWFDictationInfo1 = new RalviDor.ucWFDictationInfo();
			this.SuspendLayout();
			// 
			// elementHost1
			// 
			this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.elementHost1.Location = new System.Drawing.Point(0, 0);
			this.elementHost1.Name = "elementHost1";
			this.elementHost1.Size = new System.Drawing.Size(811, 420);
			this.elementHost1.TabIndex = 0;
			this.elementHost1.Text = "elementHost1";
			this.elementHost1.Child = this.ucWFDictationInfo1;
			// 
			// ucDInfoWFBridge
			// 
			this.Controls.Add(this.elementHost1);
			this.Name = "ucDInfoWFBridge";
			this.Size = new System.Drawing.Size(811, 420);
			this.Resize += new System.EventHandler(this.ucDInfoWFBridge_Resize);
			this.ResumeLayout(false);

		}
		#endregion

		private IContainer components;
		private System.Windows.Forms.Integration.ElementHost elementHost1;
		private ucWFDictationInfo ucWFDictationInfo1;
	}
}
