/*
 * Plays a WaveFile through NAudio's WASAPI output using a chain of IWaveProvider stages: position
 * mapping for rewind and fast forward, metering, optional format and channel conversion, a
 * controller that mutes or emits silence while quasi-paused, position tracking, and a locking
 * wrapper handed to WasapiOut. Alongside the audio, each stage passes byte-offset anchors
 * downstream through IAnchorProvider, so PositionTrackingProvider can turn the number of bytes the
 * device has played into a source time and a level. The constructor starts building the chain on a
 * background task. State, position and mute requests that arrive before that task finishes are
 * recorded and applied at its end. Later control calls lock on the WasapiOut instance, the same
 * object the output thread locks around every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NAudio.CoreAudioApi;
using NAudio.Wave;

namespace RalviDor.SoundSystem
{
    internal class PlaybackChain : IDisposable
    {
        /// <summary>
        /// Chooses what a stop does. With Never, the player is stopped outright and tracking is
        /// reset. With any other value, Stop(PauseCondition) keeps the device paused at position
        /// zero while the externally reported state reads Stopped.
        /// </summary>
        public PauseCondition PauseForStop { get; set; }
        /// <summary>
        /// The setter stores the value first and then pushes it to the controller through
        /// ApplyMute. Before Init has built the controller, only the stored _Mute remains, and Play
        /// and StartScanning read it later.
        /// </summary>
        public MuteCondition Mute
        {
            get { return _Mute; }
            set { ApplyMute(_Mute = value); }
        }
        /// <summary>
        /// Reports the externally visible state, which can differ from the device's own state.
        /// After a stop with PauseForStop other than Never, this reads Stopped while WasapiOut is
        /// actually Paused.
        /// </summary>
        public PlaybackState State
        {
            get { return ExternalState; }
            set { SetState(value); }
        }
        public TimeSpan Position
        {
            // Takes the player lock because LockingProvider holds the same lock during every chain
            // read, and PositionTrackingProvider mutates its anchor lists inside that read.
            // player.GetPosition() gives the device's played byte count, which the tracker maps to
            // a source time. The result is zero until the tracker exists.
            get
            {
                var player = Player;
                if (player is null)
                {
                    return default;
                }
                lock (player)
                {
                    return PositionTracker?.GetPosition(player.GetPosition()) ?? default;
                }
            }
            set { SetPosition(value); }
        }

        public sbyte CurrentVolumeLevel
        {
            // Uses the peak level of the metering period containing the byte the device is
            // playing, then maps it through OldCoreVolumeLevel. Returns -100 while the player or
            // tracker is missing, which is the same value a level of 0 maps to.
            get
            {
                var player = Player;
                var tracker = PositionTracker;

                if ((player is not null) && (tracker is not null))
                {
                    lock (player)
                    {
                        return OldCoreVolumeLevel(tracker.GetMaximumLevel(player.GetPosition()));
                    }
                }

                return -100;
            }
        }
        /// <summary>
        /// Scales the level by 65536, raises it to a fixed power, rounds, and shifts by -100, so a
        /// level of 0 yields -100 and higher levels yield larger values. The cast to sbyte
        /// truncates to 8 bits.
        /// </summary>
        private sbyte OldCoreVolumeLevel(float averageLevel)
        {
            int num = (int)Math.Round(Math.Pow((double)(averageLevel * 65536f), 0.415690730698683));
            return (sbyte)(num - 100);
        }

        /// <summary>
        /// Fixed at normal speed. Every SetPosition call on the tracker passes it, so a position
        /// anchor advances one second of audio per second's worth of bytes.
        /// </summary>
        public double PlaybackSpeed { get; } = 1.00;

        /// <summary>
        /// Format leaving the metering stage, which is what the conversion decisions in Init are
        /// based on.
        /// </summary>
        public WaveFormat ProcessingWaveFormat { get; private set; }
        /// <summary>
        /// Target of the first conversion stage, or equal to ProcessingWaveFormat when no
        /// resampling is needed.
        /// </summary>
        public WaveFormat PlaybackConversionFormat { get; private set; }
        public WaveFormat OutputWaveFormat { get; private set; }

        /// <summary>
        /// Starts true and is cleared by Init both inside its final lock and in its finally block,
        /// so even a failing Init releases callers. Readers check it, lock on Initialization, and
        /// check again, so a request either gets recorded for Init or runs against the finished
        /// chain.
        /// </summary>
        public bool IsInitializing { get; private set; } = true;

        /// <summary>
        /// Either the caller's device when it carries an Id, or a description built in the
        /// constructor from the default endpoint.
        /// </summary>
        public AudioDevice Device { get; }
        public AudioClientShareMode ShareMode { get; }
        public bool UsingEventSync { get; }

        public int DesiredLatency { get; }

        private readonly MMDevice MMDevice;
        private readonly WasapiOut Player;

        /// <summary>
        /// Null until Init builds the chain. The public members that read these fields test the
        /// locals for null or return early.
        /// </summary>
        private PositionTrackingProvider PositionTracker;
        private WasapiOutController WasapiController;

        private ResamplerDmoStream PlaybackChannelsDMOConverter;
        private ResamplerDmoStream PlaybackDMOConverter;
        /// <summary>
        /// Assigned from inside the ConvertingProvider factory lambdas in Init, and only when a
        /// conversion stage is built. SetPosition repositions them in parallel, and Dispose
        /// releases them.
        /// </summary>
        private MediaFoundationResampler PlaybackChannelsConverter;
        private MediaFoundationResampler PlaybackConverter;
        private MeteringProvider Meter;
        private PositionMappingProvider PositionMapper;

        private readonly WaveFile Source;
        /// <summary>
        /// The background build task, also used as the lock object for handing requests over to
        /// Init. SetState swaps it to null once initialization is over, so the task is waited on
        /// only once.
        /// </summary>
        private Task Initialization;

        private PlaybackState ExternalState;
        private MuteCondition _Mute;
        /// <summary>
        /// One slot per MediaFoundationResampler that Init created, or null when there are none.
        /// SetPosition refills it on every seek.
        /// </summary>
        private Task[] ResamplerTasks;

        /// <summary>
        /// Raised only from Player_PlaybackStopped, on a transition into Stopped or when the device
        /// reports an exception.
        /// </summary>
        public event EventHandler<PlaybackStateChangedEventArgs> PlaybackStateChanged;

        /// <summary>
        /// Opens the device by Id when one is given. Otherwise it takes the default render endpoint
        /// for the device's DefaultFor role, or for Console when device is null. WasapiOut is
        /// created synchronously, but the provider chain is built by Init on the thread pool, so
        /// the constructor returns before Position, State or Mute can act on the device.
        /// </summary>
        public PlaybackChain(WaveFile source, AudioDevice device, AudioClientShareMode shareMode, bool useEventSync, int latency)
        {
            Source = source;
            ShareMode = shareMode;
            UsingEventSync = useEventSync;
            DesiredLatency = latency;

            // The enumerator is disposed when the constructor ends. The MMDevice obtained from it
            // is kept and released in Dispose.
            using var enumerator = new MMDeviceEnumerator();

            if (device?.Id is not null)
            {
                MMDevice = enumerator.GetDevice((Device = device).Id);
            }
            else
            {
                var role = device is null ? Role.Console : AudioDevice.ConvertRole(device.DefaultFor);
                MMDevice = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, role);
                // The replacement description has a null Id and the role converted back from the
                // endpoint role that was used.
                Device = new AudioDevice(null, AudioDevice.ConvertRole(role), MMDevice.FriendlyName, Devices.GetWaveOutProductName(MMDevice.ID));
            }

            Player = new WasapiOut(MMDevice, ShareMode, UsingEventSync, DesiredLatency);

            Initialization = Task.Run(Init);
        }

        /// <summary>
        /// Waits for Init first so that the player is not disposed while the chain is still being
        /// attached to it. Each release sits in its own try so that one failure does not skip the
        /// rest, and all exceptions are swallowed.
        /// </summary>
        public void Dispose()
        {
            try { Initialization?.Wait(); }
            catch { }
            try { Player.Dispose(); }
            catch { }
            try { MMDevice.Dispose(); }
            catch { }
            try { (PlaybackConverter as IDisposable)?.Dispose(); }
            catch { }
            try { PlaybackDMOConverter?.Dispose(); }
            catch { }
            try { (PlaybackChannelsConverter as IDisposable)?.Dispose(); }
            catch { }
            try { PlaybackChannelsDMOConverter?.Dispose(); }
            catch { }
        }

        /// <summary>
        /// During initialization, a pending Initializing state becomes Stopped when PauseForStop is
        /// not Never. Init then finds neither of its branches applicable and leaves the device
        /// untouched instead of calling Stop. After initialization, a device that is paused while
        /// externally Stopped goes through Stop(Always). That path pauses again, clears the meter
        /// and seeks to zero.
        /// </summary>
        public void NotifyRecording()
        {
            if (IsInitializing)
            {
                lock (Initialization)
                {
                    if (IsInitializing)
                    {
                        if ((ExternalState == PlaybackState.Initializing) && (PauseForStop != PauseCondition.Never))
                        {
                            ExternalState = PlaybackState.Stopped;
                        }

                        return;
                    }
                }
            }

            if ((ExternalState == PlaybackState.Stopped) && (PauseForStop != PauseCondition.Never) && (Player?.PlaybackState == NAudio.Wave.PlaybackState.Paused))
            {
                Stop(PauseCondition.Always);
            }
        }

        /// <summary>
        /// Builds the chain from the source outwards. chain always holds the outermost audio stage,
        /// and anchorSource holds the outermost stage whose anchors the next stage must drain, so
        /// each wrapper both reads and collects anchors from its predecessor.
        /// </summary>
        private void Init()
        {
            try
            {
                Player.PlaybackStopped += Player_PlaybackStopped;

                IWaveProvider chain = PositionMapper = new PositionMappingProvider(Source);
                IAnchorProvider anchorSource = PositionMapper;

                // Meters in 25 ms periods, and its anchors are merged with those of
                // PositionMapper.
                chain = Meter = new(chain, anchorSource, TimeSpan.FromMilliseconds(25));
                anchorSource = Meter;

                ProcessingWaveFormat = chain.WaveFormat;
                OutputWaveFormat = Player.OutputWaveFormat;

                // Check for compatible format (mono needs special handling)
                if (ProcessingWaveFormat.Channels == 1 && OutputWaveFormat.Channels == 2)
                {
                    // For a mono source on a stereo output, a stereo version of the processing
                    // format that shared mode accepts needs no resampler, because
                    // MonoToStereoProvider duplicates the samples later. Otherwise the full output
                    // format becomes the conversion target.
                    if (!Player.GetAudioClient().IsFormatSupported(AudioClientShareMode.Shared, ProcessingWaveFormat.ChangeChannels(2)))
                    {
                        PlaybackConversionFormat = OutputWaveFormat;
                    }
                }
                else if (ProcessingWaveFormat.Channels != OutputWaveFormat.Channels)
                {
                    PlaybackConversionFormat = OutputWaveFormat;
                }
                else if (!Player.GetAudioClient().IsFormatSupported(AudioClientShareMode.Shared, ProcessingWaveFormat))
                {
                    PlaybackConversionFormat = OutputWaveFormat;
                }

                // Null here means no conversion stage is needed. Setting it to the processing
                // format lets the channel checks below treat both cases alike.
                if (PlaybackConversionFormat is null)
                {
                    PlaybackConversionFormat = ProcessingWaveFormat;
                }
                else
                {
                    // ConvertingProvider calls the lambda with its AnchorCollectingProvider. The
                    // lambda stores the created resampler so SetPosition and Dispose can reach it.
                    var converter = new ConvertingProvider(chain, anchorSource, source=> PlaybackConverter = new MediaFoundationResampler(source, PlaybackConversionFormat));
                    chain = converter;
                    anchorSource = converter;
                }

                // When the first stage resampled, PlaybackConversionFormat already equals
                // OutputWaveFormat and no channel stage is added. A stereo-capable mono stream
                // gets the cheap byte-doubling stage instead.
                if (PlaybackConversionFormat.Channels == 1 && OutputWaveFormat.Channels == 2)
                {
                    var converter = new MonoToStereoProvider(chain, anchorSource);
                    chain = converter;
                    anchorSource = converter;
                }
                else if (PlaybackConversionFormat.Channels != OutputWaveFormat.Channels)
                {
                    var converter = new ConvertingProvider(chain, anchorSource, source => PlaybackChannelsConverter = new MediaFoundationResampler(source, OutputWaveFormat));
                    chain = converter;
                    anchorSource = converter;
                }

                // Counts the resamplers actually created, so the task array in SetPosition has
                // exactly one slot per Reposition call.
                int parallelCount = new[] { PlaybackConverter, PlaybackChannelsConverter }.Count(converter => converter != null);
                if (parallelCount > 0)
                {
                    ResamplerTasks = new Task[parallelCount];
                }

                // Runs on the output thread when the chain returns no more data. With PauseForStop
                // Never, it returns null, the controller returns 0, and WasapiOut ends playback,
                // which leads to Player_PlaybackStopped. Otherwise it reports Stopped, pauses the
                // device, clears the meter, and returns the tracker's current position, where the
                // controller then holds in silence.
                WasapiController = new WasapiOutController(chain, anchorSource, Player, ()=>
                {
                    if (PauseForStop == PauseCondition.Never)
                    {
                        return default;
                    }

                    ExternalState = PlaybackState.Stopped;
                    Player.Pause();
                    Meter.Reset();

                    return PositionTracker.GetPosition(false);
                });
                // The controller serves as both the audio and the anchor source, so the tracker
                // sees its frozen anchors while quasi-paused.
                PositionTracker = new PositionTrackingProvider(WasapiController, WasapiController);

                // Every device read goes through LockingProvider, which holds the player lock.
                // Chain reads and tracker updates therefore serialize with the control methods
                // below that lock the player.
                Player.Init(new LockingProvider(PositionTracker, Player));

                // Applies whatever was requested while building. Initializing, which is also how
                // SetState records Stopped, leads to a stop. Any other state except Stopped first
                // anchors the tracker at Source.CurrentTime, which SetPosition may have set during
                // initialization, and then runs the state's action.
                lock (Initialization)
                {
                    if (ExternalState == PlaybackState.Initializing)
                    {
                        if (PauseForStop == PauseCondition.Never)
                        {
                            ExternalState = PlaybackState.Stopped;
                        }
                        else
                        {
                            // Stop with Never halts the player, resets meter and tracker, and
                            // seeks to zero, regardless of the configured PauseForStop.
                            Stop(PauseCondition.Never);
                        }
                    }
                    else if (ExternalState != PlaybackState.Stopped)
                    {
                        PositionTracker.SetPosition(Source.CurrentTime, PlaybackSpeed);
                        SetStateInternal(ExternalState);
                    }

                    IsInitializing = false;
                }
            }
            finally
            {
                // Ensures the flag is cleared even when building the chain throws, so later calls
                // stop recording requests for an Init that will never apply them.
                IsInitializing=false;
            }
        }

        /// <summary>
        /// Handles WasapiOut's stop notification, whether playback ran out or failed. Meter and
        /// tracker are reset only if this class had not already marked itself Stopped, because its
        /// own stop paths do their own resetting. The event fires for a real transition, or for any
        /// error even when already Stopped.
        /// </summary>
        private void Player_PlaybackStopped(object sender, StoppedEventArgs e)
        {
            var oldExternalState = ExternalState;
            ExternalState = PlaybackState.Stopped;

            if(oldExternalState!=PlaybackState.Stopped)
            {
                Meter.Reset();
                PositionTracker.Reset();
            }

            var exception = e.Exception;
            if ((oldExternalState != PlaybackState.Stopped) || (exception != null))
            {
                PlaybackStateChanged?.Invoke(this, new(oldExternalState, PlaybackState.Stopped, exception));
            }
        }

        /// <summary>
        /// Does nothing before Init builds the controller. WhenScanning mutes exactly while the
        /// mapper is not in Playing mode. Mode is read under the player lock so that the value
        /// matches what the next chain read will produce. Play and StartScanning also set the
        /// controller's Mute directly.
        /// </summary>
        private void ApplyMute(MuteCondition value)
        {
            var controller=WasapiController;
            if(controller is null)
            {
                return;
            }

            if(value!=MuteCondition.WhenScanning)
            {
                controller.Mute=value==MuteCondition.Always;
                return;
            }

            var player=Player;
            var mapper=PositionMapper;

            lock (player)
            {
                controller.Mute = mapper.Mode != PlaybackState.Playing;
            }
        }

        /// <summary>
        /// While initializing, the request is only recorded, and Stopped is recorded as
        /// Initializing so that Init treats it as a stop. Afterwards, Interlocked.Exchange hands
        /// the task to exactly one caller, which waits for Init to leave its finally block before
        /// acting. Later callers see null and skip the wait.
        /// </summary>
        private void SetState(PlaybackState value)
        {
            if (IsInitializing)
            {
                lock (Initialization)
                {
                    if (IsInitializing)
                    {
                        ExternalState = value == PlaybackState.Stopped ? PlaybackState.Initializing : value;
                        return;
                    }
                }
            }

            Interlocked.Exchange(ref Initialization, null)?.Wait();
            SetStateInternal(value);
        }

        private void SetStateInternal(PlaybackState value)
        {
            // Initializing is treated like Stopped. A value outside the listed constants throws
            // NotImplementedException.
            switch (value)
            {
                case PlaybackState.Initializing:
                case PlaybackState.Stopped: Stop(); return;
                case PlaybackState.Playing: Play(); return;
                case PlaybackState.Paused: Pause(); return;
                case PlaybackState.Rewinding: Rewind(); return;
                case PlaybackState.FastForwarding: FastForward(); return;
            }

            throw new NotImplementedException($"Unknown {nameof(PlaybackState)} constant: {value}");
        }

        private void Stop()
        {
            Stop(PauseForStop);
        }

        /// <summary>
        /// Never stops the device and clears meter, tracker and position. A device already stopped
        /// is started and immediately paused under the lock, with the controller quasi-paused at
        /// zero, so it ends up Paused without touching source data. A playing or paused device is
        /// paused, metering is cleared, and it seeks to zero. Every path reports Stopped.
        /// </summary>
        private void Stop(PauseCondition pauseForStop)
        {
            ExternalState = PlaybackState.Stopped;
            if (pauseForStop == PauseCondition.Never)
            {
                Player.Stop();
                Meter.Reset();
                PositionTracker.Reset();
                // ExternalState is already Stopped, so SetPosition takes its default branch: the
                // tracker is anchored at zero and the source is seeked to zero.
                SetPosition(default);
            }
            else if (Player.PlaybackState == NAudio.Wave.PlaybackState.Stopped)
            {
                WasapiController.QuasiPausingAt = TimeSpan.Zero;
                lock (Player)
                {
                    Player.Play();
                    Player.Pause();
                }
            }
            else
            {
                Player.Pause();
                Meter.Reset();
                SetPosition(default);
            }
        }

        /// <summary>
        /// Under the lock, clears quasi-pause so the controller reads real data again. Mute follows
        /// only Always, because WhenScanning is unmuted in normal play. The mapper returns to
        /// straight reads, and the tracker is re-anchored at its position for the bytes read so
        /// far, which closes any open scanning span at that byte.
        /// </summary>
        private void Play()
        {
            ExternalState = PlaybackState.Playing;

            lock (Player)
            {
                WasapiController.QuasiPausingAt = null;
                WasapiController.Mute = _Mute == MuteCondition.Always;
                PositionMapper.Reset();
                PositionTracker.SetPosition(PositionTracker.GetPosition(false), PlaybackSpeed);
                Player.Play();
            }
        }

        /// <summary>
        /// A stopped device is quasi-paused at the position the tracker gives for byte 0, then
        /// started and paused under the lock so it reports Paused. A running device is simply
        /// paused, with its chain state left as it is.
        /// </summary>
        private void Pause()
        {
            ExternalState = PlaybackState.Paused;

            if (Player.PlaybackState == NAudio.Wave.PlaybackState.Stopped)
            {
                WasapiController.QuasiPausingAt = PositionTracker.GetPosition(0L);
                lock (Player)
                {
                    Player.Play();
                    Player.Pause();
                }
            }
            else
            {
                Player.Pause();
            }
        }

        private void Rewind()
        {
            StartScanning(true);
        }
        private void FastForward()
        {
            StartScanning(false);
        }

        /// <summary>
        /// Mutes for both Always and WhenScanning. Scanning starts from the tracker's position at
        /// the bytes read so far. This all happens inside the player lock, so no read sees the
        /// mapper and tracker out of step.
        /// </summary>
        private void StartScanning(bool rewind)
        {
            ExternalState = rewind ? PlaybackState.Rewinding : PlaybackState.FastForwarding;
            lock (Player)
            {
                WasapiController.QuasiPausingAt = null;
                WasapiController.Mute = _Mute != MuteCondition.Never;
                StartScanningInternal(PositionTracker.GetPosition(false), rewind);
                Player.Play();
            }
        }

        private ScanningMethod _ScanningMethod;
        /// <summary>
        /// Ratios below 5.0 select linear scanning at 30 seconds of source per second of output.
        /// For example, 2 s of scanning output moves 60 s through the file. Higher ratios select
        /// DynamicScanning with that ratio. The cached method is reused when its parameter is
        /// unchanged. Mapper and tracker get the same method and start position, so the tracker
        /// computes the same positions the mapper is actually reading.
        /// </summary>
        private void StartScanningInternal(TimeSpan startPosition, bool rewind)
        {
            var ratio= ValreRiaIni.RewindMulti;

            ScanningMethod method;
            if (ratio < 5.0)
            {
                method = _ScanningMethod as LinearScanning;
                if ((method is null) || (((LinearScanning)method).Speed != 30.0))
                {
                    method = _ScanningMethod = new LinearScanning(30);
                }
            }
            else
            {
                method = _ScanningMethod as DynamicScanning;
                if ((method is null) || (((DynamicScanning)method).AccelerationRate != ratio))
                {
                    method = _ScanningMethod = new DynamicScanning(ratio);
                }
            }

            PositionMapper.StartScanning(startPosition, rewind, method);
            PositionTracker.StartScanning(startPosition, rewind, method);
        }

        /// <summary>
        /// During initialization, only the source time is set, and Init later anchors the tracker
        /// there. Afterwards, under the player lock, resamplers are flushed on pool threads while
        /// the meter and tracker are updated. The lock is released only after Task.WaitAll, so the
        /// next device read never meets a resampler still holding audio from before the seek.
        /// </summary>
        private void SetPosition(TimeSpan value)
        {
            if (IsInitializing)
            {
                lock (Initialization)
                {
                    if (IsInitializing)
                    {
                        Source.CurrentTime = value;
                        return;
                    }
                }
            }

            lock (Player)
            {
                if (ResamplerTasks != null)
                {
                    int i = 0;
                    if (PlaybackChannelsConverter != null)
                    {
                        ResamplerTasks[i++] = Task.Run(PlaybackChannelsConverter.Reposition);
                    }
                    if (PlaybackConverter != null)
                    {
                        ResamplerTasks[i++] = Task.Run(PlaybackConverter.Reposition);
                    }
                }

                // Drops any partial frame, so bytes from before and after the seek are not metered
                // as one frame.
                Meter.Reposition();

                switch (ExternalState)
                {
                    // While scanning, a seek restarts the scan from the new position rather than
                    // switching back to normal play.
                    case PlaybackState.Rewinding:
                        StartScanningInternal(value, true);
                        break;
                    case PlaybackState.FastForwarding:
                        StartScanningInternal(value, false);
                        break;
                    default:
                        // The anchor is placed at the tracker's byte count, so data already
                        // buffered in the device keeps its old times and only later reads start at
                        // the new position.
                        PositionTracker.SetPosition(value, PlaybackSpeed);
                        Source.CurrentTime = value;
                        break;
                }

                if (ResamplerTasks != null)
                {
                    Task.WaitAll(ResamplerTasks);
                }
            }
        }

        /// <summary>
        /// Position is a byte offset. Each stage produces it relative to the start of its own read
        /// batch, shifts or scales it as the bytes change size, and PositionTrackingProvider makes
        /// it absolute. Anchors are mutated in place as they pass through the stages.
        /// </summary>
        internal abstract class AudioAnchor
        {
            public long Position;

            protected AudioAnchor(long position)
            {
                Position = position;
            }
        }
        /// <summary>
        /// At byte Position, audio is at AudioPosition and advances by one second per
        /// BytesPerSecond bytes. A BytesPerSecond of 0 freezes the position, which is used for
        /// quasi-pauses and for the end of a scanning span.
        /// </summary>
        internal class PositionAnchor : AudioAnchor
        {
            public TimeSpan AudioPosition;
            public double BytesPerSecond;
            public double AudioSpeed;

            public PositionAnchor(long position, TimeSpan audioPosition, double bytesPerSecond, double audioSpeed) : base(position)
            {
                var inlinedTemp1 = audioPosition;
                var inlinedTemp2 = bytesPerSecond;
                var inlinedTemp3 = audioSpeed;

                AudioPosition = inlinedTemp1;
                BytesPerSecond = inlinedTemp2;
                AudioSpeed = inlinedTemp3;
            }
        }
        /// <summary>
        /// A per-channel level snapshot for the metering period that ends at byte Position.
        /// CurrentAverage is the mean of the channel averages, and CurrentMaximum is the largest
        /// channel peak. Both are 0 when the arrays are null.
        /// </summary>
        internal class MeteringAnchor : AudioAnchor
        {
            public float[] CurrentChannelAverages;
            public float[] CurrentChannelMaximums;

            public float CurrentAverage
            {
                get
                {
                    return (CurrentChannelAverages is not null) ? CurrentChannelAverages.Sum() / CurrentChannelAverages.Length : 0.0f;
                }
            }
            public float CurrentMaximum
            {
                get
                {
                    return (CurrentChannelMaximums is not null) ? CurrentChannelMaximums.Max() : 0.0f;
                }
            }

            /// <summary>
            /// With ownArrays false, both arrays are copied, because MeteringProvider overwrites
            /// the arrays it passes in at the end of every period.
            /// </summary>
            public MeteringAnchor(long position, float[] channelAverages, float[] channelMaximums, bool ownArrays) : base(position)
            {
                float[] averages;
                float[] maximums;

                if(ownArrays)
                {
                    CurrentChannelAverages=channelAverages;
                    CurrentChannelMaximums=channelMaximums;
                }
                else
                {
                    CurrentChannelAverages = averages = CopyArray(channelAverages);
                    CurrentChannelMaximums = maximums = CopyArray(channelMaximums);
                }
            }

            static private T[] CopyArray<T>(T[] array)
            {
                var newArray = new T[array.Length];
                Array.Copy(array, newArray, array.Length);
                return newArray;
            }
        }

        /// <summary>
        /// Supplies an empty anchor sequence.
        /// </summary>
        internal class DummyAnchorProvider : IAnchorProvider
        {
            public IEnumerable<AudioAnchor> GetAnchors()
            {
                return Array.Empty<AudioAnchor>();
            }
        }
        /// <summary>
        /// Holds Lock for the whole Read. In Init it is the WasapiOut instance, so stage state
        /// changed by the control methods under that lock cannot interleave with a device read.
        /// </summary>
        internal class LockingProvider : IWaveProvider
        {
            public WaveFormat WaveFormat { get { return WaveSource.WaveFormat; } }

            public IWaveProvider WaveSource { get; }
            public object Lock { get; }

            public LockingProvider(IWaveProvider source, object @lock)
            {
                var inlinedTemp1 = source;
                var inlinedTemp2 = @lock;

                WaveSource = inlinedTemp1;
                Lock = inlinedTemp2;
            }

            public int Read(byte[] buffer, int offset, int count)
            {
                lock (Lock)
                {
                    return WaveSource.Read(buffer, offset, count);
                }
            }
        }
        /// <summary>
        /// Counts the bytes handed to the device in BytesPlaying and keeps scanning spans, position
        /// anchors and metering anchors keyed by absolute byte offset. Queries with the device's
        /// played byte count then yield the source time and level of the sample actually being
        /// heard. Queries with removePassed prune entries before the query point, so polling keeps
        /// the lists short.
        /// </summary>
        internal class PositionTrackingProvider : IWaveProvider
        {
            public long BytesPlaying { get; private set; }
            public WaveFormat WaveFormat { get { return WaveSource.WaveFormat; } }

            public IWaveProvider WaveSource { get; }
            public IAnchorProvider AnchorSource { get; }

            /// <summary>
            /// Each list is kept in ascending byte order. Read appends in increasing offsets, and
            /// SetPosition, StartScanning and EndScanning first drop entries beyond the byte they
            /// act at.
            /// </summary>
            private readonly LinkedList<ScanningSpan> ScanningSpans = new();
            private readonly LinkedList<PositionAnchor> PositionAnchors = new();
            private readonly LinkedList<MeteringAnchor> MeteringAnchors = new();

            public PositionTrackingProvider(IWaveProvider source, IAnchorProvider anchorSource)
            {
                var inlinedTemp1 = source;
                var inlinedTemp2 = anchorSource;

                WaveSource = inlinedTemp1;
                AnchorSource = inlinedTemp2;
            }

            /// <summary>
            /// Restarts the byte count at zero and discards all spans and anchors, so positions are
            /// undefined until the next anchor arrives.
            /// </summary>
            public void Reset()
            {
                BytesPlaying = 0;

                ScanningSpans.Clear();
                PositionAnchors.Clear();
                MeteringAnchors.Clear();
            }

            public void StartScanning(TimeSpan position, bool rewinding, ScanningMethod method)
            {
                StartScanning(BytesPlaying, position, rewinding, method);
            }

            /// <summary>
            /// Truncates earlier scanning at bytePosition without adding a freeze anchor, then
            /// opens a new span there with no End.
            /// </summary>
            public void StartScanning(long bytePosition, TimeSpan position, bool rewinding, ScanningMethod method)
            {
                EndScanning(bytePosition, false);
                ScanningSpans.AddLast(new ScanningSpan(bytePosition, position, rewinding, method));
            }

            public void SetPosition(TimeSpan position, double audioSpeed)
            {
                SetPosition(BytesPlaying, position, audioSpeed);
            }

            /// <summary>
            /// Ends any scanning at bytePosition and drops anchors beyond it, so the new anchor
            /// governs everything from that byte on. An anchor already at the same byte is
            /// overwritten in place rather than duplicated, because lookup picks the last anchor at
            /// or before a byte.
            /// </summary>
            public void SetPosition(long bytePosition, TimeSpan position, double audioSpeed)
            {
                EndScanning(bytePosition, false);

                while (PositionAnchors.Last?.Value.Position > bytePosition)
                {
                    PositionAnchors.RemoveLast();
                }
                while (MeteringAnchors.Last?.Value.Position > bytePosition)
                {
                    MeteringAnchors.RemoveLast();
                }

                // Bytes per second of source time. At speed 1 with 44.1 kHz 16-bit stereo this is
                // 176400. A speed of 0 gives 0, which GetPosition treats as a frozen position.
                var bytesPerSecond = audioSpeed == 0 ? 0 : WaveFormat.AverageBytesPerSecond / audioSpeed;

                var last = PositionAnchors.Last?.Value;
                if ((last is not null) && (last.Position == bytePosition))
                {
                    last.AudioPosition = position;
                    last.BytesPerSecond = bytesPerSecond;
                    last.AudioSpeed = audioSpeed;
                }
                else
                {
                    PositionAnchors.AddLast(new PositionAnchor(bytePosition, position, bytesPerSecond, audioSpeed));
                }
            }

            public TimeSpan GetPosition(bool removePassed=false)
            {
                return GetPosition(BytesPlaying, removePassed);
            }

            /// <summary>
            /// A scanning span covering the byte takes precedence. Linear at 30 rewinding from 60
            /// s, with 352800 bytes at 176400 B/s past the span start, gives 2 s × 30 = 60 s back,
            /// so 0 s, and anything lower is clamped to zero. Otherwise the position anchor at or
            /// before the byte is extrapolated. An anchor at 10 s with 88200 bytes past it at
            /// 176400 B/s gives 10.5 s. With no anchor at all, the result is zero.
            /// </summary>
            public TimeSpan GetPosition(long bytePosition, bool removePassed=true)
            {
                if (removePassed)
                {
                    // Pruning metering anchors here as well keeps that list from growing while
                    // only positions are polled.
                    GetMeteringAnchor(bytePosition, true);
                }

                var scanningAnchor = GetScanningSpan(bytePosition, removePassed);

                if (scanningAnchor is not null)
                {
                    if (removePassed)
                    {
                        GetPositionAnchor(bytePosition, true);
                    }

                    var scanningDistance = SoundCore.TimeSpanFromSeconds(scanningAnchor.Method.GetScanningDistance((double)(bytePosition - scanningAnchor.Start) / WaveFormat.AverageBytesPerSecond, scanningAnchor.Rewinding));
                    var newPosition = scanningAnchor.Rewinding ? scanningAnchor.StartPosition - scanningDistance : scanningAnchor.StartPosition + scanningDistance;

                    return (newPosition < TimeSpan.Zero) ? TimeSpan.Zero : newPosition;

                }

                var anchor = GetPositionAnchor(bytePosition, removePassed);

                if (anchor is null)
                {
                    return default;
                }

                var anchorPosition = anchor.AudioPosition;
                var sincePosition = anchor.BytesPerSecond == 0 ? default : SoundCore.TimeSpanFromSeconds((bytePosition - anchor.Position) / anchor.BytesPerSecond);

                return anchorPosition + sincePosition;
            }

            /// <summary>
            /// The level getters return 0 or null when no metering anchor exists yet.
            /// </summary>
            public float GetAverageLevel(long bytePosition, bool removePassed = true)
            {
                return GetLevel(bytePosition, removePassed)?.CurrentAverage ?? 0;
            }
            public float[] GetAverageLevels(long bytePosition, bool removePassed = true)
            {
                return GetLevel(bytePosition, removePassed)?.CurrentChannelAverages;
            }
            public float GetMaximumLevel(long bytePosition, bool removePassed = true)
            {
                return GetLevel(bytePosition, removePassed)?.CurrentMaximum ?? 0;
            }
            public float[] GetMaximumLevels(long bytePosition, bool removePassed = true)
            {
                return GetLevel(bytePosition, removePassed)?.CurrentChannelMaximums;
            }

            /// <summary>
            /// Reads first, because the stages only produce this batch's anchors while reading.
            /// Each anchor's batch-relative position is then shifted by the bytes handed out before
            /// this read. Only position and metering anchors are kept, and any other anchor type is
            /// ignored.
            /// </summary>
            public int Read(byte[] buffer, int offset, int count)
            {
                var result = WaveSource.Read(buffer, offset, count);

                var baseOffset = BytesPlaying;
                foreach (var anchor in AnchorSource.GetAnchors())
                {
                    anchor.Position += baseOffset;

                    switch (anchor)
                    {
                        case PositionAnchor positionAnchor:
                            PositionAnchors.AddLast(positionAnchor);
                            break;

                        case MeteringAnchor meteringAnchor:
                            MeteringAnchors.AddLast(meteringAnchor);
                            break;
                    }
                }

                BytesPlaying += result;

                return result;
            }

            private void EndScanning(bool setPositionAnchor=true)
            {
                EndScanning(BytesPlaying, setPositionAnchor);
            }

            /// <summary>
            /// Spans starting at or after the byte are removed as though they never began. A span
            /// still open, or ending after the byte, is closed there. When asked, a frozen anchor
            /// holding the span's computed position is added first, so time stops where scanning
            /// stopped. Both internal callers pass false and add their own anchor afterwards.
            /// </summary>
            private void EndScanning(long bytePosition, bool setPositionAnchor=true)
            {
                while (ScanningSpans.Last?.Value.Start >= bytePosition)
                {
                    ScanningSpans.RemoveLast();
                }

                var lastScanningSpan = ScanningSpans.Last?.Value;
                if ((lastScanningSpan is not null) && ((lastScanningSpan.End > bytePosition) || (lastScanningSpan.End == null)))
                {
                    if (setPositionAnchor)
                    {
                        SetPosition(bytePosition, GetPosition(bytePosition, false), 0);
                    }
                    lastScanningSpan.End = bytePosition;
                }
            }

            /// <summary>
            /// Skips spans that ended at or before the byte, removing them when asked, and returns
            /// the span containing the byte, or null. An End of null means the span is still open.
            /// </summary>
            private ScanningSpan GetScanningSpan(long bytePosition, bool removePassed)
            {
                var node=ScanningSpans.First;

                while ((node is not null) && (node.Value.End <= bytePosition))
                {
                    var next = node.Next;
                    if (removePassed)
                    {
                        ScanningSpans.RemoveFirst();
                    }
                    node = next;
                }

                var anchor = node?.Value;

                return ((anchor is not null) && (anchor.Start <= bytePosition) && ((anchor.End == null) || (anchor.End > bytePosition))) ? anchor : null;
            }

            /// <summary>
            /// Returns the last anchor at or before the byte, or the first anchor when none
            /// precedes it. Earlier anchors are removed when asked, so the returned one becomes the
            /// head of the list.
            /// </summary>
            private PositionAnchor GetPositionAnchor(long bytePosition, bool removePassed)
            {
                var node = PositionAnchors.First;

                while (node?.Next?.Value.Position <= bytePosition)
                {
                    var next = node.Next;
                    if (removePassed)
                    {
                        PositionAnchors.RemoveFirst();
                    }
                    node = next;
                }

                return node?.Value;
            }

            /// <summary>
            /// A metering anchor sits right after the last frame of its period, so the anchor
            /// following the byte holds the levels of the period containing that byte. Without a
            /// following anchor, the last one reached is used.
            /// </summary>
            private MeteringAnchor GetMeteringAnchor(long bytePosition, bool removePassed)
            {
                var node = MeteringAnchors.First;

                while (node?.Next?.Value.Position <= bytePosition)
                {
                    var next = node.Next;
                    if (removePassed)
                    {
                        MeteringAnchors.RemoveFirst();
                    }
                    node = next;
                }

                return node?.Next?.Value ?? node?.Value;
            }

            /// <summary>
            /// With removePassed, spans and position anchors are pruned too, so level polling alone
            /// keeps every list bounded.
            /// </summary>
            private MeteringAnchor GetLevel(long bytePosition, bool removePassed)
            {
                if (removePassed)
                {
                    GetScanningSpan(bytePosition, true);
                    GetPositionAnchor(bytePosition, true);
                }

                return GetMeteringAnchor(bytePosition, removePassed);
            }

            /// <summary>
            /// Start and StartPosition pair a byte offset with the source time where scanning
            /// began. End stays null while the span is open.
            /// </summary>
            private class ScanningSpan
            {
                public readonly long Start;
                public readonly TimeSpan StartPosition;
                public readonly bool Rewinding;
                public readonly ScanningMethod Method;

                public long? End;

                public ScanningSpan(long start, TimeSpan startPosition, bool rewinding, ScanningMethod method)
                {
                    Start = start;
                    StartPosition = startPosition;
                    Rewinding = rewinding;
                    Method = method;
                }
            }
        }
        /// <summary>
        /// Sits just before the tracker. It zeroes audio while muted, and at the end of the source
        /// it can switch to quasi-pause instead of returning 0, which would make WasapiOut stop.
        /// While quasi-paused, each read returns one silent frame and the anchors freeze the
        /// position at QuasiPausingAt, so the device keeps running but reports a fixed position.
        /// </summary>
        internal class WasapiOutController : IWaveProvider, IAnchorProvider
        {
            private TimeSpan? _QuasiPausingAt;
            private readonly Func<TimeSpan?> OnEndingPauseWhere;

            public WaveFormat WaveFormat { get { return WaveSource.WaveFormat; } }

            public IWaveProvider WaveSource { get; }
            public IAnchorProvider AnchorSource { get; }
            public object Lock { get; }

            public bool Mute { get; set; }
            /// <summary>
            /// The setter takes the player lock so a change never lands halfway through a read.
            /// Read assigns the field directly because it already runs inside that lock through
            /// LockingProvider.
            /// </summary>
            public TimeSpan? QuasiPausingAt
            {
                get
                {
                    return _QuasiPausingAt;
                }
                set
                {
                    lock (Lock)
                    {
                        _QuasiPausingAt = value;
                    }
                }
            }
            public bool IsQuasiPausing { get { return QuasiPausingAt.HasValue; } }

            public WasapiOutController(IWaveProvider source, IAnchorProvider anchorSource, object @lock, Func<TimeSpan?> onEndingPauseWhere)
            {
                var inlinedTemp1 = source;
                var inlinedTemp2 = anchorSource;
                var inlinedTemp3 = @lock;
                var inlinedTemp4 = onEndingPauseWhere;

                WaveSource = inlinedTemp1;
                AnchorSource = inlinedTemp2;
                Lock = inlinedTemp3;
                OnEndingPauseWhere = inlinedTemp4;
            }

            /// <summary>
            /// Muted data is still read, so the source position and upstream anchors keep
            /// advancing, but the returned bytes are cleared.
            /// </summary>
            private int ReadFromSource(byte[] buffer, int offset, int count)
            {
                var result = WaveSource.Read(buffer, offset, count);

                if (result == 0)
                {
                    return result;
                }

                if (Mute)
                {
                    Array.Clear(buffer, offset, result);
                }

                return result;
            }

            /// <summary>
            /// Passes data through while not quasi-paused. On 0 bytes from the source, the callback
            /// decides: null returns 0 and lets playback end, while a position starts quasi-pause
            /// and falls through to the silence path. Each silent read returns one frame, for
            /// example 8 zero bytes for stereo 32-bit float, or 0 when count is smaller than a
            /// frame.
            /// </summary>
            public int Read(byte[] buffer, int offset, int count)
            {
                int result, blockAlign;

                if (!IsQuasiPausing)
                {
                    result = ReadFromSource(buffer, offset, count);

                    if (result != 0)
                    {
                        return result;
                    }

                    if ((_QuasiPausingAt = OnEndingPauseWhere?.Invoke()) is null)
                    {
                        return 0;
                    }
                }

                blockAlign = WaveFormat.BlockAlign;
                if (count < blockAlign)
                {
                    return 0;
                }

                Array.Clear(buffer, offset, blockAlign);
                return blockAlign;
            }

            /// <summary>
            /// While quasi-paused, a single frozen anchor at byte 0 of the batch pins the position,
            /// and upstream anchors are left undrained. Otherwise upstream anchors pass through
            /// unchanged.
            /// </summary>
            public IEnumerable<AudioAnchor> GetAnchors()
            {
                return this.IsQuasiPausing ? new[] { new PositionAnchor(0, this.QuasiPausingAt.Value, 0.0, 0.0) } : this.AnchorSource.GetAnchors();
            }
        }
        /// <summary>
        /// Turns a mono PCM or IEEE float stream into stereo by writing every sample twice. The
        /// output format is stereo with the same rate and sample size. An Extensible input is first
        /// reduced to its standard format, and any other encoding throws.
        /// </summary>
        internal class MonoToStereoProvider : IWaveProvider, IAnchorProvider
        {
            private readonly byte BlockAlign;

            public WaveFormat WaveFormat { get; }

            public IWaveProvider WaveSource { get; }
            public IAnchorProvider AnchorSource { get; }

            public MonoToStereoProvider(IWaveProvider source, IAnchorProvider anchorSource)
            {
                var inlinedTemp1 = WaveFormat = source.WaveFormat;

                if (WaveFormat.Channels != 1)
                {
                    throw new ArgumentException("Source must be Mono");
                }
                if (WaveFormat.Encoding == WaveFormatEncoding.Extensible)
                {
                    WaveFormat = WaveFormat.AsStandardWaveFormat();
                }
                // BlockAlign is taken from the mono format, so it is the size of one sample and
                // not of a stereo frame.
                BlockAlign = (byte)WaveFormat.BlockAlign;

                if (WaveFormat.Encoding == WaveFormatEncoding.Pcm)
                {
                    WaveFormat = new(WaveFormat.SampleRate, WaveFormat.BitsPerSample, 2);
                }
                else if (WaveFormat.Encoding == WaveFormatEncoding.IeeeFloat)
                {
                    WaveFormat = WaveFormat.CreateIeeeFloatWaveFormat(WaveFormat.SampleRate, 2);
                }
                else
                {
                    throw new ArgumentException("Source must be PCM or IEEE floating point");
                }

                var inlinedTemp2 = source;
                var inlinedTemp3 = anchorSource;

                WaveSource = inlinedTemp2;
                AnchorSource = inlinedTemp3;
            }

            /// <summary>
            /// Asks the source for half of count, rounded down to whole samples. With count 100 and
            /// 2-byte samples, 50 bytes are read and 100 returned. The expansion runs from the end
            /// of the buffer backwards: each sample's output lies at or beyond its input position,
            /// so going backwards reads every sample before it is overwritten.
            /// </summary>
            public int Read(byte[] buffer, int offset, int count)
            {
                int data, length;

                data = count >> 1;
                data -= data % BlockAlign;
                data = WaveSource.Read(buffer, offset, data);
                data -= data % BlockAlign;

                length = data << 1;
                var write = offset + length;
                var writeCopy = write - BlockAlign;
                for (var read = offset + data; read > offset;)
                {
                    for (var loop = 0; loop < BlockAlign; loop++)
                    {
                        buffer[--writeCopy] = buffer[--write] = buffer[--read];
                    }

                    // Both write cursors move down by one output frame: write takes the old copy
                    // position, and the copy position sits one sample below it.
                    writeCopy = (write = writeCopy) - BlockAlign;
                }

                return length;
            }

            /// <summary>
            /// Positions and bytes-per-second double because each input byte becomes two output
            /// bytes. The changes are made lazily, as the caller enumerates, so they apply exactly
            /// once only if the sequence is enumerated once.
            /// </summary>
            public IEnumerable<AudioAnchor> GetAnchors()
            {
                return AnchorSource.GetAnchors().Select(anchor =>
                {
                    anchor.Position <<= 1;

                    if (anchor is PositionAnchor positionAnchor)
                    {
                        positionAnchor.BytesPerSecond *= 2;
                    }

                    return anchor;
                });
            }
        }
        /// <summary>
        /// Sits in front of a resampler, which may read its source any number of times per call.
        /// After each source read, it gathers the new anchors, shifted by the bytes read since the
        /// last GetAnchors. GetAnchors hands all of them over and restarts the count, and BytesRead
        /// tells ConvertingProvider how much input those anchors span.
        /// </summary>
        internal class AnchorCollectingProvider : IWaveProvider, IAnchorProvider
        {
            public WaveFormat WaveFormat { get { return WaveSource.WaveFormat; } }
            public long BytesRead { get; private set; }

            public IWaveProvider WaveSource { get; }
            public IAnchorProvider AnchorSource { get; }

            private readonly List<AudioAnchor> CollectedAnchors = new();

            public AnchorCollectingProvider(IWaveProvider source, IAnchorProvider anchorSource)
            {
                var inlinedTemp1 = source;
                var inlinedTemp2 = anchorSource;

                WaveSource = inlinedTemp1;
                AnchorSource = inlinedTemp2;
            }

            public int Read(byte[] buffer, int offset, int count)
            {
                // A zero-byte request returns at once, without pulling anchors from upstream.
                if (count == 0)
                {
                    return 0;
                }

                var result = WaveSource.Read(buffer, offset, count);

                CollectedAnchors.AddRange(AnchorSource.GetAnchors().Select(anchor =>
                {
                    anchor.Position += BytesRead;
                    return anchor;
                }));

                if (result != 0)
                {
                    BytesRead += result;
                }

                return result;
            }

            public IEnumerable<AudioAnchor> GetAnchors()
            {
                var anchors=CollectedAnchors.ToArray();

                CollectedAnchors.Clear();
                BytesRead = 0;

                return anchors;
            }
        }
        /// <summary>
        /// Wraps a resampler and carries anchors across it by scaling input byte offsets with the
        /// ratio of output to input bytes per second. Running totals of input consumed and output
        /// produced since the last whole second keep the mapping aligned across calls. Anchors that
        /// fall beyond this call's output are held back and released once enough output has been
        /// read.
        /// </summary>
        internal class ConvertingProvider : IWaveProvider, IAnchorProvider
        {
            private readonly AnchorCollectingProvider AnchorCollector;
            private readonly IWaveProvider Converter;

            private readonly int InputBytesPerSecond, OutputBytesPerSecond;

            /// <summary>
            /// InputBytes counts collected input bytes and OutputBytes counts produced output
            /// bytes. Both are reduced by one second's worth at a time in GetAnchors.
            /// </summary>
            private long InputBytes, OutputBytes ;
            private long BytesRead;

            public WaveFormat WaveFormat { get { return Converter.WaveFormat; } }
            public IWaveProvider WaveSource { get { return AnchorCollector.WaveSource; } }
            public IAnchorProvider AnchorSource { get { return AnchorCollector.AnchorSource; } }

            private readonly LinkedList<AudioAnchor> BufferedAnchors = new();

            public ConvertingProvider(IWaveProvider source, IAnchorProvider anchorSource, Func<IWaveProvider, IWaveProvider> getConverter)
            {
                Converter = getConverter((AnchorCollector = new(source, anchorSource)));
                InputBytesPerSecond = AnchorCollector.WaveFormat.AverageBytesPerSecond;
                OutputBytesPerSecond = WaveFormat.AverageBytesPerSecond;
            }

            /// <summary>
            /// Only counts output here. Anchors are translated later in GetAnchors, against this
            /// count.
            /// </summary>
            public int Read(byte[] buffer, int offset, int count)
            {
                var result = Converter.Read(buffer, offset, count);
                BytesRead += result;
                return result;
            }

            public IEnumerable<AudioAnchor> GetAnchors()
            {
                var result = new List<AudioAnchor>();

                // Releases held anchors that fall within this call's output. At the first held
                // anchor beyond it, all remaining ones are rebased by BytesRead, so they become
                // relative to the next call, and the function reports that the hold is not empty.
                bool BufferedAnchorsDepleted()
                {
                    for (AudioAnchor next; BufferedAnchors.First != null; BufferedAnchors.RemoveFirst())
                    {
                        if ((next = BufferedAnchors.First.Value).Position > BytesRead)
                        {
                            foreach (var held in BufferedAnchors)
                            {
                                held.Position -= BytesRead;
                            }
                            return false;
                        }
                        result.Add(BufferedAnchors.First.Value);
                    }
                    return true;
                }

                // New anchors are fetched only once the hold is empty. Until then, input bytes and
                // their anchors stay in the collector, so InputBytes and the anchors it offsets
                // advance together.
                if (BufferedAnchorsDepleted())
                {
                    var collectedBytes = this.AnchorCollector.BytesRead;
                    foreach (var anchor in this.AnchorCollector.GetAnchors())
                    {
                        // Input 176400 B/s and output 384000 B/s, with totals at zero: an anchor
                        // at input byte 17640 (0.1 s) maps to 17640 × 384000 / 176400 = 38400
                        // output bytes. It is emitted if this call produced at least 38400 bytes,
                        // and otherwise it is held with 38400 minus BytesRead.
                        if ((anchor.Position = (anchor.Position + this.InputBytes) * this.OutputBytesPerSecond / this.InputBytesPerSecond - this.OutputBytes) <= this.BytesRead)
                        {
                            result.Add(anchor);
                            if (anchor is PositionAnchor positionAnchor)
                            {
                                // Bytes per second of source time scale by the same output to
                                // input ratio as the offsets.
                                positionAnchor.BytesPerSecond *= (double)this.OutputBytesPerSecond / this.InputBytesPerSecond;
                            }
                        }
                        else
                        {
                            this.BufferedAnchors.AddLast(anchor);
                            if (anchor is PositionAnchor heldPositionAnchor)
                            {
                                heldPositionAnchor.BytesPerSecond *= (double)this.OutputBytesPerSecond / this.InputBytesPerSecond;
                            }
                            anchor.Position -= this.BytesRead;
                        }
                    }

                    InputBytes += collectedBytes;
                }

                OutputBytes += BytesRead;
                // Drops whole seconds from both totals together, so the totals stay small without
                // changing their relation. With the rates above, 400000 output and 180000 input
                // bytes become 16000 and 3600.
                while ((OutputBytes >= OutputBytesPerSecond) && (InputBytes >= InputBytesPerSecond))
                {
                    OutputBytes -= OutputBytesPerSecond;
                    InputBytes -= InputBytesPerSecond;
                }

                BytesRead = 0;

                return result;
            }
        }
        /// <summary>
        /// Passes audio through unchanged while measuring per-channel mean absolute amplitude and
        /// peak over fixed periods. At 44100 Hz, 25 ms gives ceil(1102.5) = 1103 frames per period.
        /// A finished period becomes a MeteringAnchor at the byte just after its last frame. Only
        /// 32-bit float and 8-, 16- and 32-bit PCM allocate accumulators, and for any other format
        /// MeterFrames measures nothing.
        /// </summary>
        internal class MeteringProvider : IWaveProvider, IAnchorProvider
        {
            private readonly int FramesPerMeteringPeriod;
            private readonly byte SampleSize;
            private readonly ReadSampleDelegate ReadSample;

            /// <summary>
            /// Holds the start of a frame split across two reads. LeftoverBytes says how much of it
            /// is filled.
            /// </summary>
            private readonly byte[] LeftoverFrame;
            private byte LeftoverBytes = 0;

            private int FramesMetered = 0;

            private readonly double[] dAmplitudeSums;
            private readonly float[] fMaxAmplitudes;

            private readonly long[] lAmplitudeSums;
            private readonly int[] iMaxAmplitudes;
            private readonly double MaxAmplitude;

            private readonly double AveragingDivisor;

            public WaveFormat WaveFormat { get { return WaveSource.WaveFormat; } }
            public IWaveProvider WaveSource { get; }
            public IAnchorProvider AnchorSource { get; }

            /// <summary>
            /// These published arrays are overwritten in every period. MeteringAnchor keeps its own
            /// copies of them for each period.
            /// </summary>
            [Obsolete("Use PositionTracker.GetAverageLevel instead!")]
            public float CurrentAverage 
            {
                get
                {
                    return (CurrentChannelAverages is not null) ? CurrentChannelAverages.Sum() / CurrentChannelAverages.Length : 0.0f;
                }
            }
            [Obsolete("Use PositionTracker.GetAverageLevels instead!")]
            public float[] CurrentChannelAverages { get; }
            [Obsolete("Use PositionTracker.GetMaximumLevel instead!")]
            public float CurrentMaximum
            {
                get
                {
                    return (CurrentChannelMaximums != null) ? CurrentChannelMaximums.Max() : 0.0f;
                }
            }
            [Obsolete("Use PositionTracker.GetMaximumLevels instead!")]
            public float[] CurrentChannelMaximums { get; }

            private readonly List<MeteringAnchor> MeteringAnchors = new();

            public MeteringProvider(IWaveProvider waveSource, IAnchorProvider anchorSource, TimeSpan meteringInterval)
            {
                var format = waveSource.WaveFormat;
                var inlinedTemp1 = waveSource;
                var inlinedTemp2 = anchorSource;
                var inlinedTemp3 = (int)Math.Ceiling(format.SampleRate * meteringInterval.TotalSeconds);

                WaveSource = inlinedTemp1;
                AnchorSource = inlinedTemp2;
                FramesPerMeteringPeriod = inlinedTemp3;

                if (format.Encoding == WaveFormatEncoding.IeeeFloat && format.BitsPerSample == 32)
                {
                    dAmplitudeSums = new double[format.Channels];
                    fMaxAmplitudes = new float[format.Channels];
                    SampleSize = 4;
                }
                else
                {
                    if (format.Encoding == WaveFormatEncoding.Pcm)
                    {
                        if ((format.BitsPerSample == 8) || (format.BitsPerSample == 16) || (format.BitsPerSample == 32))
                        {
                            SampleSize = (byte)(format.BitsPerSample >> 3);

                            // The subtraction binds before the shift, so this is 2^(bits-1). For
                            // 16-bit PCM that is 32768, the magnitude of the most negative sample.
                            MaxAmplitude = 1L << WaveFormat.BitsPerSample - 1;

                            lAmplitudeSums = new long[format.Channels];
                            iMaxAmplitudes = new int[format.Channels];

                            switch (format.BitsPerSample)
                            {
                                case 8:
                                    // 8-bit PCM is unsigned, so subtracting 128 centres it on
                                    // zero.
                                    ReadSample = (v, i) => v[i] - 128;
                                    break;
                                case 16:
                                    ReadSample = (v, i) => BitConverter.ToInt16(v, i);
                                    break;
                                default:
                                    ReadSample = (v, i) => BitConverter.ToInt32(v, i);
                                    break;
                            }

                            // Dividing a period's sum of absolute samples by frames × MaxAmplitude
                            // gives the mean as a fraction of full scale, for example 1103 × 32768
                            // for 16-bit.
                            AveragingDivisor = FramesPerMeteringPeriod * MaxAmplitude;
                        }
                    }
                }

                LeftoverFrame = new byte[format.BlockAlign];
                CurrentChannelAverages = new float[format.Channels];
                CurrentChannelMaximums = new float[format.Channels];
            }

            /// <summary>
            /// Used after a seek. Only the partial frame is dropped, and the partly accumulated
            /// period carries on.
            /// </summary>
            public void Reposition()
            {
                LeftoverBytes = 0;
            }

            /// <summary>
            /// Also clears the running sums, the peaks and the published levels, so a restart
            /// begins with an empty period.
            /// </summary>
            public void Reset()
            {
                Reposition();
                FramesMetered = 0;

                if (CurrentChannelAverages != null)
                {
                    Array.Clear(CurrentChannelAverages, 0, CurrentChannelAverages.Length);
                }
                if (CurrentChannelMaximums != null)
                {
                    Array.Clear(CurrentChannelMaximums, 0, CurrentChannelMaximums.Length);
                }

                if(dAmplitudeSums != null)
                {
                    Array.Clear(dAmplitudeSums, 0, dAmplitudeSums.Length);
                }
                if(lAmplitudeSums != null)
                {
                    Array.Clear(lAmplitudeSums, 0, lAmplitudeSums.Length);
                }

                if (fMaxAmplitudes != null)
                {
                    Array.Clear(fMaxAmplitudes, 0, fMaxAmplitudes.Length);
                }
                if (iMaxAmplitudes != null)
                {
                    Array.Clear(iMaxAmplitudes, 0, iMaxAmplitudes.Length);
                }
            }

            public int Read(byte[] buffer, int offset, int count)
            {
                // Walks whole frames from startOffset to endOffset. positionZeroOffset is the
                // buffer index that corresponds to byte 0 of this read, so anchors get
                // read-relative positions. For a completed leftover frame of 8 bytes with 3
                // carried over, it is 3, giving an anchor at 5: the fifth byte of this read ends
                // the frame.
                void MeterFrames(byte[] frames, int startOffset, int endOffset, int positionZeroOffset)
                {
                    if (fMaxAmplitudes != null)
                    {
                        for (var i = startOffset; i < endOffset;)
                        {
                            for (int loop = 0; loop < dAmplitudeSums.Length; loop++, i += SampleSize)
                            {
                                var sample = Math.Abs(BitConverter.ToSingle(frames, i));
                                dAmplitudeSums[loop] += sample;
                                if (sample > fMaxAmplitudes[loop])
                                {
                                    fMaxAmplitudes[loop] = sample;
                                }
                            }

                            if (++FramesMetered >= FramesPerMeteringPeriod)
                            {
                                for (int loop = 0; loop < dAmplitudeSums.Length; loop++)
                                {
                                    CurrentChannelAverages[loop] = (float)(dAmplitudeSums[loop] / FramesPerMeteringPeriod);
                                    // Float peaks above full scale are clamped to 1. Averages are
                                    // not clamped.
                                    if (fMaxAmplitudes[loop] > 1f)
                                    {
                                        fMaxAmplitudes[loop] = 1f;
                                    }
                                }
                                Array.Copy(fMaxAmplitudes, CurrentChannelMaximums, fMaxAmplitudes.Length);

                                // Passes ownArrays false because the published arrays are
                                // overwritten in the next period.
                                MeteringAnchors.Add(new(i - positionZeroOffset, this.CurrentChannelAverages, this.CurrentChannelMaximums, false));

                                FramesMetered = 0;
                                Array.Clear(dAmplitudeSums, 0, dAmplitudeSums.Length);
                                Array.Clear(fMaxAmplitudes, 0, fMaxAmplitudes.Length);
                            }
                        }
                    }
                    else if (iMaxAmplitudes != null)
                    {
                        for (var i = startOffset; i < endOffset;)
                        {
                            for (int loop = 0; loop < lAmplitudeSums.Length; loop++, i += SampleSize)
                            {
                                var sample = Math.Abs(ReadSample(frames, i));
                                lAmplitudeSums[loop] += sample;
                                if (sample > iMaxAmplitudes[loop])
                                {
                                    iMaxAmplitudes[loop] = sample;
                                }
                            }

                            if (++FramesMetered >= FramesPerMeteringPeriod)
                            {
                                for (int loop = 0; loop < lAmplitudeSums.Length; loop++)
                                {
                                    CurrentChannelAverages[loop] = (float)(lAmplitudeSums[loop] / AveragingDivisor);
                                    var max = (float)(iMaxAmplitudes[loop] / MaxAmplitude);
                                    CurrentChannelMaximums[loop] = max > 1.0f ? 1.0f : max;
                                }

                                MeteringAnchors.Add(new(i - positionZeroOffset, this.CurrentChannelAverages, this.CurrentChannelMaximums, false));

                                FramesMetered = 0;
                                Array.Clear(lAmplitudeSums, 0, lAmplitudeSums.Length);
                                Array.Clear(iMaxAmplitudes, 0, iMaxAmplitudes.Length);
                            }
                        }
                    }
                }

                var data=WaveSource.Read(buffer, offset, count);

                if ((data <= 0) || (LeftoverFrame == null))
                {
                    return data;
                }

                // Join up leftover frames
                var newLeftoverSize = LeftoverBytes + data;
                var frameSize = LeftoverFrame.Length;

                if (LeftoverBytes != 0)
                {
                    // Tops up the partial frame with at most the bytes it still lacks. If the read
                    // is too short to finish it, the read is counted and nothing is metered yet.
                    Array.Copy(buffer, offset, LeftoverFrame, LeftoverBytes, Math.Min(frameSize - LeftoverBytes, data));

                    if(newLeftoverSize<frameSize)
                    {
                        LeftoverBytes = (byte)newLeftoverSize;
                        return data;
                    }
                }

                // Meter leftovers
                if (LeftoverBytes != 0)
                {
                    MeterFrames(LeftoverFrame, 0, frameSize, LeftoverBytes);
                }

                // Meter direct frames
                var newLeftoverBytes=(byte)(newLeftoverSize % frameSize);
                // The bytes of this read that end on a frame boundary, apart from the new leftover
                // at the tail.
                var metaLength = data - newLeftoverBytes;

                if (metaLength >= frameSize)
                {
                    // After a completed leftover frame, metering starts past the bytes that
                    // completed it. With an 8-byte frame, 3 bytes carried over and 29 bytes read,
                    // the frame takes 5 bytes and offset+5 to offset+29 holds 3 whole frames. With
                    // nothing carried over and 20 bytes read, 16 bytes are metered and 4 are kept.
                    MeterFrames(buffer, LeftoverBytes == 0 ? offset : offset - LeftoverBytes + frameSize, offset + metaLength, offset);
                }

                // Handle new leftovers
                if ((LeftoverBytes = newLeftoverBytes) > 0)
                {
                    Array.Copy(buffer, offset + data - LeftoverBytes, LeftoverFrame, 0, (int)LeftoverBytes);
                }

                // Return actual data read
                return data;
            }

            /// <summary>
            /// Own anchors are snapshotted and cleared at once, then merged with upstream anchors
            /// in position order, own ones first on ties. Without upstream anchors, the snapshot is
            /// returned directly. The merge runs lazily as the caller enumerates.
            /// </summary>
            public IEnumerable<AudioAnchor> GetAnchors()
            {
                if(MeteringAnchors.Count==0)
                {
                    return AnchorSource.GetAnchors();
                }

                var meteringAnchors=MeteringAnchors.ToArray();
                MeteringAnchors.Clear();

                var sourceAnchors=AnchorSource.GetAnchors();

                return sourceAnchors.Any() ? MergeSequences() : meteringAnchors;

                IEnumerable<AudioAnchor> MergeSequences()
                {
                    var index = 0;
                    foreach (var sourceAnchor in sourceAnchors)
                    {
                        while ((index < meteringAnchors.Length) && (meteringAnchors[index].Position <= sourceAnchor?.Position))
                        {
                            yield return meteringAnchors[index++];
                        }

                        yield return sourceAnchor;
                    }

                    while (index < meteringAnchors.Length)
                    {
                        yield return meteringAnchors[index++];
                    }
                }
            }

            private delegate int ReadSampleDelegate(byte[] value, int startIndex);
        }
        /// <summary>
        /// In Playing mode, reads the WaveFile straight through. In scanning mode, it produces
        /// short snippets taken from successive points moving away from the start position. For
        /// each snippet it adds a PositionAnchor carrying the snippet's source time at normal
        /// speed, at the snippet's offset in the read. ApplyMute reads Mode to decide muting while
        /// scanning.
        /// </summary>
        internal class PositionMappingProvider : IWaveProvider, IAnchorProvider
        {
            public WaveFormat WaveFormat { get { return this.WaveSource.WaveFormat; } }

            public WaveFile WaveSource { get; }
            public TimeSpan ScanningStartPosition { get; private set; }

            public PlaybackState Mode { get; private set; } = PlaybackState.Playing;

            public ScanningMethod ScanningMethod { get; private set; }

            private byte[] SnippetBuffer;
            private int BufferedBytes;
            private int BufferOffset;

            private TimeSpan ScanPosition;
            private double ScanDuration;

            private readonly List<AudioAnchor> GeneratedAnchors = new();

            private bool Rewinding { get { return Mode == PlaybackState.Rewinding; } }
            private bool FastForwarding { get { return Mode == PlaybackState.FastForwarding; } }

            public PositionMappingProvider(WaveFile source)
            {
                WaveSource = source;
            }

            public void Reset()
            {
                Mode = PlaybackState.Playing;
                GeneratedAnchors.Clear();
            }

            /// <summary>
            /// Resets the scan to its starting point. The buffer is sized for a snippet at scan
            /// duration 0, which is the largest snippet for both methods here: linear is always 0.1
            /// s and dynamic shrinks over time.
            /// </summary>
            public void StartScanning(TimeSpan position, bool rewind, ScanningMethod method)
            {
                this.ScanningMethod = method;
                ScanPosition = ScanningStartPosition = position;
                ScanDuration = 0;
                GeneratedAnchors.Clear();
                Mode = rewind ? PlaybackState.Rewinding : PlaybackState.FastForwarding;

                var maxSnippetSize = GetSnippetSize(0, WaveFormat);
                if ((SnippetBuffer?.Length ?? -1) < maxSnippetSize)
                {
                    SnippetBuffer = new byte[maxSnippetSize];
                }
            }

            /// <summary>
            /// Leftover snippet bytes are drained first. Then snippets are added until count is
            /// filled or the scan reaches the start (rewind) or the end (fast forward). At the edge
            /// the read returns fewer bytes, and eventually 0.
            /// </summary>
            public int Read(byte[] buffer, int offset, int count)
            {
                if (Mode == PlaybackState.Playing)
                {
                    return WaveSource.Read(buffer, offset, count);
                }

                var result = 0;

                // First read anything that's still buffered
                if (BufferedBytes > 0)
                {
                    if (count <= BufferedBytes)
                    {
                        Array.Copy(SnippetBuffer, BufferOffset, buffer, offset, count);
                        BufferedBytes -= count;
                        BufferOffset += count;

                        return count;
                    }
                    else
                    {
                        Array.Copy(SnippetBuffer, BufferOffset, buffer, offset, BufferedBytes);
                        offset += result = BufferedBytes;
                        BufferedBytes = 0;
                    }
                }

                var waveFormat = WaveFormat;
                var lastPosition = WaveSource.TotalTime;

                while (result < count && (FastForwarding ? ScanPosition < lastPosition : ScanPosition > TimeSpan.Zero))
                {
                    TimeSpan newScanPosition;

                    // The more we scan, the larger a single read snippet becomes
                    int snippetSize = GetSnippetSize(ScanDuration, waveFormat);
                    double snippetDuration = (double)snippetSize / waveFormat.AverageBytesPerSecond;
                    double newScanDuration = ScanDuration + snippetDuration;

                    // When a step would cross the edge, the scan snaps to the edge, the method is
                    // inverted to find the scan time that reaches it, and the snippet shrinks to
                    // fit. Linear at 30, rewinding from 2 s: a 0.1 s step would reach -1 s, so the
                    // duration becomes 2/30 s and the snippet about 0.067 s.
                    void ConstrainScanning(TimeSpan finalScanningPosition, TimeSpan maxScanningDistance)
                    {
                        newScanPosition = finalScanningPosition;
                        newScanDuration = this.ScanningMethod.GetScanningDuration(maxScanningDistance.TotalSeconds, Rewinding);
                        snippetDuration = newScanDuration - ScanDuration;
                        snippetSize = this.ConvertToSnippetSize(snippetDuration, waveFormat);
                    }

                    var scanningDistance = SoundCore.TimeSpanFromSeconds(this.ScanningMethod.GetScanningDistance(newScanDuration, Rewinding));

                    if (Mode == PlaybackState.Rewinding)
                    {
                        newScanPosition = this.ScanningStartPosition - scanningDistance;

                        if (newScanPosition < default(TimeSpan))
                        {
                            ConstrainScanning(default, this.ScanningStartPosition);
                        }
                    }
                    else
                    {
                        newScanPosition = this.ScanningStartPosition + scanningDistance;

                        if (newScanPosition > lastPosition)
                        {
                            ConstrainScanning(lastPosition, lastPosition - this.ScanningStartPosition);
                        }
                    }


                    // Centres the snippet between the previous and the new scan positions. Linear
                    // from 60 s forward: the first step reaches 63 s, so the source is seeked to
                    // (60 + 63 - 0.1) / 2 = 61.45 s, and the 0.1 s snippet covers 61.45 to 61.55
                    // s.
                    this.WaveSource.CurrentTime = SoundCore.TimeSpanFromSeconds((((this.ScanPosition + newScanPosition).TotalSeconds) - (snippetDuration)) / 2);

                    // The offset is this snippet's first byte within the current read. The time is
                    // the source time of the snippet's start.
                    this.GeneratedAnchors.Add(new PositionAnchor(result, this.WaveSource.CurrentTime, this.WaveFormat.AverageBytesPerSecond, 1));

                    // Fill snippet buffer
                    int snippetCount = count - result;
                    // A snippet larger than the remaining space is read whole into SnippetBuffer.
                    // The part that fits is copied out and the rest stays buffered for the next
                    // call.
                    if (snippetCount < snippetSize)
                    {
                        this.WaveSource.Read(this.SnippetBuffer, 0, snippetSize);
                        Array.Copy(this.SnippetBuffer, 0, buffer, offset, snippetCount);

                        BufferedBytes = snippetSize - (BufferOffset = snippetCount);
                        result = count;
                    }
                    else
                    {
                        // Read snippet directly into the incoming buffer to save some performance
                        this.WaveSource.Read(buffer, offset, snippetSize);

                        result += snippetSize;
                        offset += snippetSize;
                    }

                    this.ScanDuration = newScanDuration;
                    this.ScanPosition = newScanPosition;
                }

                return result;
            }

            /// <summary>
            /// Playing mode produces no anchors, so the tracker keeps extrapolating from its last
            /// anchor.
            /// </summary>
            public IEnumerable<AudioAnchor> GetAnchors()
            {
                if (Mode == PlaybackState.Playing)
                {
                    return Array.Empty<AudioAnchor>();
                }

                var anchors = GeneratedAnchors.ToArray();
                GeneratedAnchors.Clear();

                return anchors;
            }

            private int GetSnippetSize(double scanDurationS, WaveFormat waveFormat)
            {
                return ConvertToSnippetSize(this.ScanningMethod.GetSnippetDuration(scanDurationS, Rewinding), waveFormat);
            }
            /// <summary>
            /// Rounds up to whole frames. 17641 bytes with a 4-byte frame become 17644, while 0.1 s
            /// at 176400 B/s gives 17640, which already fits.
            /// </summary>
            private int ConvertToSnippetSize(double snippetDurationS, WaveFormat waveFormat)
            {
                return AdjustSnippetSize((int)Math.Ceiling(snippetDurationS * waveFormat.AverageBytesPerSecond), waveFormat);
            }
            private int AdjustSnippetSize(int desiredSize, WaveFormat waveFormat)
            {
                var remainder = desiredSize % waveFormat.BlockAlign;
                return remainder <= 0 ? desiredSize : desiredSize + (waveFormat.BlockAlign - remainder);
            }
        }

        /// <summary>
        /// Each call hands over the anchors a stage produced since its previous call. Callers must
        /// drain them once per read so that offsets stay relative to that read.
        /// </summary>
        internal interface IAnchorProvider
        {
            IEnumerable<AudioAnchor> GetAnchors();
        }

        /// <summary>
        /// Three linked functions of elapsed scanning time: snippet length, source distance
        /// covered, and the inverse that turns a distance back into a scanning time.
        /// GetScanningDuration must undo GetScanningDistance so that clamping at the file edges
        /// lines up.
        /// </summary>
        internal abstract class ScanningMethod
        {
            public abstract double GetSnippetDuration(double scanningDurationS, bool rewinding);
            public abstract double GetScanningDistance(double scanningDurationS, bool rewinding);
            public abstract double GetScanningDuration(double scanningDistanceS, bool rewinding);
        }
        /// <summary>
        /// Covers Speed seconds of source per second of scanning, with constant 0.1 s snippets. At
        /// 30, 0.5 s of scanning moves 15 s.
        /// </summary>
        internal class LinearScanning : ScanningMethod
        {
            public double Speed { get; }

            public LinearScanning(double speed)
            {
                Speed = speed;
            }

            public override double GetSnippetDuration(double scanningDurationS, bool rewinding)
            {
                return 0.1;
            }
            public override double GetScanningDistance(double scanningDurationS, bool rewinding)
            {
                return this.Speed * scanningDurationS;
            }
            public override double GetScanningDuration(double scanningDistanceS, bool rewinding)
            {
                return scanningDistanceS / this.Speed;
            }
        }
        /// <summary>
        /// Distance is t(a·t + 2), so scanning starts at twice normal speed and accelerates.
        /// GetScanningDuration solves a·t² + 2t = d for the positive root, sqrt((d + 1/a)/a) - 1/a.
        /// The rate is floored at 1.2 and mapped to the coefficient a by a fixed quadratic.
        /// Snippets shrink as scanning goes on.
        /// </summary>
        internal class DynamicScanning : ScanningMethod
        {
            public double AccelerationRate { get; }

            private readonly double Acceleration;

            public DynamicScanning(double accelerationRate)
            {
                double dacr;
                AccelerationRate = dacr = Math.Max(accelerationRate, 1.2);
                Acceleration = dacr * (dacr * 0.00054422100000000005 + 0.018594644000000001) - 0.022764596000000001;
            }

            public override double GetSnippetDuration(double scanningDurationS, bool rewinding)
            {
                return 16 / (scanningDurationS + 1.1428571428571428) / 175.0 + 0.02;
            }
            public override double GetScanningDistance(double scanningDurationS, bool rewinding)
            {
                return scanningDurationS * (scanningDurationS * Acceleration + 2.0);
            }
            public override double GetScanningDuration(double scanningDistanceS, bool rewinding)
            {
                return Math.Sqrt((scanningDistanceS + 1.0 / Acceleration) / Acceleration) - 1.0 / Acceleration;
            }
        }
    }
}
