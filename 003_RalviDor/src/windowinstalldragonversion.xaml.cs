/*
 * Lets the user pick one of two install versions with two checkboxes, and records the choice in
 * choosenInstallVersion: -1 for none, 0 for legal, 1 for professional. OK confirms by setting Tag
 * to "ja" before closing. Closing without that Tag resets the choice to -1, so the caller reads
 * both values after the window closes. When the SELVOLIO path is non-empty, the selection controls
 * are hidden, a cancel button is shown and 0 is preselected.
 */
using System;
using System.Windows;
using System.Windows.Controls ;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
namespace RalviDor
{
    public partial class WindowInstallDragonVersion : Window
    {
        /// <summary>
        /// Static, so it is shared across instances, but each constructor recomputes it before
        /// InitializeText reads it.
        /// </summary>
        static bool isSELVOLIO;

        public  int  choosenInstallVersion { get; set; } 
        //-1: nichts
        // 0: legal
        // 1: prof

        public WindowInstallDragonVersion( )
        {
            isSELVOLIO = OptionsHelper.GetSELVOLIODatPath() != "";
            InitializeComponent();
            // Set to -1 before InitializeText so that the SELVOLIO case can override it with 0.
            choosenInstallVersion = -1;
            InitializeText();
        }
        
        void InitializeText()
        {
            if (isSELVOLIO)
            {
                this.chooseDragonTitle.Visibility = Visibility.Collapsed;
                this.chooseDragonPanel.Visibility = Visibility.Collapsed;
                this.chooseStandardText.Visibility = Visibility.Collapsed;
                this.onlyLegalText.Visibility = Visibility.Visible;
                this.btnCancel.Visibility = Visibility.Visible;
                this.choosenInstallVersion = 0;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
             // OK with no choice closes without a Tag, so Window_Closing keeps -1.
             if (  this.choosenInstallVersion > -1 )
             {
                  this.Tag  = "ja";
                  this.Close();
             }
             else
             {
                   this.Close();
             }
        }

        private void JaldeliaOnlineStore_RequestNavigate(object sender,System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            Hyperlink linkWebpage = sender as Hyperlink;
            if (linkWebpage != null)
            {
                try
                {
                    // The URL comes from the hyperlink's Tag. A missing Tag or a failed launch is
                    // caught and ignored.
                    String paramWebpage = linkWebpage.Tag.ToString();
                    System.Diagnostics.Process.Start(paramWebpage);
                }
                catch {}
                e.Handled = true;
            }
        }

        /// <summary>
        /// Toggles the choice. Clicking the current choice clears it to -1, and clicking while the
        /// other is chosen unchecks the other. Example: with the state at 1, clicking legal
        /// unchecks professional and sets 0.
        /// </summary>
        private void cbDragonLegal_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (choosenInstallVersion == 1)
            {
                cbDragonProfessional.IsChecked = false;
            }

            if (choosenInstallVersion == 0)
            {
                choosenInstallVersion = -1;
                return;
            }
            choosenInstallVersion = 0;
        }

        private void cbDragonProfessional_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Mirrors the legal handler: at 0, the legal box is unchecked and the state becomes 1.
            // At 1, it falls back to -1.
            if (choosenInstallVersion == 0)
            {
                cbDragonLegal.IsChecked = false;
            }

            if (choosenInstallVersion == 1)
            {
                choosenInstallVersion = -1;
                return;
            }
            choosenInstallVersion = 1;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Covers every close that did not confirm, such as the title-bar close, Cancel, or OK
            // with nothing chosen.
            if(this.Tag == null)
                choosenInstallVersion = -1;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            choosenInstallVersion = -1;
            this.Close();
        }
    }
}
