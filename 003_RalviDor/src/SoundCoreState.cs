namespace RalviDor
{
    /// <summary>
    /// Player and recorder states; NoFileLoaded is the default 0.
    /// </summary>
    public enum SoundCoreState
    {
        NoFileLoaded,
        Stopped,
        Recording,
        PausedRecording,
        Playing,
        PausedPlaying,
        Rewinding,
        FastForwarding,
        // Paused (DotNet.SoundCoreState) reports either pause as the host code 8.
        Paused
    }



}
