/*
 * COM entry point that runs one EOLMenuFunctions operation and passes its data through optionValue
 * by reference.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Xml.Serialization;

namespace RalviDor
{
    [ComVisible(true)]
    public interface IEOLMenu
    {
        void SetSpecificFunctions(EOLMenuFunctions keyOption, ref object optionValue);
    }
}
