/*
 * Queue states returned by Status() and passed to StatusChanged; the explicit values 0 to 6 give
 * COM clients fixed integers.
 */
using System.Runtime.InteropServices;

namespace ValreRia.BgndTranscription
{
    [Guid("96FF59C6-56C6-4F95-BA8E-0766DBD64ADE")]
    [ComVisible(true)]
    public enum Status
    {
        UNKNOWN = 0,
        INITIALIZING = 1,
        READY = 2,
        PAUSED = 3,
        TRANSCRIBING = 4,
        GETSPEAKERS = 5,
        LOCKPAUSED = 6,
    }
}
