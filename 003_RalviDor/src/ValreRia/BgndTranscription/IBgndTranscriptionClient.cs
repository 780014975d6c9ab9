/*
 * COM client for a background transcription queue. Initialize takes an owner window handle. Files
 * are added for a speaker and an optional topic, or removed, and the queue can be started, paused,
 * lock-paused or cleared. List and Speakers return strings, and Status returns the current state.
 */
using System.Runtime.InteropServices;

namespace ValreRia.BgndTranscription
{
    [Guid("78AB826B-E240-4432-AF1F-1D777170106C")]
    [ComVisible(true)]
    public interface IBgndTranscriptionClient
    {
        void Initialize(int ownerWindowHandle);

        bool StartQueue();

        bool PauseQueue();
        bool Add(string Filename, string Speaker, string Topic = null);
        bool Remove(string Filename);

        string List();
        string Speakers(bool bWithTopics = false);

        Status Status();

        bool Shutdown();

        bool LockPauseQueue();
        bool ReleaseDragon();

        bool ClearQueue();
    }
}
