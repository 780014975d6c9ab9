/*
 * Code-behind for an information window: its help hyperlink copies a document from the help folder
 * into the local _cloud folder and opens the copy, its check box stores a don't-show-again flag in
 * ValreRiaIni, and OK closes it.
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
    /// Interaktionslogik für Window_KnowHowNewGrid.xaml
    /// </summary>
    public partial class Window_KnowHowNewGrid : Window
    {
        public Window_KnowHowNewGrid()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The link's Tag holds the file name, e.g. Tag "a.pdf" copies &lt;help folder&gt;\a.pdf to
        /// &lt;LocalBasePath&gt;\_cloud\a.pdf; the help folder is DNHELPPATH, or "hilfe" under the
        /// application directory when that is null or empty.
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
                // File.Copy without overwrite throws if the target exists, so the old copy is
                // deleted first; a failed copy is ignored and any earlier local copy is still
                // opened.
                try
                {
                    FileSystemHelper.LoggedFileDelete(hilfefile, "DTSL.Window_KnowHowNewGrid.HelpFileLink_RequestNavigate", "");
                    System.IO.File.Copy(helppath, hilfefile);
                }
                catch { }
                System.Diagnostics.Process.Start(hilfefile);
            }
            catch
            { }
            // Set even when opening failed, so the event goes no further.
            e.Handled = true;
        }

        private void _checkdontshowagain_Click(object sender, RoutedEventArgs e)
        {
            // An indeterminate (null) state is stored as false.
            ValreRiaIni.DontShowKnowHowNewGridAgain = _checkdontshowagain.IsChecked.GetValueOrDefault();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
