/*
 * COM entry point that runs one DictationInfoFunctions operation and passes its data through
 * optionValue by reference.
 */
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Windows;
using DNSTools;

namespace RalviDor
{
    [ComVisible(true)]
    public interface IDictationInfo
    {
        void SetSpecificFunctions(DictationInfoFunctions keyOption, ref object optionValue);
    }
}
