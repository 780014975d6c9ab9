using System;
using System.Linq;
using ValreRia.Core.Device;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Threading;

namespace RalviDor
{
    /// <summary>
    /// Base class of all device adapters
    /// </summary>
    abstract class DeviceAdapter
    {
        #region Properties

        public EnumDevices DeviceId;

        #endregion

        #region Methods

        public abstract void ProcessMessageEvent(DNDeviceMessageID messageId);

        internal abstract void SetLEDLight(ExtLedType lampNr, ExtLed state, ExtLightCmd cmd = ExtLightCmd.NoCmd);

        #endregion

        #region Constructor

        /// <summary>
        /// Ctor of class <see cref="DeviceAdapter"/>.
        /// </summary>
        protected DeviceAdapter()
        {
        }

        #endregion
    }

    /// <summary>
    /// Base class of all device adapters for ValreRia discretionary LED controls.
    /// </summary>
    abstract class ValreRiaDeviceAdapter : DeviceAdapter, IDisposable
    {
        #region Properties

        readonly DNFrameworkDevice FrameworkDevice;
        /// <summary>
        /// The LED controller being in charge.
        /// </summary>
        public ILEDDevice LEDController => FrameworkDevice.Device.LEDController;

        /// <summary>
        /// The synchronization context of the multihreading the device
        /// has been created with.
        /// 
        /// This "WM-thread" is the UI-thread if the client has been build as a managed
        /// WPF GUI application.
        /// </summary>
        readonly SynchronizationContext SyncContext;

        /// <summary>
        /// The windows handle of the application's window receiving the device
        /// messages.
        /// </summary>
        readonly IntPtr MessageHwnd;

