using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using System.Windows.Interop;
using DNSTools;
using HtmlAgilityPack;
using System.Dynamic;
using ValreRia.BgndTranscription;
using Forms = System.Windows.Forms;
using ValreRia;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.OnOffPickers;
using Xceed.Wpf.Toolkit;
using RalviDor;
using ValreRia.Contact;

namespace RalviDor
{
    /// <summary>
    /// Single dispatch point; the action is chosen by ImportViewFunctions.
    /// </summary>
    [ComVisible(true)]
    public interface IImportView
    {
        void SetSpecificFunctions(ImportViewFunctions keyOption, ref object optionValue);
    }
}
