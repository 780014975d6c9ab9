using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

using NAudio.CoreAudioApi;
using NAudio.MediaFoundation;
using NAudio.Wave;

namespace RalviDor.SoundSystem {
    internal class RecordingChain : IDisposable {
        #region Variables

        #region Internal instance variables

        /// <summary>
        /// Gets if the recording chain is currently still being initialised
        /// </summary>
        public bool IsInitializing {get; private set;} = true;

        /// <summary>
        /// Gets the level of the last sample batch recorded into a file
        /// </summary>
        public sbyte CurrentVolumeLevel {get; private set;} = -100;

        #endregion

        #region Private instance variables

        /// <summary>The <see cref="MMDevice"/> used to record, chosen according to the <see cref="Device"/> property</summary>
        private readonly MMDevice MMDevice;
        /// <summary>The <see cref="WasapiCapture"/> used to record from <see cref="MMDevice"/></summary>
        private readonly WasapiCapture Recorder;
        /// <summary>Receives recorded sample data</summary>
        private BufferedWaveProvider RecorderBuffer;
        /// <summary>Runs the transfer of recorded data into <see cref="WaveFile"/></summary>
        private Dispatcher RecorderDispatch;
        /// <summary>Converts the sample data from <see cref="Recorder"/> to the format required to save the data into <see cref="WaveFile"/></summary>
        private MediaFoundationResampler RecorderConverter;
        /// <summary>Gets if any data has been converted and written into <see cref="RecorderConverter"/> and prepared for writing into <see cref="WaveFile"/></summary>
        private bool RecorderDataBuffered;
        /// <summary>The file used to save the audio that has been recorded so far</summary>
        private readonly WaveFile WaveFile;
        /// <summary>The state of the recorder exposed to external code</summary>
        private RecordingState ExternalState;
        /// <summary>Currently executing method to configure the recorder</summary>
        private Task Initialization;

        #endregion

        #endregion

        #region Event definitions

        /// <summary>Occurs when the state of the recorder has changed</summary>
        public event System.EventHandler<RecordingStateChangedEventArgs> RecordingStateChanged;

        #endregion

        /// <summary>
        /// Gets or sets the state of the recorder tracked by this instance
        /// </summary>
        public RecordingState State {
            get => ExternalState;
            set => SetState(value);
        }

        /// <summary>
        /// Gets or sets the point in the currently loaded file up to which recorded data has been set
        /// </summary>
        public System.TimeSpan Position {
            get => this.WaveFile?.CurrentTime ?? new System.TimeSpan();
            set => SetPosition(value);
        }

        /// <summary>
        /// Gets the audio source used for capturing.
        /// </summary>
        public AudioDevice Device {get;}

        /// <summary>
        /// Gets if sample buffering is event-driven instead of polled at fixed time intervals
        /// </summary>
        public bool UsingEventSync {get;}

        /// <summary>
        /// Gets the desired length of the sample buffer in milliseconds
        /// </summary>
        public int DesiredLatencyMS {get;}

        #region Public instance methods

        /// <summary>
        /// Initialises a recorder that writes into the specified wave file
        /// </summary>
        /// <param name="waveFile">The file into which recorded audio is written</param>
        /// <param name="device">The audio source to use</param>
        /// <param name="useEventSync">Passed on to configure the capturing buffer</param>
        /// <param name="latencyMS">The desired capturing latency</param>
        public RecordingChain(WaveFile waveFile,AudioDevice device,bool useEventSync,int latencyMS) {
            this.WaveFile = waveFile;
            this.UsingEventSync = useEventSync;
            this.DesiredLatencyMS = latencyMS;

            // The enumerator is only needed to look up the device; the MMDevice it returns is kept
            // and released in Dispose.
            using(var MMDevs=new MMDeviceEnumerator()) {
                // A device with an Id is used as given; without one, the default capture endpoint
                // for its role (or the console role when no device is passed) is resolved and a
                // new AudioDevice is built to describe it.
                if(device?.Id!=null)
                    this.MMDevice=MMDevs.GetDevice((this.Device=device).Id);
                else {
                    global::NAudio.CoreAudioApi.Role Role=device==null? global::NAudio.CoreAudioApi.Role.Console : AudioDevice.ConvertRole(device.DefaultFor);
                    this.MMDevice=MMDevs.GetDefaultAudioEndpoint(global::NAudio.CoreAudioApi.DataFlow.Capture,Role);
                    this.Device=new AudioDevice(null,AudioDevice.ConvertRole(Role),this.MMDevice.FriendlyName,Devices.GetWaveInProductName(this.MMDevice.ID));
                }

                this.Recorder=new WasapiCapture(this.MMDevice,this.UsingEventSync,this.DesiredLatencyMS);
                // Initialisation runs in the background, so the constructor returns before the
                // dispatcher exists; State and Position setters lock on this task until Init
                // finishes.
                this.Initialization=Task.Run(this.Init);
            }
        }

