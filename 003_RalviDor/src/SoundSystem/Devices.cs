using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using NAudio;
using NAudio.CoreAudioApi;
using NAudio.Wave;

namespace RalviDor.SoundSystem
{
    /// <summary>Utility class to help enumerating the available audio devices.</summary>
    public static class Devices
    {
        /// <summary>Enumerates the audio devices that can be used for sound playback.</summary>
        /// <returns>Returns a collection of structures that describe the properties of
        /// the audio interfaces of the system that can be used to play back sounds.
        /// </returns>
        public static List<AudioDevice> GetPlaybackDevices()
        {
            return GetDevices(DataFlow.Render);
        }

        /// <summary>Enumerates the audio devices that can be used for sound recording.</summary>
        /// <returns>Returns a collection of structures that describe the properties of
        /// the audio interfaces of the system that can be used to record sounds.
        /// </returns>
        public static List<AudioDevice> GetRecordingDevices()
        {
            return GetDevices(DataFlow.Capture);
        }

        /// <summary>Attempts to retrieve the product name of a wave out device given
        /// its WASAPI endpoint ID.</summary>
        /// <param name="wasapiId">Identifier of the wave out device.</param>
        /// <returns>Returns the <b>Name</b> property of the matching <b>WAVEOUTCAPS</b>
        /// structure on success, or null otherwise.</returns>
        public static string GetWaveOutProductName(string wasapiId)
        {
            return GetWaveformProductName(wasapiId, DataFlow.Render);
        }

        /// <summary>Attempts to retrieve the product name of a wave in device given
        /// its WASAPI endpoint ID.</summary>
        /// <param name="wasapiId">Identifier of the wave in device.</param>
        /// <returns>Returns the <b>Name</b> property of the matching <b>WAVEINCAPS</b>
        /// structure on success, or null otherwise.</returns>
        public static string GetWaveInProductName(string wasapiId)
        {
            return GetWaveformProductName(wasapiId, DataFlow.Capture);
        }

        /// <summary>
        /// Builds one entry per active endpoint of the given flow, tagged with the default roles it
        /// holds and the legacy waveform name, if any. Any failure of the enumerator as a whole
        /// yields an empty list rather than an exception.
        /// </summary>
        private static List<AudioDevice> GetDevices(DataFlow flow)
        {
            // Legacy device indices are enumerated first so that each endpoint ID can be mapped to
            // its waveform product name in a single pass.
            var n = flow == DataFlow.Capture ? WaveIn.DeviceCount : WaveOut.DeviceCount;
            var waveNames = new Dictionary<string, string>(n);
            // A device whose ID query or capabilities call fails is skipped; a duplicate endpoint
            // ID makes Add throw and is skipped the same way, keeping the first name.
            for (int i = 0; i < n; i++)
                try
                {
                    if (flow == DataFlow.Capture)
                    {
                        if (WaveformApi.QueryWaveInEndpointId(i, out var endpointId) == MmResult.NoError)
                            waveNames.Add(endpointId, WaveIn.GetCapabilities(i).ProductName);
                    }
                    else if (WaveformApi.QueryWaveOutEndpointId(i, out var endpointId) == MmResult.NoError)
                        waveNames.Add(endpointId, WaveOut.GetCapabilities(i).ProductName);
                }
                catch { }
            // The order of this array must match the order of roleDevices, because the aggregate
            // below walks both in step using the index i.
            var roleMapping = new[] { Role.Console, Role.Multimedia, Role.Communications };
            try
            {
                using (var mde = new MMDeviceEnumerator())
                {
                    // A role with no default endpoint yields null, which never equals a real
                    // endpoint ID, so that role is simply not set on any device.
                    var roleDevices = roleMapping.Select(role =>
                    {
                        try
                        {
                            using (var mm = mde.GetDefaultAudioEndpoint(flow, role))
                                return mm.ID;
                        }
                        catch { return null; }
                    }).ToArray();
                    // Only active endpoints are listed; disabled, unplugged or missing devices do
                    // not appear.
                    var mmdevices = mde.EnumerateAudioEndPoints(flow, DeviceState.Active);
                    var list = new List<AudioDevice>(mmdevices.Count);
                    foreach (var mm in mmdevices)
                        using (mm)
                            try
                            {
                                var endpointId = mm.ID;
                                // The counter is reset for every device so that roleMapping[i]
                                // pairs with the i-th entry of roleDevices during this device's
                                // aggregate.
                                int i = 0;
                                list.Add(new AudioDevice(
                                    endpointId,
                                    Enumerable.Aggregate(roleDevices, AudioDevice.Roles.None,
                                        (a, id) =>
                                        {
                                            var role = roleMapping[i++];
                                            // One endpoint can be the default for several roles,
                                            // so the flags are ORed together, for example Console
                                            // and Multimedia both set.
                                            return id == endpointId ? (a | AudioDevice.ConvertRole(role)) : a;
                                        }),
                                    mm.FriendlyName,
                                    waveNames.TryGetValue(endpointId, out string waveName) ? waveName : null
                                    ));
                            }
                            catch { }
                    return list;
                }
            }
            catch { return new List<AudioDevice>(0); }
        }

