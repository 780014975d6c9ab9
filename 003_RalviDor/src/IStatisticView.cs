/*
 * COM-visible statistic view. A StatisticViewFunctions key picks the action, and ref optionValue
 * carries data both ways.
 */
using System.Runtime.InteropServices;
namespace RalviDor
{
    [ComVisible(true)]
    public interface IStatisticView
    {
        void SetSpecificFunctions(StatisticViewFunctions keyOption, ref object optionValue);
    }
}