        /// <summary>
        /// Releases resources registered and still allocated by the recording chain.
        /// </summary>
        public void Dispose() {
            // Waiting first ensures Init is not still creating the converter or the dispatcher
            // thread while they are being released; any exception from Init is swallowed here.
            try { this.Initialization?.Wait(); }
            catch {}

            try { this.Recorder.Dispose(); }
            catch {}
            try { this.MMDevice.Dispose(); }
            catch {}
            // The converter is released on the dispatcher thread, after any flush already queued there.
            if(this.RecorderDispatch!=null)
                this.RecorderDispatch.BeginInvoke(() => { try { this.RecorderConverter?.Dispose(); } catch {} });
            else
                try { this.RecorderConverter?.Dispose(); }
                catch {}

            // The dispatcher thread is a background thread, so shutting it down asynchronously
            // does not keep the process alive.
            this.RecorderDispatch?.BeginInvokeShutdown(DispatcherPriority.Background);
        }

        /// <summary>
        /// Currently a no-op; callers may invoke it without effect.
        /// </summary>
        public void NotifyPlaying() {
        }

        #endregion

        #region Private instance methods

        // Creates objects needed by the instance in addition to the recording devices, and checks if state has to be changed accordingly
        private void Init() {
            // The finally clears IsInitializing even if setup throws, so later SetState calls do
            // not wait on the lock path forever.
            try {
                //Configure the recording chain
                this.Recorder.DataAvailable+=this.Recorder_DataAvailable;
                this.Recorder.RecordingStopped+=this.Recorder_RecordingStopped;
                this.RecorderBuffer=new BufferedWaveProvider(this.Recorder.WaveFormat){ReadFully=false};
                // The resampler reads from RecorderBuffer and converts from the capture format to
                // the file's format; it is created once and kept across restarts.
                this.RecorderConverter??=new MediaFoundationResampler(this.RecorderBuffer,this.WaveFile.WaveFormat);

                //Start the dispatcher used to transfer recorded data into the file
                using(ManualResetEventSlim DispatchReady=new ManualResetEventSlim()) {
                    // A dedicated thread owns the dispatcher so that all reads from the converter
                    // and writes into the file happen sequentially on one thread.
                    new Thread(() => {
                        this.RecorderDispatch=Dispatcher.CurrentDispatcher;

                        //Make sure the dispatcher is running before it's used next, since code dispatched via it won't run anyway if the dispatcher's thread is exited
                        DispatchReady.Set();

                        Dispatcher.Run();
                    }) {IsBackground=true}.Start();
                    // Blocks until RecorderDispatch is assigned, because DataAvailable would
                    // otherwise dereference a null dispatcher.
                    DispatchReady.Wait();
                }

                //Pick up the state to use after initialisation
                lock(this.Initialization) {
                    // Default means no state was requested during initialisation, so the chain
                    // simply starts as Stopped.
                    if(this.ExternalState==default(RecordingState))
                        this.ExternalState=RecordingState.Stopped;

                    //If the state set while initialising is different than originally requested to change to, use that state now
                    else if(this.ExternalState!=RecordingState.Stopped)
                        this.SetStateInternal(this.ExternalState);

                    // Cleared inside the lock so that a SetState racing with Init either records
                    // its request before this point or sees initialisation finished.
                    this.IsInitializing=false;
                }
            } finally {this.IsInitializing=false;}
        }

        #region Recording

