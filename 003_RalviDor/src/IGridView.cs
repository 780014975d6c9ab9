/*
 * COM entry point that applies one SetGridViewOptions option, passing the option's value through
 * optionValue by reference.
 */
using System.Runtime.InteropServices;
using DNSTools;
using System.Windows;
using System.Printing;
using System.Windows.Forms;
using System.Windows.Documents.Serialization;
using System.Windows.Xps.Packaging;
using System.Runtime.InteropServices.ComTypes;

namespace RalviDor
{
    [ComVisible(true)]
    public interface IGridView
    {
        void SetSpecificOption(SetGridViewOptions keyOption, ref object optionValue);
    }
}
