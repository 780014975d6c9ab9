// Stand-in for the DNFramework's USB/HID/COM dictation device: opening records the model, the LED
// controller and the wireless/dock status are kept in memory, and Raise sends the button message it is
// told to, as the hardware would.
using System;

namespace ValreRia.Core.Device
{
    public delegate void DeviceMessageEventHandler(DNDeviceMessageID message);

    public class DNDevice
    {
        [Flags]
        public enum EnumErrors { None = 0, NotOpenedError = 1, OpenedLocal = 2, OpenedWithoutSDK = 4 }

        public static bool EnableTracingGlobally { get; set; }

        /// <summary>The device opened last (stand-in: lets a host or test press its buttons).</summary>
        public static DNDevice Opened { get; private set; }

        public event DeviceMessageEventHandler DeviceMessageEvent;

        public string Culture { get; }
        public bool EnableRDPRemoteDevices { get; set; }
        public bool EnableSDK { get; set; }
        public string Port { get; private set; }
        public EnumDevices UsedDevice { get; private set; }
        public ILEDDevice LEDController { get; private set; }
        public SpMWirelessDevice SpMWirelessDevice { get; private set; }
        public SpMDockableDevice SpMDockableDevice { get; private set; }

        public DNDevice(string culture)
        {
            Culture = culture;
        }

        public EnumErrors Open(EnumDevices device, string port)
        {
            Close();
            if (device == EnumDevices.USBCommand_NoDevice)
                return EnumErrors.NotOpenedError;
            UsedDevice = device;
            Port = port;
            LEDController = new LEDDevice();
            var name = device.ToString();
            if (name.Contains("Air") || device == EnumDevices.USBZentevikSpeechOne)
                SpMWirelessDevice = new SpMWirelessDevice();
            if (device == EnumDevices.USBZentevikAir4000 || device == EnumDevices.USBZentevikAir4010)
                SpMDockableDevice = new SpMDockableDevice();
            Opened = this;
            return EnumErrors.None;
        }

        public void Close()
        {
            UsedDevice = EnumDevices.USBCommand_NoDevice;
            LEDController = null;
            SpMWirelessDevice = null;
            SpMDockableDevice = null;
            if (Opened == this)
                Opened = null;
        }

        /// <summary>Sends a button message of the open device to the subscribers.</summary>
        public void Raise(DNDeviceMessageID message)
        {
            if (UsedDevice == EnumDevices.USBCommand_NoDevice)
                throw new InvalidOperationException("No device is open.");
            DeviceMessageEvent?.Invoke(message);
        }
    }

    public enum SpMBatteryStatus { Empty, Low, Medium, Full, Charging }

    public enum SpMDockingStatus { Undocked, Docked }

    /// <summary>Stand-in for the wireless part of a SpeechMike Air/SpeechOne.</summary>
    public class SpMWirelessDevice
    {
        public SpMBatteryStatus BatteryStatus { get; set; } = SpMBatteryStatus.Full;

        /// <summary>0 in range, 1 out of range.</summary>
        public int WirelessStatus { get; set; }

        public SpMBatteryStatus GetBatteryStatus() => BatteryStatus;

        public int GetWirelessStatus() => WirelessStatus;
    }

    /// <summary>Stand-in for the docking station of a SpeechMike Air.</summary>
    public class SpMDockableDevice
    {
        public SpMDockingStatus DockingStatus { get; set; } = SpMDockingStatus.Docked;

        public SpMDockingStatus GetDockingStatus() => DockingStatus;
    }
}
