/*
 * Byte-sized operation code: Unknown is 0, Encrypt is 1 and Add is 2.
 */
namespace RalviDor
{

    public enum PasswordOperation : byte
    {
        Unknown = 0,
        Encrypt,
        Add,
    }


}
