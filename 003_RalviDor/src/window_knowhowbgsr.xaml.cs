/*
 * A small information window that opens links in the system's default handler, closes on a button,
 * and saves a "don't show again" choice to ValreRiaIni.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace RalviDor
{
    /// <summary>
    /// Interaction logic for Window_KnowHowBGSR.xaml
    /// </summary>
    public partial class Window_KnowHowBGSR : Window
    {
        /// <summary>
        /// Stored from the constructor argument.
        /// </summary>
        private int _centraleasy;

        public Window_KnowHowBGSR(int _easy)
        {
            InitializeComponent();
            _centraleasy = _easy;
        }

        private void _buttonno_Click(object sender, RoutedEventArgs e)
        {
           this.Close();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Hands the link's own URI to the shell. Marking the event handled stops the Hyperlink
            // from navigating itself.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        /// <summary>
        /// Ignores the hyperlink's URI and opens a localized link instead. A failing launch is
        /// caught, so the window stays open.
        /// </summary>
        private void Hyperlink_Install_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            Hyperlink link = sender as Hyperlink;
            if (link != null)
            {
                try
                {
                    String p = RalviDor.Localization.KnowHow.OSE_YouTube_Instruction_Link;
                    System.Diagnostics.Process.Start(p);
                }
                catch { }
                e.Handled = true;
            }
        }

        private void Hyperlink_ValreRiaPartners_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            Hyperlink link = sender as Hyperlink;
            if (link != null)
            {
                try
                {
                    String p = RalviDor.Localization.KnowHow.OSE_Vor_Ort_Partner_Link;
                    System.Diagnostics.Process.Start(p);
                }
                catch { }
                e.Handled = true;
            }
        }

        private void _checkdontshowagain_Click(object sender, RoutedEventArgs e)
        {
            // An indeterminate checkbox (null) is saved as false.
            ValreRiaIni.DontShowKnowHowAgain = _checkdontshowagain.IsChecked.GetValueOrDefault();
        }
    }
}
