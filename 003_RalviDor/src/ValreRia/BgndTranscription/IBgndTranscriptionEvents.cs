/*
 * Dispatch event interface that delivers status changes, transcription start and completion, and a
 * by-reference flag the handler sets to enable or disable folder checking.
 */
using System.Runtime.InteropServices;

namespace ValreRia.BgndTranscription
{
    [Guid("90DB9485-91C4-4F8E-B438-92E321D4ADC5")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IBgndTranscriptionEvents
    {
        void StatusChanged(Status Status);

        void TranscriptionCompleted(bool Success, string Filename, string Speaker);

        void TranscriptionStarted(string Filename);

        void SetFolderCheckEnabled(ref bool Value);
    }
}
