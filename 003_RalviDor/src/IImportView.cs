/*
 * COM entry point that runs one ImportViewFunctions operation and passes its data through
 * optionValue by reference, in the same form as the other view interfaces.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using DNSTools;
using HtmlAgilityPack;
using System.Dynamic;
using ValreRia.BgndTranscription;
using Forms = System.Windows.Forms;
using ValreRia;
using RalviDor;

namespace RalviDor
{
    [ComVisible(true)]
    public interface IImportView
    {
        void SetSpecificFunctions(ImportViewFunctions keyOption, ref object optionValue);
    }
}
