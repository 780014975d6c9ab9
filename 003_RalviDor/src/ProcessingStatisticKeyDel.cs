/*
 * Callback taking a StatisticHelper.ProcessingWFStatisticKeys key, a subKey and a value, and
 * returning an object.
 */
namespace RalviDor
{
    public delegate object ProcessingStatisticKeyDel(StatisticHelper.ProcessingWFStatisticKeys processKey, object subKey, object keyValue);

}
