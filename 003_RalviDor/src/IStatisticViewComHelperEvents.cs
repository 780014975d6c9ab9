/*
 * Dispatch-only COM callback for the statistic view. ProcessingKey is DispId 1 and can return a
 * value through ref keyValue.
 */
using System.Runtime.InteropServices;
namespace RalviDor
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IStatisticViewComHelperEvents
    {
        [DispId(1)]
        void ProcessingKey(string commandKey, string subKey, ref string keyValue);
    }



}
