using System;
using System.Drawing;
using System.Windows.Forms;

namespace RalviDor
{
    /// <summary>
    /// Progress window of the host's imports (DotNet.ProgressBarWindow): a main title, a progress line
    /// with bar, a file-count line with bar and, if wanted, a cancel button. The state is kept here and
    /// the window (WinForms) is only made by Show, so that creating one (as every new DotNet does) needs
    /// no display.
    /// </summary>
    public class ImportProgress
    {
        /// <summary>
        /// All state lives in these fields, so calls before Show or after Close are kept and shown
        /// by the next Show.
        /// </summary>
        private string title = "";
        private string mainTitle = "";
        private string progressText = "";
        private double progressValue;
        private double progressMax;
        private string fileCountText = "";
        private double fileCountValue;
        private double fileCountMax;
        private bool withCancelButton;
        private bool canceled;
        private Form form;
        private Label mainTitleLabel, progressLabel, fileCountLabel;
        private ProgressBar progressBar, fileCountBar;
        private Button cancelButton;

        public bool WithCancelButton
        {
            get { return withCancelButton; }
            set
            {
                withCancelButton = value;
                // UpdateForm returns at once while no window exists; the flag is applied when Show
                // creates it.
                UpdateForm();
            }
        }

        public void InitializeProgress(string title, double maxValue)
        {
            this.title = title ?? "";
            progressMax = maxValue;
            // A file-count max of 0 hides the file-count line and bar until AddFileCount sets a
            // max above 0.
            progressValue = fileCountValue = fileCountMax = 0;
            mainTitle = progressText = fileCountText = "";
            canceled = false;
            UpdateForm();
        }

        public void SetMainTitle(string mainTitle)
        {
            this.mainTitle = mainTitle ?? "";
            UpdateForm();
        }

        public void AddToProgress(string text, double value, double maxValue)
        {
            progressText = text ?? "";
            progressValue = value;
            progressMax = maxValue;
            UpdateForm();
        }

        public void AddFileCount(string text, double value, double maxValue)
        {
            fileCountText = text ?? "";
            fileCountValue = value;
            fileCountMax = maxValue;
            UpdateForm();
        }

        public bool GetIfCanceled()
        {
            return canceled;
        }

        public void Show()
        {
            if (form == null)
                CreateForm();
            UpdateForm();
            form.Show();
            // Refresh paints the window now rather than when the calling thread next handles
            // messages.
            form.Refresh();
        }

        public void Close()
        {
            if (form != null)
            {
                form.Close();
                form.Dispose();
                // Cleared so that a later Show builds a new window from the kept state.
                form = null;
            }
        }

        public void SetToForground()
        {
            if (form != null)
            {
                // TopMost is switched on and off again to bring the window to the front without
                // leaving it above all other windows.
                form.TopMost = true;
                form.Activate();
                form.TopMost = false;
            }
        }

        /// <summary>Share of value in max as a bar value of 0..100.</summary>
        internal static int Percent(double value, double max)
        {
            // Example: (3, 4) gives 75 and (5, 4) is clamped to 100. A max of 0 or below, or NaN,
            // gives 0, so ProgressBar.Value always gets a value inside 0..100.
            if (max <= 0 || double.IsNaN(value) || double.IsNaN(max))
                return 0;
            return (int)Math.Round(Math.Max(0, Math.Min(1, value / max)) * 100);
        }

        private void CreateForm()
        {
            form = new Form
            {
                FormBorderStyle = FormBorderStyle.FixedDialog,
                MaximizeBox = false,
                MinimizeBox = false,
                ShowInTaskbar = false,
                StartPosition = FormStartPosition.CenterScreen,
                ClientSize = new Size(420, 170),
                ControlBox = false,
            };
            mainTitleLabel = new Label { Location = new Point(12, 10), Size = new Size(396, 20), Font = new Font(form.Font, FontStyle.Bold) };
            progressLabel = new Label { Location = new Point(12, 36), Size = new Size(396, 18) };
            progressBar = new ProgressBar { Location = new Point(12, 56), Size = new Size(396, 16), Maximum = 100 };
            fileCountLabel = new Label { Location = new Point(12, 82), Size = new Size(396, 18) };
            fileCountBar = new ProgressBar { Location = new Point(12, 102), Size = new Size(396, 16), Maximum = 100 };
            cancelButton = new Button { Location = new Point(318, 132), Size = new Size(90, 26), Text = Localization.Common.ButtonCancel };
            // The button only sets the flag and the window stays open; the caller has to poll
            // GetIfCanceled and stop on its own.
            cancelButton.Click += (s, e) => canceled = true;
            form.Controls.AddRange(new Control[] { mainTitleLabel, progressLabel, progressBar, fileCountLabel, fileCountBar, cancelButton });
        }

        private void UpdateForm()
        {
            if (form == null)
                return;
            form.Text = title;
            mainTitleLabel.Text = mainTitle;
            progressLabel.Text = progressText;
            progressBar.Value = Percent(progressValue, progressMax);
            fileCountLabel.Text = fileCountText;
            fileCountBar.Value = Percent(fileCountValue, fileCountMax);
            fileCountLabel.Visible = fileCountBar.Visible = fileCountMax > 0;
            cancelButton.Visible = withCancelButton;
            form.Refresh();
        }
    }
}
