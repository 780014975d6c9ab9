/*
 * COM-visible VMode surface. A VModeFunctions key picks the action, and ref optionValue carries
 * data both ways.
 */
using System.Runtime.InteropServices;
namespace RalviDor
{
    [ComVisible(true)]
    public interface IVMode
    {
        void SetSpecificFunctions(VModeFunctions keyOption, ref object optionValue);
    }
}
