/*
 * Byte-sized choice: None is 0, then Apply, Ignore and Discard are 1 to 3.
 */
namespace RalviDor
{
    public enum LegacyPasswordChoice : byte
    {
        None,
        Apply,
        Ignore,
        Discard,
    }
}