        /// <summary>
        /// Receives recorded data from <see cref="Recorder"/> and adds it to <see cref="RecorderBuffer"/>; triggers transfer of the data to the <see cref="WaveFile"/>.
        /// </summary>
        private void Recorder_DataAvailable(object sender,WaveInEventArgs e) {
            // Zero-length capture buffers add nothing and would make the level calculation below
            // meaningless.
            if(0==e.BytesRecorded)
                return; //Discard empty buffers

            this.RecorderBuffer.AddSamples(e.Buffer,0,e.BytesRecorded);

            //Calculate the current loudness of the captured audio
            if(this.RecorderBuffer.WaveFormat.Encoding==WaveFormatEncoding.IeeeFloat && this.RecorderBuffer.WaveFormat.BitsPerSample==32 && e.BytesRecorded>=4) { //Ignore data with an unexpected format that may be sent while initialising
                double Total=0;
                float Highest=0;

                // Starts at the last whole 4-byte float and walks down; masking with ~3 aligns the
                // start, e.g. 10 bytes recorded gives start offset 4, reading samples at 4 and 0.
                for(int i=(e.BytesRecorded-4) & ~0b11;i>=0;i-=4) {
                    float Sample=System.Math.Abs(System.BitConverter.ToSingle(e.Buffer,i));
                    Total+=Sample;
                    if(Sample>Highest)
                        Highest=Sample;
                }

                // The clamp keeps the result within -100..0 so the cast to sbyte cannot overflow.
                if(Highest>1) //This should ideally not be possible
                    Highest=1;

                // Peak amplitude mapped to -100..0: silence gives -100, full scale gives 0, a peak
                // of 0.5 gives -50.
                this.CurrentVolumeLevel=(sbyte)(System.Math.Round(Highest*100f)-100);
            }

            //Convert data to the target file format and pass it on to the file
            this.RecorderDispatch.BeginInvoke(() => {
                //The converted audio chunk cannot be larger than the one that has triggered the transfer
                byte[] ForWaveFile=new byte[this.RecorderDataBuffered? (int)((long)e.BytesRecorded*this.RecorderConverter.WaveFormat.AverageBytesPerSecond / this.RecorderBuffer.WaveFormat.AverageBytesPerSecond) : this.RecorderConverter.WaveFormat.BlockAlign];

                // The first transfer reads only one block, presumably to let the resampler start;
                // later transfers size the buffer by the byte-rate ratio, e.g. 3840 bytes at
                // 384000 B/s into a 32000 B/s file gives 320 bytes.
                this.RecorderDataBuffered=true;
                // Rounding the count down to BlockAlign is required because WaveFile.Write throws
                // for partial blocks.
                int ForWaveFileSize=this.RecorderConverter.Read(ForWaveFile,0,ForWaveFile.Length-ForWaveFile.Length % this.RecorderConverter.WaveFormat.BlockAlign);
                if(ForWaveFileSize>0)
                    this.WaveFile.Write(ForWaveFile,0,ForWaveFileSize);
            });
        }

        /// <summary>
        /// Handles stopping of <see cref="Recorder"/>, and transfer of any audio data still buffered in it to the <see cref="WaveFile"/>.
        /// </summary>
        private void Recorder_RecordingStopped(object sender,StoppedEventArgs e) {
            //Read data that may have been left in the recorder buffer by the time it was stopped, up to two seconds of audio
            this.RecorderDispatch.BeginInvoke(() => {
                // Flushing is skipped when nothing was converted since the last stop, so repeated
                // stops do not read an empty resampler.
                if(this.RecorderDataBuffered) {
                    this.RecorderDataBuffered=false;

                    // Up to two seconds of file-format audio are drained; the buffer size is a
                    // multiple of BlockAlign because AverageBytesPerSecond is.
                    byte[] ForWaveFile=new byte[this.WaveFile.WaveFormat.AverageBytesPerSecond*2];
                    int ForWaveFileSize=this.RecorderConverter.Read(ForWaveFile,0,ForWaveFile.Length);

                    if(ForWaveFileSize>0)
                        this.WaveFile.Write(ForWaveFile,0,ForWaveFileSize);
                }
            });

            //Restart the recorder if there's a pending request
            if(this.ExternalState==RecordingState.Recording && e.Exception==null) {
                this.Recorder.StartRecording();
                return;
            }

            //Report the recorder being stopped
            var OldState=this.ExternalState;
            this.ExternalState=RecordingState.Stopped;
            // No event is raised for a stop that was already reported as Stopped unless it carries
            // an error.
            if(OldState!=RecordingState.Stopped || e.Exception!=null)
                this.RecordingStateChanged?.Invoke(this,new RecordingStateChangedEventArgs(OldState,RecordingState.Stopped,e.Exception));
        }