        /// <summary>
        /// Scans every legacy device index for the one whose endpoint ID matches; returns null when
        /// none matches or the capabilities call fails.
        /// </summary>
        private static string GetWaveformProductName(string wasapiId, DataFlow flow)
        {
            var n = flow == DataFlow.Capture ? WaveIn.DeviceCount : WaveOut.DeviceCount;
            // Errors on one index are ignored so that the scan can continue with the next.
            for (int i = 0; i < n; i++)
                try
                {
                    if (flow == DataFlow.Capture)
                    {
                        if (WaveformApi.QueryWaveInEndpointId(i, out var endpointId)
                            == MmResult.NoError && endpointId == wasapiId)
                        {
                            try
                            {
                                var caps = WaveIn.GetCapabilities(i);
                                return caps.ProductName;
                            }
                            catch { return null; }
                        }
                    }
                    else if (WaveformApi.QueryWaveOutEndpointId(i, out var endpointId)
                        == MmResult.NoError && endpointId == wasapiId)
                    {
                        try
                        {
                            var caps = WaveOut.GetCapabilities(i);
                            return caps.ProductName;
                        }
                        catch { return null; }
                    }
                }
                catch { }
            return null;
        }

        /// <summary>List of <a href="https://docs.microsoft.com/en-us/windows/win32/multimedia/waveoutmessage">
        /// waveOutMessage</a> and <a href="https://docs.microsoft.com/en-us/windows/win32/multimedia/waveinmessage">
        /// waveInMessage</a> windows multimedia API.</summary>
        public static class WaveformApi
        {
            private enum DriverMessage : uint
            {
                /// <summary>
                /// Driver message values sent through waveOutMessage and waveInMessage; the size
                /// query must precede the ID query to size the buffer.
                /// </summary>
                QueryFunctionInstanceId = 0x811,
                QueryFunctionInstanceIdSize = 0x812
            }

            [DllImport("Winmm.dll", EntryPoint = "waveOutMessage")]
            internal static extern MmResult WaveOutMessage(IntPtr wo, uint msg, out UIntPtr dw1, UIntPtr dw2);

            [DllImport("Winmm.dll", EntryPoint = "waveOutMessage", CharSet = CharSet.Unicode)]
            internal static extern MmResult WaveOutMessage(IntPtr wo, uint msg, StringBuilder dw1, IntPtr dw2);

            [DllImport("Winmm.dll", EntryPoint = "waveInMessage")]
            internal static extern MmResult WaveInMessage(IntPtr wi, uint msg, out UIntPtr dw1, UIntPtr dw2);

            [DllImport("Winmm.dll", EntryPoint = "waveInMessage", CharSet = CharSet.Unicode)]
            internal static extern MmResult WaveInMessage(IntPtr wi, uint msg, StringBuilder dw1, IntPtr dw2);

            /// <summary>Retrieves the WASAPI endpoint identifier of the specified wave out device.
            /// </summary>
            /// <param name="devNumber">Index of the device.</param>
            /// <param name="endpointId">On successful execution,
            /// the receives the endpoint identifier.</param>
            /// <returns>Returns an <b>MmResult.NoError</b> error code on success, or another one
            /// on failure. In the latter case, <paramref name="endpointId"/> is set to null.</returns>
            public static MmResult QueryWaveOutEndpointId(int devNumber, out string endpointId)
            {
                // For these messages the device index is passed in the handle argument instead of
                // an opened handle.
                var wo = new IntPtr(devNumber);
                var res = WaveOutMessage(wo,
                    (uint)DriverMessage.QueryFunctionInstanceIdSize, out UIntPtr size, UIntPtr.Zero);
                if (res != MmResult.NoError)
                {
                    endpointId = null;
                    return res;
                }
                var n = size.ToUInt32();
                // The size is in bytes of UTF-16 characters, so an odd count cannot describe a
                // valid string.
                if ((n & 1) != 0)
                    throw new DataMisalignedException("waveOutMessage(, DRV_QUERYFUNCTIONINSTANCEIDSIZE, " +
                        "&size,) returned an odd size for a buffer of WCHARs");
                // size includes the terminating null.
                var sb = new StringBuilder(((int)n - 2) >> 1);
                // The byte length passed back covers capacity plus the null terminator, for
                // example capacity 10 gives (10 + 1) * 2 = 22 bytes.
                res = WaveOutMessage(wo, (uint)DriverMessage.QueryFunctionInstanceId,
                    sb, new IntPtr((sb.Capacity + 1) << 1));
                endpointId = res == MmResult.NoError ? sb.ToString() : null;
                return res;
            }
            /// <summary>
            /// Same as QueryWaveOutEndpointId, but for wave in devices; the same size, parity and
            /// buffer rules apply.
            /// </summary>
            public static MmResult QueryWaveInEndpointId(int devNumber, out string endpointId)
            {
                var wo = new IntPtr(devNumber);
                var res = WaveInMessage(wo,
                    (uint)DriverMessage.QueryFunctionInstanceIdSize, out UIntPtr size, UIntPtr.Zero);
                if (res != MmResult.NoError)
                {
                    endpointId = null;
                    return res;
                }
                var n = size.ToUInt32();
                if ((n & 1) != 0)
                    throw new DataMisalignedException("waveInMessage(, DRV_QUERYFUNCTIONINSTANCEIDSIZE, " +
                        "&size,) returned an odd size for a buffer of WCHARs");
                // size includes the terminating null.
                var sb = new StringBuilder(((int)n - 2) >> 1);
                res = WaveInMessage(wo, (uint)DriverMessage.QueryFunctionInstanceId,
                    sb, new IntPtr((sb.Capacity + 1) << 1));
                endpointId = res == MmResult.NoError ? sb.ToString() : null;
                return res;
            }
        }
    }
}
