// Stand-in for the DPM control (PIA.DpmCtrlLib): Initialize connects one device (number 0), which gets
// ready; Scan reads a barcode on it, reported as an event only while its settings ask for barcode events.
using System;
using System.Collections.Generic;

namespace PIA.DpmCtrlLib
{
    public enum dpmBarcodeMode { dpmBarcodeOff, dpmBarcodeEvent, dpmBarcodeKeyboard }

    public interface IDPMDeviceSettings
    {
        dpmBarcodeMode BarcodeMode { get; set; }
    }

    public interface IDPMDevice
    {
        /// <summary>A copy of the device's settings; assign it back to apply changes.</summary>
        IDPMDeviceSettings DeviceSettings { get; set; }
    }

    public delegate void DPMEventDeviceConnectedEventHandler(int deviceId);
    public delegate void DPMEventDeviceDisconnectedEventHandler(int deviceId);
    public delegate void DPMEventDeviceReadyEventHandler(int deviceId);
    public delegate void DPMEventBarcodeStringScannedEventHandler(int deviceId, ref string lPtr);
    public delegate void DPMEventErrorEventHandler(int deviceId, int ErrorCode);

    public class DPMControl
    {
        /// <summary>Error code of a scan on a device that is not connected.</summary>
        public const int ErrorNotConnected = 1;

        class Settings : IDPMDeviceSettings
        {
            public dpmBarcodeMode BarcodeMode { get; set; }
        }

        class Device : IDPMDevice
        {
            Settings settings = new Settings();

            public IDPMDeviceSettings DeviceSettings
            {
                get { return new Settings { BarcodeMode = settings.BarcodeMode }; }
                set { settings = new Settings { BarcodeMode = value.BarcodeMode }; }
            }
        }

        readonly List<Device> devices = new List<Device>();

        /// <summary>The control created last (stand-in: lets a host or test scan on its device).</summary>
        public static DPMControl Created { get; private set; }

        public event DPMEventDeviceConnectedEventHandler DPMEventDeviceConnected;
        public event DPMEventDeviceDisconnectedEventHandler DPMEventDeviceDisconnected;
        public event DPMEventDeviceReadyEventHandler DPMEventDeviceReady;
        public event DPMEventBarcodeStringScannedEventHandler DPMEventBarcodeStringScanned;
        public event DPMEventErrorEventHandler DPMEventError;

        public DPMControl()
        {
            Created = this;
        }

        public IDPMDevice this[int deviceId] => devices[deviceId];

        public void Initialize(bool exclusive)
        {
            if (devices.Count > 0)
                return;
            devices.Add(new Device());
            DPMEventDeviceConnected?.Invoke(0);
            DPMEventDeviceReady?.Invoke(0);
        }

        public void Deinitialize()
        {
            for (var i = devices.Count - 1; i >= 0; i--)
            {
                devices.RemoveAt(i);
                DPMEventDeviceDisconnected?.Invoke(i);
            }
        }

        /// <summary>Reads a barcode on the device.</summary>
        public void Scan(int deviceId, string barcode)
        {
            if (deviceId < 0 || deviceId >= devices.Count)
            {
                DPMEventError?.Invoke(deviceId, ErrorNotConnected);
                return;
            }
            if (devices[deviceId].DeviceSettings.BarcodeMode == dpmBarcodeMode.dpmBarcodeEvent)
                DPMEventBarcodeStringScanned?.Invoke(deviceId, ref barcode);
        }
    }
}