        /// <summary>
        /// The <see cref="Dispatcher"/> of the thread created in <see cref="InitValreRiaDispatch"/>
        /// to set LED lights via discretionary LED controls.
        /// 
        /// This dispatcher is needed to set LEDs independently from a slow-down of the WM-thread
        /// (see <see cref="SyncContext"/>, esp. if it is the WPF UI-thread).
        /// </summary>
        Dispatcher ValreRiaDispatch;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a <see cref="ValreRiaDeviceAdapter"/> object for the ValreRia device controlling the
        /// recording LED specified by the parameter.
        /// </summary>
        /// <param name="frameworkDevice">
        /// The <see cref="DNFrameworkDevice"/> being part of both the ValreRia device configuration and the running TalneVan.
        /// </param>
        /// <param name="messageHwnd">
        /// The window handle of the window receiving the device messages form the used device.
        /// </param>
        public static ValreRiaDeviceAdapter Create(DNFrameworkDevice frameworkDevice, IntPtr messageHwnd)
        {
            // The adapter is chosen by the device model. Models not listed get a
            // PlainDeviceAdapter. A model listed twice would be a compile error in a switch
            // expression, so each model maps to exactly one adapter.
            return frameworkDevice.Device.UsedDevice switch
            {
                // Remote-controls.
                EnumDevices.CordEx => new SlideSwitchSPAdapter_CordEx(frameworkDevice, messageHwnd),
                EnumDevices.Grundig => new SlideSwitchSPAdapter_Grundig(frameworkDevice, messageHwnd, true),
                EnumDevices.GrundigCS1A or EnumDevices.GrundigCS2A => new SlideSwitchSPAdapter_Grundig(frameworkDevice, messageHwnd, false),
                EnumDevices.ZentevikSonicMic2 => new SlideSwitchSPAdapter_SonicMic2(frameworkDevice, messageHwnd),
                EnumDevices.ZentevikSonicMic2Air => new SlideSwitchRSPAdapter_SonicMic2(frameworkDevice, messageHwnd),
                EnumDevices.OlympusDSS or EnumDevices.OlympusDSS3 or EnumDevices.OlympusDSS4 => new SlideSwitchRSPAdapter_OlympusDR(frameworkDevice, messageHwnd),
                EnumDevices.Olympus400 or EnumDevices.Olympus700 or EnumDevices.Olympus800 or EnumDevices.Olympus900 or EnumDevices.Olympus1000 => new SlideSwitchRSPAdapter_OlympusDS(frameworkDevice, messageHwnd),
                EnumDevices.OlympusRM => new SlideSwitchRSPAdapter_OlympusRM(frameworkDevice, messageHwnd),
                EnumDevices.ZentevikDPM7200 or EnumDevices.ZentevikDPM8200 or EnumDevices.ZentevikDPM8500 or EnumDevices.ZentevikDPM8500v2 => new SlideSwitchRSPAdapter_ZentevikDPM(frameworkDevice, messageHwnd),
                EnumDevices.ZentevikDPM8200LSLAN or EnumDevices.ZentevikDPM8200USBLAN => new SlideSwitchPSAdapter_ZentevikDPM8200(frameworkDevice, messageHwnd),
                EnumDevices.ZentevikSMPocket7800 or EnumDevices.ZentevikSMPocketLFH5274_53 or EnumDevices.ZentevikSMPocket7600 or EnumDevices.Zentevik7500 or EnumDevices.ZentevikSMProUSB or EnumDevices.ZentevikSMPocketLFH5271_51 => new SlideSwitchRSPAdapter_ZentevikSM(frameworkDevice, messageHwnd),
                EnumDevices.ZentevikSM3220 => new SlideSwitchPSAdapter_ZentevikSM3220(frameworkDevice, messageHwnd),
                EnumDevices.ZentevikSM3500LAN => new SlideSwitchPSAdapter_ZentevikSM3520(frameworkDevice, messageHwnd),
                EnumDevices.ZentevikSMAir3010 => new SlideSwitchRSPAdapter_ZentevikSMAir3010(frameworkDevice, messageHwnd),
                EnumDevices.ZentevikSMAir3500 => new SlideSwitchPSAdapter_ZentevikSMAir3020(frameworkDevice, messageHwnd),
                EnumDevices.ZentevikSMAir4010 => new SlideSwitchRSPAdapter_ZentevikSMAir4010(frameworkDevice, messageHwnd),
                // Footswitches.
                EnumDevices.FootswitchIII or EnumDevices.FootswitchIV or EnumDevices.FootswitchIVusb or EnumDevices.FootswitchMaster or
                EnumDevices.Zentevik9550USB or EnumDevices.Zentevik9600 or EnumDevices.Zentevik9600USB_AUS or EnumDevices.Zentevik9600HID or
                EnumDevices.Olympus2000 or EnumDevices.Olympus2300 or EnumDevices.ZentevikSpeechMic or
                EnumDevices.Zentevik9600HMR or EnumDevices.ZentevikLFH2310 or EnumDevices.ZentevikLFH2320 or EnumDevices.ZentevikLFH2330 or
                EnumDevices.ZentevikSpeechMicSMP4000 or EnumDevices.ZentevikSDM7500 or EnumDevices.ZentevikSpeechMobileSMP4010 or
                EnumDevices.CylemiaFS1303 => new FootswitchAdapter(frameworkDevice, messageHwnd),
                // Other.
                _ => new PlainDeviceAdapter(frameworkDevice, messageHwnd)
            };
        }

        public ValreRiaDeviceAdapter(DNFrameworkDevice frameworkDevice, IntPtr messageHwnd)
        {
            // DeviceId must be set before any SetLEDLight call, because LED handling branches on
            // it.
            DeviceId = frameworkDevice.Device.UsedDevice;
            FrameworkDevice = frameworkDevice;
            SyncContext = frameworkDevice.SyncContext;
            MessageHwnd = messageHwnd;

            // Runs last, so every field is assigned before the LED thread can run queued work.
            InitValreRiaDispatch();
        }

        /// <summary>
        /// Initializes the thread to set LED lights via discretionary LED controls.
        /// </summary>
        void InitValreRiaDispatch()
        {
            // Don't miss the moment the Dispatcher of the created thread is assigned to its target variable to prevent from writing LEDs from different threads.
            using var dispatchReady = new ManualResetEventSlim();

            // The thread only exists to run a dispatcher loop. It captures its own Dispatcher
            // before signalling, so once Wait returns, ValreRiaDispatch is never null. Being a
            // background thread, it does not keep the process alive if Dispose is never called.
            new Thread(() => {
                ValreRiaDispatch = Dispatcher.CurrentDispatcher;
                dispatchReady.Set();
                Dispatcher.Run();
            }) { Name = "DNFrameworkDeviceValreRiaThread", IsBackground = true }.Start();
            // Blocks the constructor until the LED thread has published its Dispatcher. Without
            // this, an early SetLEDState call could find ValreRiaDispatch still null. The event is
            // disposed on return, which is safe because the thread sets it before it is released.
            dispatchReady.Wait();
        }

