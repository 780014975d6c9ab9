/*
 * Windows Forms user control with no child controls, sized 864 by 373 and scaled by font;
 * InitializeComponent only applies those settings.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RalviDor
{
    public class ucPositionBridge : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components;

        public ucPositionBridge()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Clean up any resources the control is using.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the component container only on explicit disposal, not when called from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ucPositionBridge
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ucPositionBridge";
            this.Size = new System.Drawing.Size(864, 373);
            this.ResumeLayout(false);
        }
    }
}