        /// <summary>
        /// Sets the state of the recorder, while accounting for initialisation pending
        /// </summary>
        private void SetState(RecordingState value) {
            //If not initialised, configure according to value and let initialisation pick up the change
            if(this.IsInitializing)
                lock(this.Initialization)
                    if(this.IsInitializing) {
                        // Stopped is stored as Initializing so that Init can tell an explicit
                        // request apart from the default value and still apply a Stop.
                        this.ExternalState=value==RecordingState.Stopped? RecordingState.Initializing : value;
                        return;
                    }

            //Make sure initialisation is complete before requesting a state change of the now-initialised recorder
            System.Threading.Interlocked.Exchange(ref this.Initialization,null)?.Wait();
            this.SetStateInternal(value);
        }

        /// <summary>
        /// Sets the state of the recorder
        /// </summary>
        private void SetStateInternal(RecordingState value) {
            switch(value) {
                // Initializing is treated like Stopped because SetState stores a Stop request
                // under that value while initialising.
                case RecordingState.Initializing: case RecordingState.Stopped: this.Stop(); break;
                case RecordingState.Recording: this.Record(); break;
                case RecordingState.Paused: this.Pause(); break;
                default: throw new System.NotImplementedException($"Unknown {nameof(RecordingState)} constant: {value}");
            }
        }

        private void Stop() {
            this.ExternalState=RecordingState.Stopped;
            // ExternalState is set before stopping so the RecordingStopped handler does not
            // restart capture and reports the transition from Stopped.
            this.Recorder.StopRecording();

            // -100 is the level for silence, shown while nothing is captured.
            this.CurrentVolumeLevel=-100;
        }
        private void Record() {
            this.ExternalState=RecordingState.Recording;
            // StartRecording is only called from the Stopped capture state, so repeated Record
            // requests while capturing do nothing.
            if(this.Recorder.CaptureState==CaptureState.Stopped)
                this.Recorder.StartRecording();
        }
        private void Pause() {
            // Pause is recorded as a distinct state, but capture itself is stopped the same way as
            // Stop.
            this.ExternalState=RecordingState.Paused;

            if(this.Recorder.CaptureState==CaptureState.Starting || this.Recorder.CaptureState==CaptureState.Capturing)
                this.Recorder.StopRecording();
        }

        private void SetPosition(System.TimeSpan value) {
            if(this.IsInitializing)
                lock(this.Initialization)
                    if(this.IsInitializing) {
                        // Position only touches the file, so the lock just serialises it with
                        // Init's state handoff.
                        this.WaveFile.CurrentTime=value;
                        return;
                    }

            this.WaveFile.CurrentTime=value;
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// Contains the information needed by handlers of a <see cref="RecordingChain"/>'s <see cref="RecordingChain.RecordingStateChanged"/> event.
    /// </summary>
    public class RecordingStateChangedEventArgs : System.EventArgs {
        /// <summary>The state of recording before the change event</summary>
        public RecordingState OldState {get;}

        /// <summary>The current state of recording</summary>
        public RecordingState NewState {get;}

        /// <summary>The exception that caused the recording to fail, or null if there was no error</summary>
        public System.Exception Exception {get;}

        /// <summary>
        /// Initialises a new <see cref="RecordingStateChangedEventArgs"/>.
        /// </summary>
        /// <param name="oldState">The state of recording before the change event</param>
        /// <param name="newState">The current state of recording</param>
        /// <param name="exception">The exception that caused the recording to fail, or null</param>
        public RecordingStateChangedEventArgs(RecordingState oldState,RecordingState newState,System.Exception exception) {
            // NewState is what the recorder reports after the change; RecordingChain always passes
            // Stopped here.
            this.OldState=oldState;
            this.NewState=newState;
            this.Exception=exception;
        }
    }
}