        #endregion

        #region LED control

        /// <summary>
        /// Sets the specified lamp of the used device to the specified state.
        /// </summary>
        /// <param name="lampNr">The lamp to set.</param>
        /// <param name="state">The state to set the lamp to.</param>
        /// <param name="cmd">The light command.</param>
        internal override void SetLEDLight(ExtLedType lampNr, ExtLed state, ExtLightCmd cmd = ExtLightCmd.NoCmd)
        {
            // Devices without an LED controller ignore all lamp requests.
            if (LEDController == null)
            {
                return;
            }
            switch (DeviceId)
            {
                case EnumDevices.CordEx:
                case EnumDevices.ZentevikSonicMic2:
                case EnumDevices.ZentevikSonicMic2Air:
                    // For these devices, only the default ExtLed value is handled, by switching
                    // all LEDs off. Any other state falls through to the end without setting a
                    // light.
                    if (state == default(ExtLed))
                    {
                        LEDController?.SetLEDStateEx(EnumLEDColor.All, EnumLEDMode.Off);
                        return;
                    }
                    break;
                case EnumDevices.Grundig:
                case EnumDevices.GrundigDigtaSonic:
                    // A null default color means only the record and insert/overwrite lamps can be
                    // set on these devices.
                    SetLEDStateEx(lampNr, EnumLEDColor.Red, EnumLEDColor.Orange, null, state, EnumLEDMode.BlinkFast, null, cmd, 0);
                    return;
                case EnumDevices.GrundigCS1A:
                case EnumDevices.GrundigCS2A:
                case EnumDevices.OlympusDSS:
                case EnumDevices.OlympusDSS3:
                case EnumDevices.OlympusDSS4:
                    SetLEDStateEx(lampNr, EnumLEDColor.Red, EnumLEDColor.Orange, EnumLEDColor.Red, state, EnumLEDMode.BlinkFast, EnumLEDMode.Off, cmd, 0);
                    return;
                case EnumDevices.OlympusRM4015:
                    SetLEDStateEx(lampNr, EnumLEDColor.Red, EnumLEDColor.Orange, EnumLEDColor.Green, state, EnumLEDMode.Off, EnumLEDMode.Off, cmd, 0);
                    return;
                case EnumDevices.OlympusRM4000:
                case EnumDevices.OlympusRM:
                case EnumDevices.OlympusRM4010:
                    SetLEDStateEx(lampNr, EnumLEDColor.Red, EnumLEDColor.Green, EnumLEDColor.Red, state, EnumLEDMode.BlinkFast, EnumLEDMode.Off, cmd, 0);
                    return;
                case EnumDevices.ZentevikDPM7200:
                case EnumDevices.ZentevikDPM8200:
                case EnumDevices.ZentevikDPM8500:
                case EnumDevices.ZentevikDPM8200LSLAN:
                case EnumDevices.ZentevikDPM8200USBLAN:
                case EnumDevices.ZentevikDPM8500v2:
                    SetLEDStateEx(lampNr, EnumLEDColor.Red, EnumLEDColor.Green, EnumLEDColor.Red, state, EnumLEDMode.BlinkSlow, EnumLEDMode.OnStatic, cmd, 0);
                    return;
                case EnumDevices.ZentevikSpeechMikeIII:
                case EnumDevices.ZentevikSpeechMikeIIIPro:
                case EnumDevices.ZentevikSMPocket7800:
                case EnumDevices.ZentevikSM3220:
                case EnumDevices.ZentevikSMPocketLFH5274_53:
                case EnumDevices.ZentevikSMPocket:
                case EnumDevices.ZentevikSMPocket7600:
                case EnumDevices.Zentevik7500:
                case EnumDevices.ZentevikSM3500LAN:
                case EnumDevices.ZentevikSMPremium:
                case EnumDevices.ZentevikSMProUSB:
                case EnumDevices.ZentevikSMPremiumTouch:
                case EnumDevices.ZentevikSMPremiumAir:
                case EnumDevices.ZentevikSMPocketLFH5271_51:
                    // The LED list is ignored for the record and insert/overwrite lamps, which get
                    // fixed LED numbers in the overload called here.
                    SetLEDStateEx(lampNr, EnumLEDColor.Red, EnumLEDColor.Orange, EnumLEDColor.Green, new byte[] { 0, 1 }, state, EnumLEDMode.BlinkSlow, EnumLEDMode.Off, cmd, false);
                    return;
                case EnumDevices.ZentevikSMAir3000:
                case EnumDevices.ZentevikSMAir3500:
                case EnumDevices.ZentevikSMAir3010:
                    // These devices drive a single LED, number 1, for every lamp type.
                    SetLEDStateEx(lampNr, EnumLEDColor.Red, EnumLEDColor.Orange, EnumLEDColor.Green, state, EnumLEDMode.BlinkSlow, EnumLEDMode.Off, cmd, 1);
                    return;
                case EnumDevices.ZentevikSMAir4000:
                case EnumDevices.ZentevikSMAir4010:
                    // With excludeLED0 set, the record lamp drives only LED 1 on these devices.
                    SetLEDStateEx(lampNr, EnumLEDColor.Red, EnumLEDColor.Orange, EnumLEDColor.Orange, new byte[] { 1, 2 }, state, EnumLEDMode.BlinkFast, EnumLEDMode.Off, cmd, true);
                    return;
                default:
                    // Unknown devices are only logged; no LED is touched.
                    if (Logging.Log(Logging.Level.Diagnostic, Logging.Topic.Info))
                    {
                        Logging.Log($"{nameof(ValreRiaDeviceAdapter)}.{nameof(SetLEDLight)}({lampNr}, {state}, {cmd}): Led control not implemented for used device {DeviceId}.");
                    }
                    break;
            }
        }

