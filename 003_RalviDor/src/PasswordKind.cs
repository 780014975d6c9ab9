/*
 * Password kinds: Unspecified is 0, then Contact, EPKFolder and SClip are 1 to 3.
 */
namespace RalviDor
{

    public enum PasswordKind
    {
        Unspecified = 0,
        Contact,
        EPKFolder,
        SClip,
    }


}
