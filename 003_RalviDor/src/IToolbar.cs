/*
 * COM-visible toolbar. A ToolbarFunctions key picks the action, and ref optionValue carries data
 * both ways.
 */
using System.Runtime.InteropServices;
namespace RalviDor
{
    [ComVisible(true)]
    public interface IToolbar
    {
          void SetSpecificFunctions(ToolbarFunctions keyOption, ref object optionValue);
    }
}
