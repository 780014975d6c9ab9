/*
 * Callback taking a TreeImportViewList.ProcessingDNImportKeys key, a subKey and a value, and
 * returning an object.
 */
namespace RalviDor
{
    public delegate object ProcessingImportKeyDel(TreeImportViewList.ProcessingDNImportKeys processKey, object subKey, object keyValue);

}
