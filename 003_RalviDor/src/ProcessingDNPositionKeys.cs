/*
 * Keys passed to ProcessingPositionKeyDel, numbered 0 to 4 starting from IsPlayerRecorderBusy.
 */
namespace RalviDor
{
    public enum ProcessingDNPositionKeys
    {   
        IsPlayerRecorderBusy,
        SetNewPosition,
        DeleteFile,
        DeleteAudiotoBOF,
        DeleteAudiotoEOF
    }
}
