using System.Runtime.InteropServices;
using System.Windows;
using Xceed.Wpf.Toolkit;
using System.Xml.Serialization;
using ValreRia.Contact;

namespace RalviDor
{
    /// <summary>
    /// Entry point driven by EOLMenuFunctions values.
    /// </summary>
    [ComVisible(true)]
    public interface IEOLMenu
    {
        void SetSpecificFunctions(EOLMenuFunctions keyOption, ref object optionValue);
    }
}
