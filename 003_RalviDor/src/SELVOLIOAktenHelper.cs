namespace RalviDor
{
    /// <summary>
    /// The keys of the SELVOLIO file-reference control that ProcessingSELVOLIOAktenKeyDel passes on. No file of this
    /// library names a key or raises the delegate, so the set is empty.
    /// </summary>
    public static class SELVOLIOAktenHelper
    {
        public enum ProcessingWFSELVOLIOAktenKeys
        {
        }
    }
}
