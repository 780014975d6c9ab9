/*
 * Code-behind for a second information window that works like the grid variant: the help link
 * copies the document named in its Tag into the local _cloud folder and opens it, a video link
 * opens a fixed web address, the check box writes DontShowKnowHowNewTreeAgain, and OK closes the
 * window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;

using System.Windows.Forms;
using System.Diagnostics;
using System.Security.Cryptography;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Management;
using System.Printing;
using System.Windows.Markup;
using System.Windows.Media.Effects;
using System.Windows.Controls.Primitives;
using System.Xml.Xsl;

namespace RalviDor
{
    /// <summary>
    /// Interaktionslogik für Window_KnowHowNewTree.xaml
    /// </summary>
    public partial class Window_KnowHowNewTree : Window
    {
        public Window_KnowHowNewTree()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Resolves the source from DNHELPPATH, falling back to the "hilfe" folder beside the
        /// executable, and the target from LocalBasePath\_cloud, both ending in the Tag's file
        /// name.
        /// </summary>
        private void HelpFileLink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            Hyperlink l = sender as Hyperlink;
            if (l == null)
                return;

            string helppath = ValreRiaIni.DNHELPPATH;
            try
            {
                if (string.IsNullOrEmpty(helppath)) helppath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "hilfe");
                helppath = System.IO.Path.Combine(helppath, (string)l.Tag);
                string hilfefile = System.IO.Path.Combine(ValreRiaIni.LocalBasePath, "_cloud", (string)l.Tag);
                try
                {
                    // Deleting before copying keeps File.Copy from failing on an existing target;
                    // copy errors are swallowed so the open below still runs.
                    FileSystemHelper.LoggedFileDelete(hilfefile, "DTSL.Window_KnowHowNewGrid.HelpFileLink_RequestNavigate", "");
                    System.IO.File.Copy(helppath, hilfefile);
                }
                catch { }
                // Process.Start hands the path to the shell, which opens it with its associated
                // program; any failure is silently caught.
                System.Diagnostics.Process.Start(hilfefile);
            }
            catch
            { }
            e.Handled = true;
        }

        private void _checkdontshowagain_Click(object sender, RoutedEventArgs e)
        {
            // GetValueOrDefault maps an unset check state to false before saving.
            ValreRiaIni.DontShowKnowHowNewTreeAgain = _checkdontshowagain.IsChecked.GetValueOrDefault();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The address is hard-coded here and not read from the hyperlink; Process.Start opens it
        /// in the default browser.
        /// </summary>
        private void YouTube_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            Hyperlink l = sender as Hyperlink;
            if (l == null)
                return;

            try
            {
                string url = "https://youtu.be/FrGwMaImNJo";
                Process.Start(url);
            }
            catch
            { }
            // Handled is set whether or not the browser launched.
            e.Handled = true;
        }
    }
}
