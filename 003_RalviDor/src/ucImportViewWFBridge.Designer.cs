namespace RalviDor
{
    using System.Windows.Forms.Integration;

    public partial class ucImportViewWFBridge
    {
        private System.ComponentModel.IContainer components = null;
        private ElementHost elementHost1;
        private RalviDor.ucWFImport ucWFImport1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.ucWFImport1 = new RalviDor.ucWFImport();
            this.SuspendLayout();
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(1205, 490);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Child = this.ucWFImport1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.elementHost1);
            this.Name = "ucImportViewWFBridge";
            this.Size = new System.Drawing.Size(1205, 490);
            this.ResumeLayout(false);
        }
    }
}
