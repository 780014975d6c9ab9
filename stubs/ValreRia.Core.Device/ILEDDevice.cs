// The DNFramework's LED controller contract, and a stand-in controller that keeps the LED states and
// a list of the calls it received.
using System.Collections.Generic;

namespace ValreRia.Core.Device
{
    public interface ILEDDevice
    {
        void SetLEDStateEx(EnumLEDColor color, EnumLEDMode mode);
        void SetLEDStateEx(byte ledNr, EnumLEDColor color, EnumLEDMode mode);
        void SetLEDStateEx(byte ledNr, EnumLEDMode mode);
        void SetLEDState(EnumLEDStatus status);
        void CleanupAllLED();
    }

    /// <summary>Stand-in LED controller.</summary>
    public class LEDDevice : ILEDDevice
    {
        readonly object sync = new object();

        /// <summary>The calls received, e.g. "SetLEDStateEx(1, Red, On)".</summary>
        public List<string> Calls { get; } = new List<string>();

        /// <summary>The mode of each LED number last set.</summary>
        public Dictionary<byte, EnumLEDMode> Modes { get; } = new Dictionary<byte, EnumLEDMode>();

        void Record(string call)
        {
            lock (sync)
                Calls.Add(call);
        }

        public void SetLEDStateEx(EnumLEDColor color, EnumLEDMode mode)
        {
            Record($"SetLEDStateEx({color}, {mode})");
        }

        public void SetLEDStateEx(byte ledNr, EnumLEDColor color, EnumLEDMode mode)
        {
            lock (sync)
                Modes[ledNr] = mode;
            Record($"SetLEDStateEx({ledNr}, {color}, {mode})");
        }

        public void SetLEDStateEx(byte ledNr, EnumLEDMode mode)
        {
            lock (sync)
                Modes[ledNr] = mode;
            Record($"SetLEDStateEx({ledNr}, {mode})");
        }

        public void SetLEDState(EnumLEDStatus status)
        {
            Record($"SetLEDState({status})");
        }

        public void CleanupAllLED()
        {
            lock (sync)
                Modes.Clear();
            Record("CleanupAllLED()");
        }
    }
}
