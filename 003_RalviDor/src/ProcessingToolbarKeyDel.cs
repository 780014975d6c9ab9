/*
 * Callback taking a ToolbarHelper.ProcessingWFToolbarKeys key and a value, and returning an
 * object.
 */
namespace RalviDor
{
    public delegate object ProcessingToolbarKeyDel(ToolbarHelper.ProcessingWFToolbarKeys processKey, object keyValue);

}
