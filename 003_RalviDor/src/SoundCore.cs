/*
 * Runs one wave file through a single transport state machine: a static lock guards the loaded
 * file, one playback chain, one recording chain and the state callers see. Loading a file builds
 * both chains. The transport calls move between them by stopping one side, carrying its stop
 * position over in StoppedPosition, and then setting the other chain's state. Each internal
 * transition writes ExternalState before it changes a chain, so a chain event that only reports
 * the state it was just given finds the state already matching and is dropped. StateChanged
 * therefore reports changes that come from the chains. Device changes rebuild the affected chain
 * and resume at the same position, and the chunk helpers read and write tagged text in the loaded
 * file or in another file opened for the call.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Timers;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Media;
using NAudio.Wave;
using NAudio.CoreAudioApi;
using System.Linq.Expressions;

namespace RalviDor
{
    /// <summary>
    /// Every field is static and shared by the whole process. Members that change state take Lock,
    /// while the Position, Length and CurrentVolumeLevel getters read the fields without it.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("MidpointRounding.AwayFromZero", "GL0091")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("NonShortCircuitLogicalConditional", "GL0015")]
    public static class SoundCore
    {
        /// <summary>
        /// Payload of StateChanged: the external state before and after a change raised by a chain,
        /// plus the exception that chain put into its own event args.
        /// </summary>
        public class StateChangedEventArgs : EventArgs
        {
            public SoundCoreState OldState { get; }
            public SoundCoreState NewState { get; }
            public Exception Exception { get; }

            public StateChangedEventArgs(SoundCoreState oldState, SoundCoreState newState, Exception exception)
            {
                this.OldState = oldState;
                this.NewState = newState;
                this.Exception = exception;
            }
        }

        //

        public static WaveFormatEncoding DefaultFormatTag { get; set; } = WaveFormatEncoding.Pcm;
        /// <summary>
        /// LoadFile builds the file's WaveFormat from DefaultSampleRate and DefaultChannels only,
        /// so a change takes effect at the next load.
        /// </summary>
        public static int DefaultSampleRate { get; set; } = 22050;
        public static short DefaultChannels { get; set; } = 1;

        /// <summary>
        /// Passed to the chain constructors, so a new value applies only to chains built
        /// afterwards, on the next load or device switch.
        /// </summary>
        public static int DesiredPlaybackLatencyMS { get; set; } = 100;
        public static int DesiredRecordingLatencyMS { get; set; } = 100;

        //

        static readonly object Lock = new object();

        /// <summary>
        /// After LoadFile or UnloadFile, ExternalState is NoFileLoaded exactly when LoadedFile is
        /// null, because both methods set the two together.
        /// </summary>
        static SoundSystem.WaveFile  LoadedFile;
        static SoundCoreState        ExternalState;

        public static string LoadedFilePath {
            get => SoundCore.LoadedFile?.FilePath;
            set {
                // An empty string counts as null and unloads. The comparison is ordinal, so
                // assigning the current path does nothing, but the same path in different letter
                // case reloads the file.
                var filePath = value?.Length > 0 ? value : null;
                if (filePath != SoundCore.LoadedFilePath)
                    SoundCore.LoadFile(filePath);
            }
        }

        /// <summary>
        /// Setting State runs the matching transport call through SetState rather than storing the
        /// value.
        /// </summary>
        public static SoundCoreState State {
            get => SoundCore.ExternalState;
            set => SoundCore.SetState(value);
        }

        public static TimeSpan Position {
            get => SoundCore.GetPosition();
            set => SoundCore.SetPosition(value);
        }

        public static TimeSpan Length {
            get {
                var file = SoundCore.LoadedFile;
                if (file is null)
                    return default;
                // Duration comes from the byte count: for example, 441000 data bytes at 44100
                // average bytes per second give 10 s. It is zero when no file is loaded.
                return TimeSpanFromSeconds((double)file.Length / file.WaveFormat.AverageBytesPerSecond);
            }
        }

        public static sbyte CurrentVolumeLevel {
            get {
                // The level is read from the chain that matches the current state. -100 is
                // returned when idle or when that chain is null.
                switch (SoundCore.State) {
                    case SoundCoreState.Recording:
                    case SoundCoreState.PausedRecording:
                        return SoundCore.RecordingChain?.CurrentVolumeLevel ?? (sbyte)-100;

                    case SoundCoreState.Playing:
                    case SoundCoreState.PausedPlaying:
                    case SoundCoreState.Rewinding:
                    case SoundCoreState.FastForwarding:
                        return SoundCore.PlaybackChain?.CurrentVolumeLevel ?? (sbyte)-100;

                    default:
                        return -100;
                }
            }
        }

        static SoundSystem.PlaybackChain  PlaybackChain;
        static SoundSystem.MuteCondition  _MutePlayback;

        /// <summary>
        /// The value is kept so each newly built playback chain starts with the same mute setting,
        /// and it is also pushed to the live chain at once.
        /// </summary>
        public static SoundSystem.MuteCondition MutePlayback {
            get => SoundCore._MutePlayback;
            set {
                SoundCore._MutePlayback = value;
                var playbackChain = SoundCore.PlaybackChain;
                if (playbackChain != null)
                    playbackChain.Mute = value;
            }
        }

        static SoundSystem.RecordingChain  RecordingChain;

        /// <summary>
        /// Per-direction caches, created on first use by GetPlaybackDevices and
        /// GetRecordingDevices.
        /// </summary>
        static CachedDeviceList PlaybackDevices;
        static CachedDeviceList RecordingDevices;

        /// <summary>
        /// A device list snapshot valid until ValidUntil, plus the synthetic default-role entries
        /// derived from it, which are rebuilt whenever the list is refreshed.
        /// </summary>
        class CachedDeviceList
        {
            public IReadOnlyList<AudioDevice> Devices;
            public IReadOnlyList<AudioDevice> DefaultDevices;
            public DateTime ValidUntil;
        }

        /// <summary>
        /// Raised after Lock is released, only from the chain event handlers, and only when the
        /// mapped state differs from the previous one.
        /// </summary>
        public static event Action<StateChangedEventArgs> StateChanged;

        //

        public static void LoadFile(string filePath)
        {
            // Stop first so the old chains are idle. Then detach the file and both chains, and
            // dispose them on a background task so the new load does not wait for them.
            lock (SoundCore.Lock) {
                SoundCore.Stop();

                SoundCore.ExternalState = SoundCoreState.NoFileLoaded;

                var loadedFile    = SoundCore.LoadedFile;
                var playbackChain = SoundCore.PlaybackChain;
                var recordingChain = SoundCore.RecordingChain;
                SoundCore.LoadedFile     = null;
                SoundCore.PlaybackChain  = null;
                SoundCore.RecordingChain = null;

                // The handlers compare sender with the current chain, so any late event from these
                // detached chains is ignored.
                Task.Run(() => SoundCore.UnloadFile(loadedFile, playbackChain, recordingChain));

                // A newly loaded file starts at position zero.
                SoundCore.StoppedPosition = default;

                if (filePath is not null) {
                    // If the WaveFile constructor throws, the state stays NoFileLoaded with all
                    // three fields null. The state becomes Stopped before the chains are built, so
                    // neither chain gets a NotifyRecording or NotifyPlaying call.
                    SoundCore.LoadedFile = new SoundSystem.WaveFile(filePath, new WaveFormat(SoundCore.DefaultSampleRate, SoundCore.DefaultChannels));
                    SoundCore.ExternalState = SoundCoreState.Stopped;
                    SoundCore.CreatePlaybackChain();
                    SoundCore.CreateRecordingChain();
                }
            }
        }

        /// <summary>
        /// Same teardown as LoadFile(null), except the file is disposed on the calling thread
        /// inside the lock; only the chains are disposed on background tasks.
        /// </summary>
        public static void UnloadFile()
        {
            lock (SoundCore.Lock) {
                SoundCore.Stop();

                SoundCore.ExternalState = SoundCoreState.NoFileLoaded;
                SoundCore.UnloadFile(SoundCore.LoadedFile, SoundCore.PlaybackChain, SoundCore.RecordingChain);
                SoundCore.LoadedFile     = null;
                SoundCore.PlaybackChain  = null;
                SoundCore.RecordingChain = null;
            }
        }

        /// <summary>
        /// Each argument may be null. The file is disposed synchronously and each chain on its own
        /// task.
        /// </summary>
        static void UnloadFile(SoundSystem.WaveFile loadedFile, SoundSystem.PlaybackChain playbackChain, SoundSystem.RecordingChain recordingChain)
        {
            loadedFile?.Dispose();
            if (playbackChain != null)
                Task.Run(() => playbackChain.Dispose());
            if (recordingChain != null)
                Task.Run(() => recordingChain.Dispose());
        }

        public static void Stop()
        {
            lock (SoundCore.Lock) {
                // Stopping hands the work to the side that is active, and that side saves its
                // position into StoppedPosition. Stopped and NoFileLoaded are no-ops.
                switch (SoundCore.ExternalState) {
                    case SoundCoreState.Recording:
                    case SoundCoreState.PausedRecording:
                        SoundCore.StopRecording();
                        break;

                    case SoundCoreState.Playing:
                    case SoundCoreState.PausedPlaying:
                    case SoundCoreState.Rewinding:
                    case SoundCoreState.FastForwarding:
                        SoundCore.StopPlayback();
                        break;

                    case SoundCoreState.NoFileLoaded:
                    case SoundCoreState.Stopped:
                        break;

                    default:
                        throw new NotImplementedException($"Unknown {nameof(SoundCoreState)} constant: {SoundCore.ExternalState}");
                }
            }
        }

        /// <summary>
        /// Each pair shares one implementation. The void form throws InvalidOperationException
        /// where the request cannot apply, and the Try form returns false there instead; unknown
        /// states throw in both. With toggle set, repeating a request flips to its paired state,
        /// for example Play while Playing pauses.
        /// </summary>
        public static void Record(bool toggle = false) =>        SoundCore.Record(     exception: true , toggle);
        public static bool TryRecord(                  bool toggle = false) =>            SoundCore.Record(     exception: false, toggle);

        public static void PauseRecord(bool toggle = false) =>        SoundCore.PauseRecord(exception: true , toggle);
        public static bool TryPauseRecord(                  bool toggle = false) =>            SoundCore.PauseRecord(exception: false, toggle);

        public static void Play(bool toggle = false) =>        SoundCore.Play(     exception: true , toggle);
        public static bool TryPlay(                  bool toggle = false) =>            SoundCore.Play(     exception: false, toggle);

        public static void PausePlay(bool toggle = false) =>        SoundCore.PausePlay(exception: true , toggle);
        public static bool TryPausePlay(                  bool toggle = false) =>            SoundCore.PausePlay(exception: false, toggle);

        public static void Pause(bool toggle = false) =>        SoundCore.Pause(     exception: true , toggle);
        public static bool TryPause(                  bool toggle = false) =>            SoundCore.Pause(     exception: false, toggle);

        public static void Rewind(bool toggle = false) =>        SoundCore.Rewind(     exception: true , toggle);
        public static bool TryRewind(                  bool toggle = false) =>            SoundCore.Rewind(     exception: false, toggle);

        [System.Diagnostics.CodeAnalysis.SuppressMessage("GL0004", "GL0005")]
        public static void FastForward(bool toggle = false) =>        SoundCore.FastForward(     exception: true , toggle);
        public static bool TryFastForward(                  bool toggle = false) =>            SoundCore.FastForward(     exception: false, toggle);

        public static IReadOnlyList<AudioDevice> GetPlaybackDevices(AudioDevice.Roles addDefaultDevices = AudioDevice.Roles.Console)
        {
            // Returns render endpoints, by default with a synthetic Console-default entry
            // appended; pass 0 for the raw list. The cache object is created without taking Lock.
            return SoundCore.GetDevices(DataFlow.Render, SoundCore.PlaybackDevices ?? (SoundCore.PlaybackDevices = new CachedDeviceList()), addDefaultDevices);
        }

        public static IReadOnlyList<AudioDevice> GetRecordingDevices(AudioDevice.Roles addDefaultDevices = AudioDevice.Roles.Console)
        {
            return SoundCore.GetDevices(DataFlow.Capture, SoundCore.RecordingDevices ?? (SoundCore.RecordingDevices = new CachedDeviceList()), addDefaultDevices);
        }

        /// <summary>
        /// The desired device; null means the Console-role default. Once a chain is built,
        /// CreatePlaybackChain replaces it with the chain's actual Device.
        /// </summary>
        static AudioDevice _PlaybackDevice;

        public static AudioDevice PlaybackDevice {
            get => SoundCore._PlaybackDevice;
            set {
                // The chain is rebuilt only when AudioDevice.Equal sees a new value.
                if (!AudioDevice.Equal(value, SoundCore._PlaybackDevice))
                    SoundCore.SetPlaybackDevice(value);
            }
        }

        static AudioDevice _RecordingDevice;

        public static AudioDevice RecordingDevice {
            get => SoundCore._RecordingDevice;
            set {
                if (!AudioDevice.Equal(value, SoundCore._RecordingDevice))
                    SoundCore.SetRecordingDevice(value);
            }
        }

        /// <summary>
        /// Stores the choice even when no file is loaded, so the next LoadFile builds its chain on
        /// it.
        /// </summary>
        public static void SetPlaybackDevice(AudioDevice value)
        {
            lock (SoundCore.Lock) {
                SoundCore._PlaybackDevice = value;

                var state = SoundCore.State;
                if (state == SoundCoreState.NoFileLoaded)
                    return;

                var playbackChain = SoundCore.PlaybackChain;
                if (playbackChain is null)
                    return;

                // A null choice is compared as a Console-role default placeholder. If the current
                // chain already uses an essentially equal device, the chain is kept.
                if (AudioDevice.EssentiallyEqual(SoundCore._PlaybackDevice ?? new AudioDevice(null, AudioDevice.Roles.Console, null, null), playbackChain.Device))
                    return;

                switch (state) {
                    // Playback is idle in these states, so the chain is swapped without touching
                    // ExternalState. The new chain is told about recording in progress inside
                    // CreatePlaybackChain.
                    case SoundCoreState.Stopped:
                    case SoundCoreState.Recording:
                    case SoundCoreState.PausedRecording:
                        Task.Run(() => playbackChain.Dispose());
                        SoundCore.CreatePlaybackChain();
                        break;

                    case SoundCoreState.Playing:
                    case SoundCoreState.PausedPlaying:
                    case SoundCoreState.Rewinding:
                    case SoundCoreState.FastForwarding:
                        // Playback is torn down and resumed. Stop saves the position, the Position
                        // setter in Stopped state overwrites StoppedPosition with the captured
                        // value, and the State setter calls Play, PausePlay, Rewind or
                        // FastForward, which start the new chain from StoppedPosition.
                        var position = SoundCore.Position;
                        SoundCore.Stop();
                        Task.Run(() => playbackChain.Dispose());
                        SoundCore.CreatePlaybackChain();
                        SoundCore.Position = position;
                        SoundCore.State = state;
                        break;
                }
            }
        }

        /// <summary>
        /// Mirror of SetPlaybackDevice for the capture side.
        /// </summary>
        public static void SetRecordingDevice(AudioDevice value)
        {
            lock (SoundCore.Lock) {
                SoundCore._RecordingDevice = value;

                var state = SoundCore.State;
                if (state == SoundCoreState.NoFileLoaded)
                    return;

                var recordingChain = SoundCore.RecordingChain;
                if (recordingChain is null)
                    return;

                if (AudioDevice.EssentiallyEqual(SoundCore._RecordingDevice ?? new AudioDevice(null, AudioDevice.Roles.Console, null, null), recordingChain.Device))
                    return;

                switch (state) {
                    case SoundCoreState.Stopped:
                    case SoundCoreState.Playing:
                    case SoundCoreState.PausedPlaying:
                    case SoundCoreState.Rewinding:
                    case SoundCoreState.FastForwarding:
                        Task.Run(() => recordingChain.Dispose());
                        SoundCore.CreateRecordingChain();
                        break;

                    case SoundCoreState.Recording:
                    case SoundCoreState.PausedRecording:
                        // Resumes through the State setter into Record or PauseRecord, which set
                        // the new recording chain's Position from StoppedPosition before starting.
                        var position = SoundCore.Position;
                        SoundCore.Stop();
                        Task.Run(() => recordingChain.Dispose());
                        SoundCore.CreateRecordingChain();
                        SoundCore.Position = position;
                        SoundCore.State = state;
                        break;
                }
            }
        }

        //

        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReturnTypeCanBeEnumerable", "GL0019")]
        static IReadOnlyList<AudioDevice> GetDevices(DataFlow flow, CachedDeviceList devices, AudioDevice.Roles addDefaultDevices = AudioDevice.Roles.Console)
        {
            // The list is refreshed at most once a second. A refresh clears DefaultDevices, so the
            // synthetic entries are rebuilt from the new list below.
            var now = DateTime.Now;
            if (now > devices.ValidUntil) {
                devices.DefaultDevices = null;
                devices.Devices = flow == DataFlow.Capture ? SoundSystem.Devices.GetRecordingDevices() : SoundSystem.Devices.GetPlaybackDevices();
                devices.ValidUntil = now + TimeSpan.FromSeconds(1);
            }

            // 0 asks for no default entries, so the cached list is returned as is.
            if (addDefaultDevices == 0)
                return devices.Devices;

            if (devices.DefaultDevices is null) {
                // For each of the three roles, the first listed device whose DefaultFor contains
                // that role becomes a synthetic entry. That entry has a null first argument, the
                // role, and the real device's names; roles with no default device are dropped.
                devices.DefaultDevices = new[] {
                                                    AudioDevice.Roles.Console,
                                                    AudioDevice.Roles.Multimedia,
                                                    AudioDevice.Roles.Communications,
                                                }
                                        .Select(role => new
                                        {
                                            role,
                                            device = devices.Devices.FirstOrDefault(dev => dev.DefaultFor.HasFlag(role)),
                                        })
                                        .Where(a => a.device != null)
                                        .Select(a => new AudioDevice(null, a.role, a.device.Name, a.device.LegacyName))
                                        .ToArray();
            }

            // Appends each synthetic entry whose role is included in the requested flags. For
            // example, Console|Multimedia adds up to two entries after the real devices.
            return devices.Devices
                            .Concat(devices.DefaultDevices
                            .Where(dev => addDefaultDevices.HasFlag(dev.DefaultFor)))
                            .ToArray();
        }

        //

        static void CreatePlaybackChain()
        {
            // Builds the chain on the chosen device in shared mode with the configured latency,
            // and carries the remembered mute setting.
            SoundCore.PlaybackChain = new SoundSystem.PlaybackChain(
                SoundCore.LoadedFile,
                SoundCore._PlaybackDevice,
                AudioClientShareMode.Shared,
                true,
                SoundCore.DesiredPlaybackLatencyMS) { Mute = SoundCore._MutePlayback };

            // A chain built while recording is in progress, for example after a device switch, is
            // told so at once.
            if (SoundCore.ExternalState == SoundCoreState.Recording || SoundCore.ExternalState == SoundCoreState.PausedRecording)
                SoundCore.PlaybackChain.NotifyRecording();

            SoundCore.PlaybackChain.PlaybackStateChanged += SoundCore.PlaybackChain_PlaybackStateChanged;

            // The stored choice becomes the device the chain actually opened, so later Equal and
            // EssentiallyEqual checks compare against it.
            SoundCore._PlaybackDevice = SoundCore.PlaybackChain.Device;
        }

        static void CreateRecordingChain()
        {
            // Counterpart of CreatePlaybackChain. It tells the new chain when playback is active
            // and then stores the chain's actual device.
            SoundCore.RecordingChain = new SoundSystem.RecordingChain(
                SoundCore.LoadedFile,
                SoundCore._RecordingDevice,
                true,
                SoundCore.DesiredRecordingLatencyMS);

            if (SoundCore.ExternalState == SoundCoreState.Playing || SoundCore.ExternalState == SoundCoreState.PausedPlaying || SoundCore.ExternalState == SoundCoreState.FastForwarding || SoundCore.ExternalState == SoundCoreState.Rewinding)
                SoundCore.RecordingChain.NotifyPlaying();

            SoundCore.RecordingChain.RecordingStateChanged += SoundCore.RecordingChain_RecordingStateChanged;

            SoundCore._RecordingDevice = SoundCore.RecordingChain.Device;
        }

        /// <summary>
        /// Maps playback chain events onto the external state. Only the chain currently held is
        /// listened to.
        /// </summary>
        static void PlaybackChain_PlaybackStateChanged(object sender, SoundSystem.PlaybackStateChangedEventArgs e)
        {
            if (sender != SoundCore.PlaybackChain)
                return;

            var exception = e.Exception;

            // A report that matches the current state echoes a SoundCore request and is dropped.
            // When SoundCore is not in a playback state, every playback event is ignored.
            switch (SoundCore.ExternalState) {
                case SoundCoreState.Playing:
                    if (e.NewState == SoundSystem.PlaybackState.Playing)
                        return;
                    break;

                case SoundCoreState.PausedPlaying:
                    if (e.NewState == SoundSystem.PlaybackState.Paused)
                        return;
                    break;

                case SoundCoreState.Rewinding:
                    if (e.NewState == SoundSystem.PlaybackState.Rewinding)
                        return;
                    break;

                case SoundCoreState.FastForwarding:
                    if (e.NewState == SoundSystem.PlaybackState.FastForwarding)
                        return;
                    break;

                default:
                    return;
            }

            //

            SoundCoreState oldState, newState;
            lock (SoundCore.Lock) {
                oldState = SoundCore.ExternalState;
                // Any state other than the four active ones, including Stopped, maps to Stopped.
                SoundCore.ExternalState = e.NewState switch {
                    SoundSystem.PlaybackState.Playing        => SoundCoreState.Playing,
                    SoundSystem.PlaybackState.Paused         => SoundCoreState.PausedPlaying,
                    SoundSystem.PlaybackState.Rewinding      => SoundCoreState.Rewinding,
                    SoundSystem.PlaybackState.FastForwarding => SoundCoreState.FastForwarding,
                    _                                        => SoundCoreState.Stopped,
                };
                newState = SoundCore.ExternalState;

                // The file's current time becomes the resume point for the next transport call.
                if (newState == SoundCoreState.Stopped)
                    SoundCore.StoppedPosition = SoundCore.LoadedFile?.CurrentTime ?? default;
            }

            // Raised after the lock is released, so subscribers do not run while Lock is held.
            if (newState != oldState)
                SoundCore.StateChanged?.Invoke(new StateChangedEventArgs(oldState, newState, exception));
        }

        /// <summary>
        /// Same scheme as the playback handler. Events count only while SoundCore is in Recording
        /// or PausedRecording; a matching report is dropped, and anything else ends as Stopped.
        /// </summary>
        static void RecordingChain_RecordingStateChanged(object sender, SoundSystem.RecordingStateChangedEventArgs e)
        {
            if (sender != SoundCore.RecordingChain)
                return;
            _ = e.Exception;

            switch (SoundCore.ExternalState) {
                case SoundCoreState.Recording:
                    if (e.NewState == SoundSystem.RecordingState.Recording)
                        return;
                    break;

                case SoundCoreState.PausedRecording:
                    if (e.NewState == SoundSystem.RecordingState.Paused)
                        return;
                    break;

                default:
                    return;
            }

            //

            SoundCoreState oldState, newState;
            lock (SoundCore.Lock) {
                oldState = SoundCore.ExternalState;
                SoundCore.ExternalState = e.NewState switch {
                    SoundSystem.RecordingState.Recording => SoundCoreState.Recording,
                    SoundSystem.RecordingState.Paused    => SoundCoreState.PausedRecording,
                    _                                    => SoundCoreState.Stopped,
                };
                newState = SoundCore.ExternalState;

                if (newState == SoundCoreState.Stopped)
                    SoundCore.StoppedPosition = SoundCore.LoadedFile?.CurrentTime ?? default;
            }

            if (newState != oldState)
                SoundCore.StateChanged?.Invoke(new StateChangedEventArgs(oldState, newState, e.Exception));
        }

        /// <summary>
        /// The resume position while Stopped. It is written by StopPlayback, StopRecording, the
        /// chain handlers and SetPosition, and it seeds the next chain start.
        /// </summary>
        static TimeSpan StoppedPosition;

        /// <summary>
        /// Reads without Lock; the chains are copied to locals first so each is read once. Stopped
        /// returns the saved resume point, not a chain position.
        /// </summary>
        static TimeSpan GetPosition()
        {
            var playbackChain  = SoundCore.PlaybackChain;
            var recordingChain = SoundCore.RecordingChain;

            switch (SoundCore.ExternalState) {
                case SoundCoreState.NoFileLoaded:
                    return default;

                case SoundCoreState.Stopped:
                    return SoundCore.StoppedPosition;

                case SoundCoreState.Recording:
                case SoundCoreState.PausedRecording:
                    return recordingChain?.Position ?? default;

                case SoundCoreState.Playing:
                case SoundCoreState.PausedPlaying:
                case SoundCoreState.Rewinding:
                case SoundCoreState.FastForwarding:
                    return playbackChain?.Position ?? default;

                default:
                    throw new NotImplementedException($"Unknown {nameof(SoundCoreState)} constant: {SoundCore.ExternalState}");
            }
        }

        static void SetPosition(TimeSpan value)
        {
            lock (SoundCore.Lock) {
                // In NoFileLoaded the value is dropped.
                switch (SoundCore.ExternalState) {
                    case SoundCoreState.NoFileLoaded:
                        break;

                    case SoundCoreState.Stopped:
                        SoundCore.StoppedPosition = value;
                        break;

                    case SoundCoreState.Recording:
                    case SoundCoreState.PausedRecording:
                        // Seeking while recording ends the recording. The value is applied to the
                        // recording chain and also becomes StoppedPosition, and the state stays
                        // Stopped.
                        SoundCore.StopRecording();
                        SoundCore.RecordingChain.Position = value;
                        goto case SoundCoreState.Stopped;

                    case SoundCoreState.Playing:
                    case SoundCoreState.PausedPlaying:
                    case SoundCoreState.Rewinding:
                    case SoundCoreState.FastForwarding:
                        // Playback seeks in place, keeping its current state.
                        SoundCore.PlaybackChain.Position = value;
                        break;

                    default:
                        throw new NotImplementedException($"Unknown {nameof(SoundCoreState)} constant: {SoundCore.ExternalState}");
                }
            }
        }

        /// <summary>
        /// Every request goes through the throwing transport forms with toggle off, so asking for
        /// the current state is a no-op. Stopped needs a loaded file, and NoFileLoaded unloads.
        /// </summary>
        static void SetState(SoundCoreState value)
        {
            lock (SoundCore.Lock) {
                switch (value) {
                    case SoundCoreState.NoFileLoaded:
                        SoundCore.LoadFile(null);
                        break;

                    case SoundCoreState.Stopped:
                        if (SoundCore.ExternalState == SoundCoreState.NoFileLoaded)
                            throw new InvalidOperationException($"No file loaded (for switching to {value})");
                        SoundCore.Stop();
                        break;

                    case SoundCoreState.Recording:
                        SoundCore.Record(false);
                        break;

                    case SoundCoreState.PausedRecording:
                        SoundCore.PauseRecord(false);
                        break;

                    case SoundCoreState.Playing:
                        SoundCore.Play(false);
                        break;

                    case SoundCoreState.PausedPlaying:
                        SoundCore.PausePlay(false);
                        break;

                    case SoundCoreState.Rewinding:
                        SoundCore.Rewind(false);
                        break;

                    case SoundCoreState.FastForwarding:
                        SoundCore.FastForward(false);
                        break;

                    default:
                        throw new NotImplementedException($"Unknown {nameof(SoundCoreState)} constant: {value}");
                }
            }
        }

        static bool Record(bool exception, bool toggle)
        {
            lock (SoundCore.Lock) {
                // Resume logic: from playback, StopPlayback saves the playback position. The
                // Stopped case then moves the recording chain there, for example to 12.5 s when
                // playback had reached 12.5 s, and PausedRecording simply resumes.
                switch (SoundCore.ExternalState) {
                    case SoundCoreState.NoFileLoaded:
                        return exception ? throw new InvalidOperationException($"No file loaded (for Recording)") : false;

                    case SoundCoreState.Playing:
                    case SoundCoreState.PausedPlaying:
                    case SoundCoreState.Rewinding:
                    case SoundCoreState.FastForwarding:
                        SoundCore.StopPlayback();
                        goto case SoundCoreState.Stopped;

                    case SoundCoreState.Stopped:
                        SoundCore.RecordingChain.Position = SoundCore.StoppedPosition;
                        goto case SoundCoreState.PausedRecording;

                    case SoundCoreState.PausedRecording:
                        SoundCore.StartRecording();
                        break;

                    case SoundCoreState.Recording:
                        if (toggle)
                            SoundCore.PauseRecording();
                        break;

                    default:
                        throw new NotImplementedException($"Unknown {nameof(SoundCoreState)} constant: {SoundCore.ExternalState}");
                }

                return true;
            }
        }

        /// <summary>
        /// Same flow as Record, but it ends in PausedRecording. Toggle on PausedRecording starts
        /// recording.
        /// </summary>
        static bool PauseRecord(bool exception, bool toggle)
        {
            lock (SoundCore.Lock) {
                switch (SoundCore.ExternalState) {
                    case SoundCoreState.NoFileLoaded:
                        return exception ? throw new InvalidOperationException($"No file loaded (for PausedRecording)") : false;

                    case SoundCoreState.Playing:
                    case SoundCoreState.PausedPlaying:
                    case SoundCoreState.Rewinding:
                    case SoundCoreState.FastForwarding:
                        SoundCore.StopPlayback();
                        goto case SoundCoreState.Stopped;

                    case SoundCoreState.Stopped:
                        SoundCore.RecordingChain.Position = SoundCore.StoppedPosition;
                        goto case SoundCoreState.Recording;

                    case SoundCoreState.Recording:
                        SoundCore.PauseRecording();
                        break;

                    case SoundCoreState.PausedRecording:
                        if (toggle)
                            SoundCore.StartRecording();
                        break;

                    default:
                        throw new NotImplementedException($"Unknown {nameof(SoundCoreState)} constant: {SoundCore.ExternalState}");
                }

                return true;
            }
        }

        static bool Play(bool exception, bool toggle)
        {
            lock (SoundCore.Lock) {
                // Mirror of Record for playback. Rewinding and FastForwarding switch straight to
                // normal play without changing position.
                switch (SoundCore.ExternalState) {
                    case SoundCoreState.NoFileLoaded:
                        return exception ? throw new InvalidOperationException($"No file loaded (for Playing)") : false;

                    case SoundCoreState.Recording:
                    case SoundCoreState.PausedRecording:
                        SoundCore.StopRecording();
                        goto case SoundCoreState.Stopped;

                    case SoundCoreState.Stopped:
                        SoundCore.PlaybackChain.Position = SoundCore.StoppedPosition;
                        goto case SoundCoreState.PausedPlaying;

                    case SoundCoreState.PausedPlaying:
                    case SoundCoreState.Rewinding:
                    case SoundCoreState.FastForwarding:
                        SoundCore.StartPlayback();
                        break;

                    case SoundCoreState.Playing:
                        if (toggle)
                            SoundCore.PausePlayback();
                        break;

                    default:
                        throw new NotImplementedException($"Unknown {nameof(SoundCoreState)} constant: {SoundCore.ExternalState}");
                }

                return true;
            }
        }

        /// <summary>
        /// Ends in PausedPlaying from any playback or stopped state; coming from recording, the
        /// chain first moves to the recorded position.
        /// </summary>
        static bool PausePlay(bool exception, bool toggle)
        {
            lock (SoundCore.Lock) {
                switch (SoundCore.ExternalState) {
                    case SoundCoreState.NoFileLoaded:
                        return exception ? throw new InvalidOperationException($"No file loaded (for PausedPlaying)") : false;

                    case SoundCoreState.Recording:
                    case SoundCoreState.PausedRecording:
                        SoundCore.StopRecording();
                        goto case SoundCoreState.Stopped;

                    case SoundCoreState.Stopped:
                        SoundCore.PlaybackChain.Position = SoundCore.StoppedPosition;
                        goto case SoundCoreState.Playing;

                    case SoundCoreState.Playing:
                    case SoundCoreState.Rewinding:
                    case SoundCoreState.FastForwarding:
                        SoundCore.PausePlayback();
                        break;

                    case SoundCoreState.PausedPlaying:
                        if (toggle)
                            SoundCore.StartPlayback();
                        break;

                    default:
                        throw new NotImplementedException($"Unknown {nameof(SoundCoreState)} constant: {SoundCore.ExternalState}");
                }

                return true;
            }
        }

        /// <summary>
        /// Pauses whichever side is active. Unlike PausePlay and PauseRecord, it refuses Stopped
        /// because it cannot tell which side to pause.
        /// </summary>
        static bool Pause(bool exception, bool toggle)
        {
            lock (SoundCore.Lock) {
                switch (SoundCore.ExternalState) {
                    case SoundCoreState.NoFileLoaded:
                        return exception ? throw new InvalidOperationException($"No file loaded (for Pausing)") : false;

                    case SoundCoreState.Stopped:
                        return exception ? throw new InvalidOperationException("Can not Pause without playing or recording") : false;

                    case SoundCoreState.Recording:
                        SoundCore.PauseRecording();
                        break;

                    case SoundCoreState.PausedRecording:
                        if (toggle)
                            SoundCore.StartRecording();
                        break;

                    case SoundCoreState.PausedPlaying:
                        if (toggle)
                            SoundCore.StartPlayback();
                        break;

                    case SoundCoreState.Playing:
                    case SoundCoreState.Rewinding:
                    case SoundCoreState.FastForwarding:
                        SoundCore.PausePlayback();
                        break;

                    default:
                        throw new NotImplementedException($"Unknown {nameof(SoundCoreState)} constant: {SoundCore.ExternalState}");
                }

                return true;
            }
        }

        /// <summary>
        /// From Stopped or recording, the playback chain first moves to StoppedPosition. Toggle
        /// while Rewinding pauses rather than resuming play.
        /// </summary>
        static bool Rewind(bool exception, bool toggle)
        {
            lock (SoundCore.Lock) {
                switch (SoundCore.ExternalState) {
                    case SoundCoreState.NoFileLoaded:
                        return exception ? throw new InvalidOperationException($"No file loaded (for Rewinding)") : false;

                    case SoundCoreState.Recording:
                    case SoundCoreState.PausedRecording:
                        SoundCore.StopRecording();
                        goto case SoundCoreState.Stopped;

                    case SoundCoreState.Stopped:
                        SoundCore.PlaybackChain.Position = SoundCore.StoppedPosition;
                        goto case SoundCoreState.PausedPlaying;

                    case SoundCoreState.Playing:
                    case SoundCoreState.PausedPlaying:
                    case SoundCoreState.FastForwarding:
                        SoundCore.RewindPlayback();
                        break;

                    case SoundCoreState.Rewinding:
                        if (toggle)
                            SoundCore.PausePlayback();
                        break;

                    default:
                        throw new NotImplementedException($"Unknown {nameof(SoundCoreState)} constant: {SoundCore.ExternalState}");
                }

                return true;
            }
        }

        /// <summary>
        /// Same structure as Rewind with the two fast modes swapped.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("GL0004", "GL0005")]
        static bool FastForward(bool exception, bool toggle)
        {
            lock (SoundCore.Lock) {
                switch (SoundCore.ExternalState) {
                    case SoundCoreState.NoFileLoaded:
                        return exception ? throw new InvalidOperationException($"No file loaded (for FastForwarding)") : false;

                    case SoundCoreState.Recording:
                    case SoundCoreState.PausedRecording:
                        SoundCore.StopRecording();
                        goto case SoundCoreState.Stopped;

                    case SoundCoreState.Stopped:
                        SoundCore.PlaybackChain.Position = SoundCore.StoppedPosition;
                        goto case SoundCoreState.PausedPlaying;

                    case SoundCoreState.Playing:
                    case SoundCoreState.PausedPlaying:
                    case SoundCoreState.Rewinding:
                        SoundCore.FastForwardPlayback();
                        break;

                    case SoundCoreState.FastForwarding:
                        if (toggle)
                            SoundCore.PausePlayback();
                        break;

                    default:
                        throw new NotImplementedException($"Unknown {nameof(SoundCoreState)} constant: {SoundCore.ExternalState}");
                }

                return true;
            }
        }

        //

        static void StartRecording()
        {
            // A multi-channel file that already holds data cannot be recorded into, so a
            // SoundException is thrown before any state changes.
            if (SoundCore.LoadedFile?.WaveFormat?.Channels > 1 && SoundCore.LoadedFile.Length > 0)
                throw new SoundSystem.SoundException(16);

            // The state is set before the chain so that the chain's own Recording event is taken
            // as an echo. The playback chain is told first.
            SoundCore.ExternalState = SoundCoreState.Recording;
            SoundCore.PlaybackChain?.NotifyRecording();
            SoundCore.RecordingChain.State = SoundSystem.RecordingState.Recording;
        }

        static void PauseRecording()
        {
            SoundCore.ExternalState = SoundCoreState.PausedRecording;
            SoundCore.PlaybackChain?.NotifyRecording();
            SoundCore.RecordingChain.State = SoundSystem.RecordingState.Paused;
        }

        /// <summary>
        /// The recording position is saved before the chain is stopped.
        /// </summary>
        static void StopRecording()
        {
            SoundCore.StoppedPosition = SoundCore.RecordingChain.Position;
            SoundCore.ExternalState = SoundCoreState.Stopped;
            SoundCore.RecordingChain.State = SoundSystem.RecordingState.Stopped;
        }

        /// <summary>
        /// As with recording, ExternalState is written before the chain state, and the other chain
        /// is notified.
        /// </summary>
        static void StartPlayback()
        {
            SoundCore.ExternalState = SoundCoreState.Playing;
            SoundCore.RecordingChain?.NotifyPlaying();
            SoundCore.PlaybackChain.State = SoundSystem.PlaybackState.Playing;
        }

        static void PausePlayback()
        {
            SoundCore.ExternalState = SoundCoreState.PausedPlaying;
            SoundCore.RecordingChain?.NotifyPlaying();
            SoundCore.PlaybackChain.State = SoundSystem.PlaybackState.Paused;
        }

        static void StopPlayback()
        {
            // The position is captured before the stop so that the next transport call resumes
            // from it.
            SoundCore.StoppedPosition = SoundCore.PlaybackChain.Position;
            SoundCore.ExternalState = SoundCoreState.Stopped;
            SoundCore.PlaybackChain.State = SoundSystem.PlaybackState.Stopped;
        }

        static void RewindPlayback()
        {
            SoundCore.ExternalState = SoundCoreState.Rewinding;
            SoundCore.RecordingChain?.NotifyPlaying();
            SoundCore.PlaybackChain.State = SoundSystem.PlaybackState.Rewinding;
        }

        static void FastForwardPlayback()
        {
            SoundCore.ExternalState = SoundCoreState.FastForwarding;
            SoundCore.RecordingChain?.NotifyPlaying();
            SoundCore.PlaybackChain.State = SoundSystem.PlaybackState.FastForwarding;
        }

        //

        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReturnTypeCanBeEnumerable", "GL0019")]
        public static string GetChunkTextData(string chunkTag)
        {
            // Returns null when no file is loaded or the chunk read yields null; otherwise the
            // text is cut at the first NUL.
            return SoundCore.ChunkDataToText(SoundCore.LoadedFile?.ReadChunkData(chunkTag));
        }

        //

        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReturnTypeCanBeEnumerable", "GL0019")]
        public static string GetChunkTextData(string filePath, string chunkTag)
        {
            // Reuses the loaded file when the path names it. Otherwise it opens the file for this
            // call only and returns null if the file does not exist.
            var waveFile = SoundCore.LoadFileForChunks(filePath);
            if (waveFile is null)
                return null;

            byte[] bytes;
            try {
                bytes = waveFile.ReadChunkData(chunkTag);
            }
            finally {
                // Only a file opened here is disposed; the loaded file stays open for playback.
                if (!ReferenceEquals(waveFile, SoundCore.LoadedFile))
                    waveFile.Dispose();
            }

            return SoundCore.ChunkDataToText(bytes);
        }

        public static void SetChunkTextData(string chunkTag, string text)
        {
            // Text is encoded with Encoding.Default. The third argument is 8 for the "lang" tag
            // and 0 for any other tag.
            SoundCore.LoadedFile?.WriteChunkData(chunkTag, System.Text.Encoding.Default.GetBytes(text), (uint)(chunkTag == "lang" ? 8 : 0));
        }

        public static void SetChunkTextData(string filePath, string chunkTag, string text)
        {
            // Unlike the reading overload, a missing file throws SoundException instead of
            // returning null.
            var waveFile = SoundCore.LoadFileForChunks(filePath);
            _ = waveFile ?? throw new SoundSystem.SoundException($"Wave file {filePath} does not exist.");

            try {
                waveFile.WriteChunkData(chunkTag, System.Text.Encoding.Default.GetBytes(text), (uint)(chunkTag == "lang" ? 8 : 0));
            }
            finally {
                if (!ReferenceEquals(waveFile, SoundCore.LoadedFile))
                    waveFile.Dispose();
            }
        }

        //

        private static bool IsInfoChunkTag(string chunkTag) => chunkTag.Length == 4 && chunkTag.StartsWith("i") && Int32.TryParse(chunkTag.Substring(1), NumberStyles.None, NumberFormatInfo.InvariantInfo, out _);

        /// <summary>
        /// Tags of the form i plus three digits, such as "i042", are written at a fixed 32 bytes.
        /// Any other tag is written as encoded, with no padding; "i-12" and "info" fail the check
        /// because NumberStyles.None allows digits only.
        /// </summary>
        public static void SetChunkInfoTextData(string chunkTag, string text)
        {
            if (SoundCore.LoadedFile is SoundSystem.WaveFile waveFile)
                SoundCore.SetChunkInfoTextData(waveFile, chunkTag, text, (uint)(SoundCore.IsInfoChunkTag(chunkTag) ? 32 : 0));
        }

        public static void SetChunkInfoTextData(string filePath, string chunkTag, string text)
        {
            SoundCore.SetChunkInfoTextData(filePath, chunkTag, text, (uint)(SoundCore.IsInfoChunkTag(chunkTag) ? 32 : 0));
        }

        /// <summary>
        /// The index becomes a zero-padded tag: 7 gives "i007" and 999 gives "i999", so 0 to 999
        /// are accepted.
        /// </summary>
        public static void SetInfoChunkText(int index, string text)
        {
            if (index < 0)
                throw new ArgumentOutOfRangeException(nameof(index), "Info chunk index must not be negative");
            if (index > 999)
                throw new ArgumentOutOfRangeException(nameof(index), "Info chunk index must have at most three digits");

            if (SoundCore.LoadedFile is SoundSystem.WaveFile waveFile)
                SoundCore.SetChunkInfoTextData(waveFile, $"i{index:000}", text, 32);
        }

        public static void SetInfoChunkText(string filePath, int index, string text)
        {
            if (index < 0)
                throw new ArgumentOutOfRangeException(nameof(index), "Info chunk index must not be negative");
            if (index > 999)
                throw new ArgumentOutOfRangeException(nameof(index), "Info chunk index must have at most three digits");

            SoundCore.SetChunkInfoTextData(filePath, $"i{index:000}", text, 32);
        }

        /// <summary>
        /// Opens or reuses the file, writes, and then disposes only a file it opened itself.
        /// </summary>
        private static void SetChunkInfoTextData(string filePath, string chunkTag, string text, uint dataSize)
        {
            var waveFile = SoundCore.LoadFileForChunks(filePath);
            _ = waveFile ?? throw new SoundSystem.SoundException($"Wave file {filePath} does not exist.");

            try {
                SoundCore.SetChunkInfoTextData(waveFile, chunkTag, text, dataSize);
            }
            finally {
                if (!ReferenceEquals(waveFile, SoundCore.LoadedFile))
                    waveFile.Dispose();
            }
        }

        private static SoundSystem.WaveFile LoadFileForChunks(string filePath)
        {
            // First a plain case-insensitive comparison of the strings, then of the full paths. A
            // failure there, for example when no file is loaded and GetFullPath gets null, is
            // swallowed and counts as a different file.
            var useExisting = filePath.Equals(SoundCore.LoadedFilePath, StringComparison.OrdinalIgnoreCase);
            if (!useExisting) {
                try { useExisting = Path.GetFullPath(filePath).Equals(Path.GetFullPath(SoundCore.LoadedFilePath), StringComparison.OrdinalIgnoreCase); }
                catch { }
            }

            if (!useExisting) {
                if (!File.Exists(filePath))
                    return null;
                // Opened with a null format, presumably leaving the format to the file's own
                // header; the caller disposes it.
                return new SoundSystem.WaveFile(filePath, null);
            }
            else {
                return SoundCore.LoadedFile;
            }
        }

        private static void SetChunkInfoTextData(SoundSystem.WaveFile waveFile, string chunkTag, string text, uint dataSize)
        {
            var bytes = System.Text.Encoding.Default.GetBytes(text);
            // Fixes the encoded text at dataSize bytes. Longer text is truncated; shorter text
            // keeps its bytes, leaves the next byte zero, and fills the remainder with spaces.
            if (dataSize > 0 && bytes.Length != dataSize) {
                var newBytes = new byte[dataSize];
                if (bytes.Length > dataSize) {
                    Array.Copy(bytes, newBytes, dataSize);
                }
                else {
                    Array.Copy(bytes, newBytes, bytes.Length);
                    // Example with dataSize 32 and "abc": bytes 0-2 hold the text, byte 3 stays 0,
                    // and bytes 4-31 are spaces, so ChunkDataToText reads back "abc".
                    for (int j = bytes.Length + 1; j < dataSize; ++j)
                        newBytes[j] = (byte)' ';
                }
                bytes = newBytes;
            }

            // The padding is already done here, so 0 is passed as the size argument.
            waveFile.WriteChunkData(chunkTag, bytes, 0);
        }

        /// <summary>
        /// Null input gives null. Otherwise the bytes are decoded with Encoding.Default and cut at
        /// the first NUL, which drops terminators and any padding after them.
        /// </summary>
        private static string ChunkDataToText(byte[] data)
        {
            if (data is null)
                return null;

            var text = System.Text.Encoding.Default.GetString(data);
            var i = text.IndexOf('\0');
            if (i >= 0)
                text = text.Remove(i);
            return text;
        }

        //

        public static TimeSpan TimeSpanFromSeconds(double seconds)
        {
            // A tick is 100 ns, so seconds are scaled by 1e7 and rounded to the nearest tick: 1.5
            // s gives 15,000,000 ticks. Math.Round sends exact midpoints to the even tick.
            return new TimeSpan((long)Math.Round(seconds * 1e7));
        }

        public static TimeSpan TimeSpanFromMilliseconds(double milliseconds)
        {
            // A millisecond is 10,000 ticks: 2.5 ms gives 25,000 ticks, while 0.00005 ms gives 0.5
            // and rounds to 0.
            return new TimeSpan((long)Math.Round(milliseconds * 1e4));
        }
    }
}
