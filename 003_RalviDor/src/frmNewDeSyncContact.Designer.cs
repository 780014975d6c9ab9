namespace RalviDor
{
    partial class frmNewDeSyncContact
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmNewDeSyncContact));
            this.btnOk = new System.Windows.Forms.Button();
            this.txtCustomerNr = new System.Windows.Forms.TextBox();
            this.txtUserNumber = new System.Windows.Forms.TextBox();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.lblCustomerNr = new RalviDor.frmNewDeSyncContact.HTTransparentLabel();
            this.lblUserNumber = new RalviDor.frmNewDeSyncContact.HTTransparentLabel();
            this.lblUserName = new RalviDor.frmNewDeSyncContact.HTTransparentLabel();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // txtCustomerNr
            // 
            resources.ApplyResources(this.txtCustomerNr, "txtCustomerNr");
            this.txtCustomerNr.Name = "txtCustomerNr";
            this.txtCustomerNr.TextChanged += new System.EventHandler(this.txtCustomerNr_TextChanged);
            this.txtCustomerNr.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtCustomerNr_KeyPress);
            // 
            // txtUserNumber
            // 
            resources.ApplyResources(this.txtUserNumber, "txtUserNumber");
            this.txtUserNumber.Name = "txtUserNumber";
            this.txtUserNumber.TextChanged += new System.EventHandler(this.txtUserNumber_TextChanged);
            this.txtUserNumber.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtUserNumber_KeyPress);
            // 
            // txtUserName
            // 
            resources.ApplyResources(this.txtUserName, "txtUserName");
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.TextChanged += new System.EventHandler(this.txtUserName_TextChanged);
            this.txtUserName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtUserName_KeyPress);
            // 
            // lblCustomerNr
            // 
            resources.ApplyResources(this.lblCustomerNr, "lblCustomerNr");
            this.lblCustomerNr.BackColor = System.Drawing.SystemColors.Window;
            this.lblCustomerNr.ForeColor = System.Drawing.Color.DarkGray;
            this.lblCustomerNr.Name = "lblCustomerNr";
            // 
            // lblUserNumber
            // 
            resources.ApplyResources(this.lblUserNumber, "lblUserNumber");
            this.lblUserNumber.BackColor = System.Drawing.SystemColors.Window;
            this.lblUserNumber.ForeColor = System.Drawing.Color.DarkGray;
            this.lblUserNumber.Name = "lblUserNumber";
            // 
            // lblUserName
            // 
            resources.ApplyResources(this.lblUserName, "lblUserName");
            this.lblUserName.BackColor = System.Drawing.SystemColors.Window;
            this.lblUserName.ForeColor = System.Drawing.Color.DarkGray;
            this.lblUserName.Name = "lblUserName";
            // 
            // frmNewDeSyncContact
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblUserName);
            this.Controls.Add(this.lblUserNumber);
            this.Controls.Add(this.lblCustomerNr);
            this.Controls.Add(this.txtUserName);
            this.Controls.Add(this.txtUserNumber);
            this.Controls.Add(this.txtCustomerNr);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmNewDeSyncContact";
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmNewDeSyncContact_FormClosed);
            this.Load += new System.EventHandler(this.frmNewDeSyncContact_Load);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.frmNewDeSyncContact_KeyPress);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        //https://docs.microsoft.com/en-us/dotnet/framework/winforms/controls/how-to-make-controls-on-a-form-ignore-mouse-clicks
        public class HTTransparentLabel : System.Windows.Forms.Label
        {
            private const int WM_NCHITTEST = 0x0084;
            private const int HTTRANSPARENT = (-1);

            protected override void WndProc(ref System.Windows.Forms.Message message)
            {
                if (message.Msg == WM_NCHITTEST)
                    message.Result = (System.IntPtr)HTTRANSPARENT;
                else
                    base.WndProc(ref message);
            }
        }
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.TextBox txtCustomerNr;
        private System.Windows.Forms.TextBox txtUserNumber;
        private System.Windows.Forms.TextBox txtUserName;
        private HTTransparentLabel lblCustomerNr;
        private HTTransparentLabel lblUserNumber;
        private HTTransparentLabel lblUserName;
    }
}
