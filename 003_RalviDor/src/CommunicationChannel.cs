/*
 * Communication channel options, numbered from zero, with None as the default value.
 */
namespace RalviDor
{
    public enum CommunicationChannel
    {
        None,
        Dropbox,
        BitTorrent,
        WLAN,
        Gmail,
        EMail,
        DeSync,
        Irc,
    }
}
