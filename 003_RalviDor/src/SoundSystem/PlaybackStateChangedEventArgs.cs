namespace RalviDor.SoundSystem {
    /// <summary>
    /// Allows changes in the current playback state to be reported to the application
    /// window that started the Playback/PlayerToolsForm.
    /// </summary>
    public class PlaybackStateChangedEventArgs : System.EventArgs {
        /// <summary>Gets the playback state from which the playback transitioned</summary>
        public PlaybackState OldState {get;}

        /// <summary>Gets the playback state to which the playback transitioned</summary>
        public PlaybackState NewState {get;}

        /// <summary>Gets the exception that caused the playback to fail, or null if there was no error</summary>
        public System.Exception Exception {get;}

        /// <summary>
        /// Initialises a new <see cref="PlaybackStateChangedEventArgs"/>.
        /// </summary>
        /// <param name="oldState">The state of playback before the change event</param>
        /// <param name="newState">The current state of playback</param>
        /// <param name="exception">The exception that caused the playback to fail, or null</param>
        public PlaybackStateChangedEventArgs(PlaybackState oldState,PlaybackState newState,System.Exception exception) {
            // The exception is kept as given; null means the transition was not caused by an
            // error.
            this.OldState = oldState;
            this.NewState = newState;
            this.Exception = exception;
        }
    }
}