        #endregion

        #region Message event handling

        /// <summary>
        /// Sends the passed <see cref="DNDeviceMessageID"/> as remote-control event messages
        /// to the Windows user interface if its value is not <see cref="DNDeviceMessageID.None"/>.
        /// 
        /// The Windows user interface is typically implemented in WM-thread using the passed
        /// window handle in the <see cref="SendMessage(IntPtr, uint, IntPtr, string)"/> method.
        /// </summary>
        /// <param name="messageId">
        /// The remote-control event message to be sent.
        /// </param>
        /// <param name="SendNone">
        /// If true NONE-eventes will be sent too (is not the case by default).
        /// </param>
        protected void SendFilteredMessageEvent(DNDeviceMessageID messageId, bool SendNone = false)
        {
            // None is dropped unless SendNone is true, in which case the text "NONE" is sent.
            if ((messageId != DNDeviceMessageID.None) || SendNone)
            {
                SendMessageEvent(messageId);
            }
        }

        /// <summary>
        /// Sends the passed <see cref="DNDeviceMessageID"/> as remote-control event message
        /// to the Windows user interface.
        /// 
        /// The Windows user interface is typically implemented in WM-thread using the passed
        /// window handle in the <see cref="SendMessage(IntPtr, uint, IntPtr, string)"/> method.
        /// </summary>
        /// <param name="messageId">
        /// The remote-control event message to be sent.
        /// </param>
        protected void SendMessageEvent(DNDeviceMessageID messageId, string keyState = null)
        {
            if (Logging.Log(Logging.Level.Detailed, Logging.Topic.Info))
            {
                Logging.Log($"{nameof(ValreRiaDeviceAdapter)}.{nameof(SendMessageEvent)}({messageId})");
            }
            string messageText = MessageTextOf(messageId);
            // A key state is appended after a single space, for example "FS-PLAY-ON" with "1"
            // gives "FS-PLAY-ON 1".
            if (!String.IsNullOrEmpty(keyState))
            {
                messageText += (" " + keyState);
            }
            if (messageText != null)
            {
                // Message sending uses the same "3" switch as SynchronizeWithValreRia. It is
                // passed explicitly as !asynchronously so the log text and the actual dispatch
                // path always agree.
                bool asynchronously = ValreRiaIni.DNFrameworkDevices_Value != "3";
                if (Logging.Log(Logging.Level.Diagnostic, Logging.Topic.Info))
                {
                    Logging.Log($"ValreRiaDeviceAdapter.SendMessageEvent: Sending \"{messageText}\" to hWnd 0x{MessageHwnd.ToString("X" + (IntPtr.Size * 2))} {(asynchronously ? "a" : "")}synchronously from {(SyncContext == null ? (asynchronously ? "any" : "current") : "UI")} thread.");
                }
                // Even when it is queued on the LED thread, the WM_SETTEXT itself is marshalled to
                // SyncContext by ExecuteInValreRia. So the window still receives it on its own
                // thread, and the LED thread waits for it there.
                SynchronizeWithValreRia(() => {
                    ExecuteInValreRia(() => SendMessage(MessageHwnd, WM_SETTEXT, IntPtr.Zero, messageText));
                    if (Logging.Log(Logging.Level.Diagnostic, Logging.Topic.Info))
                    {
                        Logging.Log($"ValreRiaDeviceAdapter.SendMessageEvent: \"{messageText}\" {(asynchronously ? "a" : "")}synchronously sent.");
                    }
                }, !asynchronously);
            }
        }

