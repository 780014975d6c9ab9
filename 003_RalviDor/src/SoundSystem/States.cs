namespace RalviDor.SoundSystem
{
    /// <summary>
    /// State of the playback chain. Initializing is 0: an external state that was never set
    /// means "no request".
    /// </summary>
    public enum PlaybackState
    {
        Initializing,
        Stopped,
        Playing,
        Paused,
        Rewinding,
        FastForwarding
    }

    /// <summary>
    /// State of the recording chain; Stopped is the default 0.
    /// </summary>
    public enum RecordingState
    {
        Stopped,
        Initializing,
        Recording,
        Paused
    }

    /// <summary>
    /// When playback is muted; Never (0) is the default.
    /// </summary>
    public enum MuteCondition
    {
        Never,
        WhenScanning,
        Always
    }

    /// <summary>
    /// Whether a stop request pauses instead; Never (0) is the default.
    /// </summary>
    public enum PauseCondition
    {
        Never,
        Always
    }
}
