/*
 * Callback taking a VModeHelper.ProcessingWFVModeKeys key and a value, and returning an object.
 */
namespace RalviDor
{
    public delegate object ProcessingVModeKeyDel(VModeHelper.ProcessingWFVModeKeys processKey, object keyValue);

}
