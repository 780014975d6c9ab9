/*
 * Internal to this assembly: five values, from normal at 0 to msg at 4.
 */
namespace RalviDor
{
    internal enum RadioPriority
    {
        normal,
        hoch,
        frist,
        edit,
        msg,
    }
}
