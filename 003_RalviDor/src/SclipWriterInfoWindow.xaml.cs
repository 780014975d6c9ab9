using System.Windows;

namespace RalviDor
{
    /// <summary>
    /// Explains the sclip writer's keys (MessageDialog.ShowSclipWriterInfo); the window closes with true,
    /// and DontShowAgain is the state of its check box.
    /// </summary>
    public partial class SclipWriterInfoWindow : Window
    {
        public SclipWriterInfoWindow()
        {
            InitializeComponent();
            heading.Text = Localization.Message.SclipWriterInfoHeading;
            paragraph1.Text = Localization.Message.SclipWriterInfoParagraph1;
            paragraph2.Text = Localization.Message.SclipWriterInfoParagraph2;
            mediaKeysCaption.Text = Localization.Message.SclipWriterInfoMediaKeysCaption;
            onOffCaption.Text = Localization.Message.SclipWriterInfoOnOffCaption;
            onOffKeys.Text = Localization.Message.SclipWriterInfoOnOffKeys;
            rewindCaption.Text = Localization.Message.SclipWriterInfoRewindCaption;
            rewindKeys.Text = Localization.Message.SclipWriterInfoRewindKeys;
            rewindMediaKey.Text = Localization.Message.SclipWriterInfoRewindMediaKey;
            fastForwardCaption.Text = Localization.Message.SclipWriterInfoFastForwardCaption;
            fastForwardKeys.Text = Localization.Message.SclipWriterInfoFastForwardKeys;
            fastForwardMediaKey.Text = Localization.Message.SclipWriterInfoFastForwardMediaKey;
            dontShowAgainCheckBox.Content = Localization.Message.DontShowAgain;
            okButton.Content = Localization.Common.ButtonOK;
        }

        public bool DontShowAgain
        {
            get { return dontShowAgainCheckBox.IsChecked == true; }
            set { dontShowAgainCheckBox.IsChecked = value; }
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
