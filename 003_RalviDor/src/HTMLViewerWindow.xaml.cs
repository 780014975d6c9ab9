/*
 * Shows a local HTML file in the WPF browser control. It first adds a base href that points at the
 * file's folder, so that relative links and images resolve, and it fills the HTML-encoded user
 * name into a placeholder span.
 */
using System;
using System.IO;
using System.Web;
using System.Windows;

namespace RalviDor
{
    public partial class HTMLViewerWindow : Window
    {
        public HTMLViewerWindow()
        {
            InitializeComponent();
        }

        public bool LoadHtmlFile(string htmlPath, string userName)
        {
            try
            {
                string htmlContent = File.ReadAllText(htmlPath);

                // If the file has no <head tag, this IndexOf returns -1, the next IndexOf call
                // throws, and the catch returns false.
                int iInsertBaseHref = htmlContent.IndexOf("<head", StringComparison.OrdinalIgnoreCase);
                iInsertBaseHref = htmlContent.IndexOf(">", iInsertBaseHref);

                Uri fileUri = new Uri(Path.GetDirectoryName(htmlPath));
                string baseHref = fileUri.AbsoluteUri + "/";

                htmlContent = htmlContent.Insert(iInsertBaseHref + 1, @"<base href=""" + baseHref + @""">");

                userName = HttpUtility.HtmlEncode(userName);
                htmlContent = htmlContent.Replace(@"<span id=""dnName"">??</span>", @"<span id=""dnName"">" + userName + "</span>");

                webBrowser.NavigateToString(htmlContent);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
