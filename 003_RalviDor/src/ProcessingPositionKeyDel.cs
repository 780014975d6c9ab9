/*
 * Callback taking a ProcessingDNPositionKeys key, a subKey and a value, and returning an object.
 */
namespace RalviDor
{
    public delegate object ProcessingPositionKeyDel(ProcessingDNPositionKeys processKey, object subKey, object keyValue);

}
