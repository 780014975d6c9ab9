/*
 * Exposes a DPM barcode control to COM clients as a class whose events report device connection,
 * readiness, scans and errors. The constructor creates the control and hooks its events.
 * Initialize must run before scans arrive: it starts the control, takes the device at index 0, and
 * switches it to event-driven barcode delivery. Each control handler drops the device id and
 * raises the matching public event only when a subscriber exists. The finalizer deinitializes the
 * control.
 */
using System;
using System.Runtime.InteropServices;

namespace RalviDor
{
    /// <summary>
    /// COM visible .NET class DPMBarcodeScan
    /// </summary>
    [Guid("0C606259-07E1-42A5-A49D-A0AB63487307")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ComSourceInterfaces(typeof(IDPMBarcodeScanEvents))]
    public class DPMBarcodeScan : IDPMBarcodeScan 
    {
        #region "delegate declarations"

        /// <summary>
        /// These signatures are what COM clients receive through IDPMBarcodeScanEvents, so none of
        /// them carries the control's device id.
        /// </summary>
        [ComVisible(true)]
        public delegate void DeviceBarcodeScannedEventHandler(string BarcodeString);
        [ComVisible(true)]
        public delegate void DeviceEventErrorEventHandler(int ErrorCode);
        [ComVisible(true)]
        public delegate void DeviceReadyEventHandler();
        [ComVisible(true)]
        public delegate void DeviceConnectedEventHandler();
        [ComVisible(true)]
        public delegate void DeviceDisconnectedEventHandler();

        #endregion

        #region "global variables"
        
        /// <summary>
        /// Created once in the constructor and shared by both Initialize paths and the finalizer.
        /// </summary>
        private PIA.DpmCtrlLib.DPMControl _DPMControl;

        /// <summary>
        /// Set by Initialize to the control's first device and null before that.
        /// </summary>
        private PIA.DpmCtrlLib.IDPMDevice _IDPMDevice;

        /// <summary>
        /// Holds the settings read from the device, which are changed and then assigned back.
        /// </summary>
        private PIA.DpmCtrlLib.IDPMDeviceSettings _IDPMDeviceSettings;
        #endregion

        #region "public events"

        public event DeviceConnectedEventHandler DeviceConnected;

        public event DeviceDisconnectedEventHandler DeviceDisconnected;

        public event DeviceReadyEventHandler DeviceReady;

        public event DeviceBarcodeScannedEventHandler DeviceBarcodeScanned;

        public event DeviceEventErrorEventHandler DeviceEventError;

        #endregion

        #region "constructor"
        /// <summary>
        /// Creates the DPM control and subscribes to its events. Without the control (not installed)
        /// Initialize throws.
        /// </summary>
        public DPMBarcodeScan()
        {
            try
            {
                _DPMControl = new PIA.DpmCtrlLib.DPMControl();
                _DPMControl.DPMEventDeviceConnected += _DPMControl_DPMEventDeviceConnected;
                _DPMControl.DPMEventDeviceDisconnected += _DPMControl_DPMEventDeviceDisconnected;
                _DPMControl.DPMEventDeviceReady += _DPMControl_DPMEventDeviceReady;
                _DPMControl.DPMEventBarcodeStringScanned += _DPMControl_DPMEventBarcodeStringScanned;
                _DPMControl.DPMEventError += _DPMControl_DPMEventError;
            }
            catch
            {

            }
        }
        #endregion

        #region "destructor"
        /// <summary>
        /// The finalizer runs on the garbage collector's thread, and an exception escaping a
        /// finalizer ends the process, so failures from Deinitialize are caught here.
        /// </summary>
        ~DPMBarcodeScan()
        {
            try
            {
                _DPMControl.Deinitialize();
            }
            catch
            {
                
            }
        }
        #endregion

        #region "public methods"

        /// <summary>
        /// This is reached when a COM client calls through the IDPMBarcodeScan interface, and it
        /// performs the same steps as the public Initialize.
        /// </summary>
        void IDPMBarcodeScan.Initialize()
        {
            try
            {
                _DPMControl.Initialize(false);

                // Only the device at index 0 is used, so any further devices never produce events
                // here.
                _IDPMDevice = _DPMControl[0];

                _IDPMDeviceSettings = _IDPMDevice.DeviceSettings;
                // Event mode makes scans arrive through DPMEventBarcodeStringScanned, which feeds
                // DeviceBarcodeScanned.
                _IDPMDeviceSettings.BarcodeMode = PIA.DpmCtrlLib.dpmBarcodeMode.dpmBarcodeEvent;
                // The settings are assigned back so that the device receives the changed mode.
                _IDPMDevice.DeviceSettings = _IDPMDeviceSettings;
            }
            catch
            {
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }
        #endregion

        #region "public methods"

        /// <summary>
        /// This serves .NET callers that hold the class type directly rather than the interface.
        /// </summary>
        public void Initialize()
        {
            try
            {
                _DPMControl.Initialize(false);

                _IDPMDevice = _DPMControl[0];

                _IDPMDeviceSettings = _IDPMDevice.DeviceSettings;
                _IDPMDeviceSettings.BarcodeMode = PIA.DpmCtrlLib.dpmBarcodeMode.dpmBarcodeEvent;
                _IDPMDevice.DeviceSettings = _IDPMDeviceSettings;
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region "event handlers"

        private void _DPMControl_DPMEventError(int deviceId, int ErrorCode)
        {
            // The null check skips raising when nothing is subscribed, since invoking a null
            // delegate would throw.
            if (DeviceEventError != null) { this.DeviceEventError(ErrorCode); }
        }

        private void _DPMControl_DPMEventDeviceReady(int deviceId)
        {

            if (DeviceReady != null) { this.DeviceReady(); }
        }

        private void _DPMControl_DPMEventDeviceDisconnected(int deviceId)
        {
            if (DeviceDisconnected != null) { this.DeviceDisconnected(); }
        }

        private void _DPMControl_DPMEventDeviceConnected(int deviceId)
        {

            if (DeviceConnected != null) { this.DeviceConnected(); }
        }

        /// <summary>
        /// The string arrives by reference but is passed on by value, so subscribers cannot change
        /// what the control sees.
        /// </summary>
        private void _DPMControl_DPMEventBarcodeStringScanned(int deviceId, ref string lPtr)
        {
            if (DeviceBarcodeScanned != null) { this.DeviceBarcodeScanned(lPtr); }
        }
        #endregion

    }
}