        /// <summary>
        /// Catches all <see cref="Exception"/>s occurred on LED control through a ValreRia LED device
        /// regardless of whether the exception is in fact a <see cref="DNException"/>.
        /// </summary>
        /// <param name="action"></param>
        protected void CatchSetLEDsException(Action action)
        {
            try
            {
                action.Invoke();
            }
            catch (Exception exc)
            {
                Logging.Log(Logging.Level.Exceptions, Logging.Topic.Error, $"{nameof(ValreRiaDeviceAdapter)}.{nameof(CatchSetLEDsException)}: {exc}");
                // Only with the setting value "5" are LED exceptions swallowed after logging.
                // Otherwise they are rethrown on whichever thread runs the action.
                if (ValreRiaIni.DNFrameworkDevices_Value != "5")
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Clears all LEDs on the device.
        /// </summary>
        protected void CleanupAllLED()
        {
            SynchronizeWithValreRia(() => {
                // LEDController is read when the queued action runs, not when it is queued.
                CatchSetLEDsException(() => LEDController?.CleanupAllLED());
            });
        }

        /// <summary>
        /// Atomically changes the state of all lights on the device.
        /// </summary>
        /// <param name="LEDStatus">The <see cref="EnumLEDStatus"/> to change the LEDs to.</param>
        protected void SetLEDState(EnumLEDStatus LEDStatus)
        {
            SynchronizeWithValreRia(() => {
                CatchSetLEDsException(() => LEDController?.SetLEDState(LEDStatus));
            });
        }

        /// <summary>
        /// Sets LED in the specified state.
        /// </summary>
        /// <param name="LEDNr">The number of the LED.</param>
        /// <param name="Color">The color of the LED.</param>
        /// <param name="Mode">The state of the LED.</param>
        protected void SetLEDStateEx(byte LEDNr, EnumLEDColor Color, EnumLEDMode Mode)
        {
            SynchronizeWithValreRia(() => {
                CatchSetLEDsException(() => LEDController?.SetLEDStateEx(LEDNr, Color, Mode));
            });
        }

        /// <summary>
        /// Sets all LEDs in the specified state.
        /// </summary>
        /// <param name="Color">The color of the LED.</param>
        /// <param name="Mode">The state of the LED.</param>
        protected void SetLEDStateEx(EnumLEDColor Color, EnumLEDMode Mode)
        {
            SynchronizeWithValreRia(() => {
                CatchSetLEDsException(() => LEDController?.SetLEDStateEx(Color, Mode));
            });
        }

        /// <summary>
        /// Sets LED in the specified state.
        /// </summary>
        /// <param name="LEDNr">The number of the LED.</param>
        /// <param name="Mode">The state of the LED.</param>
        protected void SetLEDStateEx(byte LEDNr, EnumLEDMode Mode)
        {
            SynchronizeWithValreRia(() => {
                CatchSetLEDsException(() => LEDController?.SetLEDStateEx(LEDNr, Mode));
            });
        }

        /// <summary>
        /// Executes the passed action either directly or asynchronously on the LED thread.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="synchronously"></param>
        protected void SynchronizeWithValreRia(Action action, bool? synchronously = null)
        {
            // With no explicit choice, the setting value "3" makes every call run directly on the
            // caller's thread. Any other value queues the action on the LED thread, in the order
            // BeginInvoke was called.
            if ((synchronously ?? (ValreRiaIni.DNFrameworkDevices_Value == "3")))
            {
                action.Invoke();
            }
            else
            {
                // Fire-and-forget: exceptions thrown here surface on the LED thread's dispatcher,
                // not at the caller. After Dispose has set ValreRiaDispatch to null, this line
                // throws a NullReferenceException.
                ValreRiaDispatch.BeginInvoke(action);
            }
        }

        /// <summary>
        /// Invokes the passed action using the client-provided application's thread.
        /// 
        /// This synchronization method is useful when calling methods that must be executed in the WM thread.
        /// </summary>
        /// <param name="action">
        /// The method call sequence to be executed synchronously in the WM thread.
        /// </param>
        protected void ExecuteInValreRia(Action action)
        {
            if (SyncContext == null)
            {
                action.Invoke();
            }
            else
            {
                // Send is synchronous, so the caller blocks until the WM thread has processed the
                // message. If the WM thread is busy, the LED thread stalls with it, along with any
                // LED updates queued behind it.
                SyncContext.Send((object state) => action.Invoke(), null);
            }
        }

        private void SetLEDStateEx(ExtLedType lampNr, EnumLEDColor recordColor, EnumLEDColor insOvwrColor, EnumLEDColor? defaultColor,
            ExtLed state, EnumLEDMode standbyMode, EnumLEDMode? defaultMode, ExtLightCmd cmd = ExtLightCmd.NoCmd, byte ledNr = 0)
        {
            // The lamp type picks the color; any other lamp type falls back to defaultColor. A
            // null color means this lamp has no LED on the device, and the call does nothing.
            if ((defaultColor = lampNr switch { ExtLedType.RecordLamp => recordColor, ExtLedType.InsOvwrLamp => insOvwrColor, _ => defaultColor }) == null)
            {
                return;
            }
            // On and Off map directly, and Standby uses the per-device standbyMode. Any other
            // state falls back to defaultMode, and null skips the call.
            if ((defaultMode = state switch { ExtLed.On => EnumLEDMode.OnStatic, ExtLed.Off => EnumLEDMode.Off, ExtLed.Standby => standbyMode, _ => defaultMode }) == null)
            {
                return;
            }

            if (Logging.Log(Logging.Level.Diagnostic, Logging.Topic.Info))
            {
                Logging.Log($"{nameof(ValreRiaDeviceAdapter)}({DeviceId}).{nameof(SetLEDStateEx)}({lampNr}, {state}, {cmd}): Calling {nameof(LEDController.SetLEDStateEx)}({ledNr}, {defaultColor}, {defaultMode}).");
            }
            // This call runs on the caller's thread, not through SynchronizeWithValreRia or
            // CatchSetLEDsException. Exceptions therefore reach the caller unfiltered.
            LEDController?.SetLEDStateEx(ledNr, defaultColor.Value, defaultMode.Value);
        }

        private void SetLEDStateEx(ExtLedType lampNr, EnumLEDColor recordColor, EnumLEDColor insOvwrColor, EnumLEDColor? defaultColor,
            byte[] defaultLEDNumbers, ExtLed state, EnumLEDMode standbyMode, EnumLEDMode? defaultMode, ExtLightCmd cmd = ExtLightCmd.NoCmd,
            bool excludeLED0 = false)
        {
            // No LED color for any lamp type means no LED to set.
            if ((defaultColor = lampNr switch { ExtLedType.RecordLamp => recordColor, ExtLedType.InsOvwrLamp => insOvwrColor, _ => defaultColor }) == null)
            {
                return;
            }
            // No LED numbers for any lamp type means no LED to set.
            if ((defaultLEDNumbers = lampNr switch { ExtLedType.RecordLamp => excludeLED0 ? new byte[] {1} : [0, 1], ExtLedType.InsOvwrLamp => [2, 1], _ => defaultLEDNumbers }) == null || defaultLEDNumbers.Length == 0)
            {
                return;
            }
            if ((defaultMode = state switch { ExtLed.On => EnumLEDMode.OnStatic, ExtLed.Off => EnumLEDMode.Off, ExtLed.Standby => standbyMode, _ => defaultMode }) == null)
            {
                return;
            }

            // Set all LEDs.
            foreach (var ledNr in defaultLEDNumbers)
            {
                if (Logging.Log(Logging.Level.Diagnostic, Logging.Topic.Info))
                {
                    Logging.Log($"{nameof(ValreRiaDeviceAdapter)}({DeviceId}).{nameof(SetLEDLight)}({lampNr}, {state}, {cmd}): Calling {nameof(LEDController.SetLEDStateEx)}({ledNr}, {defaultColor}, {defaultMode}).");
                }
                LEDController?.SetLEDStateEx(ledNr, defaultColor.Value, defaultMode.Value);
            }
            if (Logging.Log(Logging.Level.Diagnostic, Logging.Topic.Info))
            {
                Logging.Log($"{nameof(ValreRiaDeviceAdapter)}({DeviceId}).{nameof(SetLEDLight)}({lampNr}, {state}, {cmd}): {nameof(LEDController.SetLEDStateEx)} calls done.");
            }
        }

        string MessageTextOf(DNDeviceMessageID messageId)
        {
            switch (messageId)
            {
                case DNDeviceMessageID.None:
                case DNDeviceMessageID.Play:
                case DNDeviceMessageID.Stop:
                case DNDeviceMessageID.Forward:
                case DNDeviceMessageID.Rewind:
                case DNDeviceMessageID.Record:
                case DNDeviceMessageID.Pause:
                case DNDeviceMessageID.EOL:
                case DNDeviceMessageID.Cue:
                case DNDeviceMessageID.Review:
                case DNDeviceMessageID.Delete:
                case DNDeviceMessageID.VolumeUp:
                case DNDeviceMessageID.VolumeDown:
                case DNDeviceMessageID.RecordLED_On:
                case DNDeviceMessageID.RecordLED_Off:
                case DNDeviceMessageID.Skip_Forward:
                case DNDeviceMessageID.Skip_Backward:
                case DNDeviceMessageID.Menu:
                case DNDeviceMessageID.OK:
                    // The enum name is sent upper-cased, with underscores turned into hyphens. For
                    // example, RecordLED_On becomes "RECORDLED-ON" and Skip_Forward becomes
                    // "SKIP-FORWARD". Renaming these enum members changes the text the window
                    // receives.
                    return messageId.ToString().ToUpperInvariant().Replace('_', '-');
                case DNDeviceMessageID.InsMode:
                    return "INS/OVWR-ON";
                case DNDeviceMessageID.OvwMode:
                    return "INS/OVWR-OFF";
                default:
                    // The button events of the adapters (FS_PLAY_on, USB_BUTTON_REC, PLAYTOGGLE ...)
                    // are named the same way, e.g. "FS-PLAY-ON".
                    return messageId.ToString().ToUpperInvariant().Replace('_', '-');
            }
        }

        #endregion

        #region Cleanup

        /// <summary>
        /// Dispose only stops the LED thread's loop. With priority Send, the shutdown runs before
        /// LED actions that are already queued, so those actions may never run. Calls made after
        /// Dispose fail when they try to queue on the LED thread.
        /// </summary>
        public void Dispose()
        {
            Dispatcher dispatch = ValreRiaDispatch;
            // Clearing the field first means a second Dispose finds null and does nothing.
            ValreRiaDispatch = null;
            dispatch?.BeginInvokeShutdown(DispatcherPriority.Send);
        }

        #endregion

        #region WinAPI Interop

        /// <summary>
        /// With WM_SETTEXT the text travels in lParam. The Ansi marshalling turns the managed
        /// string into an ANSI string, so characters outside the ANSI code page can be changed.
        /// </summary>
        const uint WM_SETTEXT = 0x000C;
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Ansi)]
        static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, string lParam);

        #endregion
    }
}
