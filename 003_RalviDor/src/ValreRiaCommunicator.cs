namespace RalviDor
{
    /// <summary>
    /// The kinds of send channel ("slices") the grid's context menu asks about
    /// (GridViewHelper.ChannelActivated). Written from its callers.
    /// </summary>
    public static class ValreRiaCommunicator
    {
        public enum SliceType
        {
            EMail,
            DESync,
            WLAN,
            PlayerContact,
            IrcContact,
        }
    }
}
