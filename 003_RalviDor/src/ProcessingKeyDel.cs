/*
 * Callback taking a ProcessingDNWFKeys key and a value, and returning an object.
 */
namespace RalviDor
{
    public delegate object ProcessingKeyDel(ProcessingDNWFKeys processKey, object keyValue);

}
