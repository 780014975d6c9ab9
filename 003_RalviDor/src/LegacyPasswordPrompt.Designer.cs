namespace RalviDor
{
    partial class LegacyPasswordPrompt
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LegacyPasswordPrompt));
            lblTop = new System.Windows.Forms.Label();
            rdbApply = new System.Windows.Forms.RadioButton();
            rdbIgnore = new System.Windows.Forms.RadioButton();
            rdbDiscard = new System.Windows.Forms.RadioButton();
            lblBottom = new System.Windows.Forms.Label();
            tblMain = new System.Windows.Forms.TableLayoutPanel();
            tblButtons = new System.Windows.Forms.TableLayoutPanel();
            btnOK = new System.Windows.Forms.Button();
            tblMain.SuspendLayout();
            tblButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblTop
            // 
            resources.ApplyResources(lblTop, "lblTop");
            lblTop.Name = "lblTop";
            // 
            // rdbApply
            // 
            resources.ApplyResources(rdbApply, "rdbApply");
            rdbApply.Checked = true;
            rdbApply.Name = "rdbApply";
            rdbApply.TabStop = true;
            rdbApply.UseVisualStyleBackColor = true;
            // 
            // rdbIgnore
            // 
            resources.ApplyResources(rdbIgnore, "rdbIgnore");
            rdbIgnore.Name = "rdbIgnore";
            rdbIgnore.UseVisualStyleBackColor = true;
            // 
            // rdbDiscard
            // 
            resources.ApplyResources(rdbDiscard, "rdbDiscard");
            rdbDiscard.Name = "rdbDiscard";
            rdbDiscard.UseVisualStyleBackColor = true;
            // 
            // lblBottom
            // 
            resources.ApplyResources(lblBottom, "lblBottom");
            lblBottom.Name = "lblBottom";
            // 
            // tblMain
            // 
            resources.ApplyResources(tblMain, "tblMain");
            tblMain.Controls.Add(lblTop, 0, 0);
            tblMain.Controls.Add(lblBottom, 0, 4);
            tblMain.Controls.Add(rdbDiscard, 0, 3);
            tblMain.Controls.Add(rdbIgnore, 0, 2);
            tblMain.Controls.Add(rdbApply, 0, 1);
            tblMain.Controls.Add(tblButtons, 0, 5);
            tblMain.Name = "tblMain";
            // 
            // tblButtons
            // 
            resources.ApplyResources(tblButtons, "tblButtons");
            tblButtons.Controls.Add(btnOK, 1, 1);
            tblButtons.Name = "tblButtons";
            // 
            // btnOK
            // 
            resources.ApplyResources(btnOK, "btnOK");
            btnOK.Name = "btnOK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            // 
            // LegacyPasswordPrompt
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ControlBox = false;
            this.Controls.Add(tblMain);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = "LegacyPasswordPrompt";
            ShowIcon = false;
            ShowInTaskbar = false;
            tblMain.ResumeLayout(false);
            tblMain.PerformLayout();
            tblButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lblTop;
        private System.Windows.Forms.RadioButton rdbApply;
        private System.Windows.Forms.RadioButton rdbIgnore;
        private System.Windows.Forms.RadioButton rdbDiscard;
        private System.Windows.Forms.Label lblBottom;
        private System.Windows.Forms.TableLayoutPanel tblMain;
        private System.Windows.Forms.TableLayoutPanel tblButtons;
        private System.Windows.Forms.Button btnOK;
    }
}
