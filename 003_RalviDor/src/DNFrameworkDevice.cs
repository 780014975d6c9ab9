/*
 * Exposes dictation devices to COM callers through integer device ids, translating them to and
 * from the internal EnumDevices values and forwarding the calls to a single DNDevice. The
 * constructor sets up logging and the two translation dictionaries, then creates the DNDevice with
 * a language picked from the UI culture and subscribes to its messages. Open first closes any
 * previous device and installs an EventsQueuingAdapter, so messages raised while DNDevice.Open
 * runs are held. It then replays them into a ValreRiaDeviceAdapter, which becomes the current
 * adapter under a lock shared with Device_MessageEvent. The LED, connect-status and client-update
 * methods all act on the device or adapter that Open left in place.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using ValreRia.Core.Device;
using ValreRia.Core.Device.RDP;
using RalviDor.Localization;
using Logging = ValreRia.Core.Device.Logging;

namespace RalviDor
{
	/// <summary>
	/// COM-visible wrapper around <see cref="DNDevice"/> for dictation devices.
	/// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
	public class DNFrameworkDevice:
		IDNFrameworkDevice
	{
		/// <summary>
		/// Created once in the constructor and never replaced; every other member assumes it is
		/// set, which is why a failing constructor rethrows instead of leaving a half-built object.
		/// </summary>
		internal DNDevice Device;

		/// <summary>
		/// Synchronization context for callback events.
		/// </summary>
		internal SynchronizationContext SyncContext;

		/// <summary>
		/// Adapter class which will receive device events, or null if no device is open.
		/// </summary>
		private DeviceAdapter DeviceAdapter;

		/// <summary>
		/// Identifier of the open device.
		/// If no device is open, <see cref="ExtDeviceId.NoDeviceChoosen"/> will be returned.
		/// </summary>
		public int OpenDevice
		{
			// Looks up Device.UsedDevice in the internal-to-external table. Several internal ids
			// share one external id, so two different devices can report the same number, e.g.
			// USBDPM8100 and USBDPM8000 both give 165. USBCommand_NoDevice maps to NoDeviceChoosen
			// (-1).
			get { return (int)ExtDeviceIdOf[Device.UsedDevice]; }
		}
		/// <summary>
		/// The integer ids COM callers pass and receive. Values are not contiguous and their order
		/// in the source does not matter. Some members have no entry in the table built by
		/// InitDeviceIdTranslation, e.g. ListenExternalDevices (999), so IsSupported and Open
		/// reject them.
		/// </summary>
		private enum ExtDeviceId
		{
			/// <summary>
			/// Paired with EnumDevices.USBCommand_NoDevice, so Open(-1) is not rejected as unknown;
			/// that internal value is passed on to Device.Open.
			/// </summary>
			NoDeviceChoosen= -1,

			COMOlympusQ24= 0,
			COMGrundigG536= 1,
			COMZentevik6174= 2,
			COMZentevikLFH109= 3,
			COMGrundigG536Footswitch= 4,
			COMDeviceValreRiaFootswitch= 5,  //Device ValreRia FootSwitch Honeywell USB CCD
			USBZentevikPort= 100,
			USBHAMAPort= 101,
			USBZentevik6174= 102,
			USBOlympusDS330= 103,
			USBZentevik6264alternativ= 104,
			USBOlympusQ24= 105,
			USBZentevik6264Grundig= 106,
			USBZentevikDPM9400= 107,
			USBGrundigProMic840= 109,
			USBZentevikDPM9400us= 110, 
			USBGrundigSoundBox820= 111,
			USBFCIDNFootswitchNo1= 112,
			USBFCIDNRecordDeviceNo1= 113,
			USBZentevikFootSwCitrix= 114,
			USBZentevik5276= 115,
			USBZentevik5260= 116,
			USBZentevik5262= 117,
			USBZentevik6264Citrix= 118,
			USBZentevik5272= 119,
			USBZentevik5274= 120,
			USBZentevik5270= 121,
			USBPlantronics_CS60= 122,
			USBDNWDM24= 123,
			USB_DEVICE_GRUNDIG_DIGTA415= 124,
			USB_DEVICE_OLYMPUS_DR1000= 125,
			USB_DEVICE_OLYMPUS_DR2000= 126,
			USBZentevikDPM9600= 128,
			USBOlympusDS4000= 129,
			USBOlympusDS3300= 130,
			USBZentevikDPM9620= 131,
			USBOlympusRS28= 132, //DVRPLAY RS 28
			USBZentevik2330LFH= 133,
			USBZentevik2210LFH= 134,
			USBZentevik2310LFH= 135,
			USBOlympusDS5000= 136,
			USBGrundigSoundBox830= 137,
			USBGrundigCordex= 138,
			USBGrundigG540= 140,
			USBZentevikAir3000= 141,
			USBZentevikAir3020= 142,
			USBGrundigSonicMic2= 143,
			USBZentevikAir3010= 144,
			USBGrundigSonicMic2Classic= 145,
			USBOlympusDS2400 = 146,
			USBOlympusDS3400 = 147,
			USBZentevik3200 = 148,
			USBZentevik3300 = 149,
			USBZentevik3210 = 150,
			USBZentevik3220 = 151,
			USBZentevik3310 = 152,
			USBGrundigDigta7 = 153,
			USBGrundigDigtaPush = 154,
			USBOlympusDR1200 = 155,
			USBOlympusDR2100 = 156,
			USBOlympusDR2200 = 157,
			USBOlympusDR2300 = 158,
			USBInfinity = 159,
			USBZentevik3500 = 160,
			USBGrundigDigta7us= 161,
			USBZentevik3610 = 162,
			USBZentevik3510 = 163,
			USBOlympusRS31 = 164,
			USBDPM8000 = 165,
			USBDPM8200 = 166,
			USBOlympusDS3500 = 167,
			USBGrundigSonicMic3 = 168,
			USBZentevik3520 = 169,
			USBDPM6000 = 170,
			USBDPM7200 = 171,
			USBDPM7000= 172,
			USBZentevikACC2310FS = 173, //Zentevik SpeechAir ACC 2310 FS
			USBZentevikACC2320FS = 174, //Zentevik SpeechAir ACC 2320 FS
			USBZentevikACC2330FS = 175, //Zentevik SpeechAir ACC2330 FS
			USBOlympusDS5500 = 176,
			USBOlympusDS7000= 177,
			USBZentevik3700= 178,
			USBZentevik3810= 179,
			USBZentevik3800= 180,
			USBOlympusRM4010P= 181,
			USBOlympusRM4110S= 182,
			USBZentevikAir4000= 183,
			USBNuancePowerMic3= 184,
			USBZentevikAir4010 = 185,
			USBOlympusRM4015P= 186,
			USBOlympusDS9500= 187,
			USBOlympusDS9000= 188,
			USBZentevikSpeechOne= 189,
			USBZentevik3710 = 190,

			/// <summary>
			/// Numbers from 1000 upward form a separate range. Only the members that appear in
			/// InitDeviceIdTranslation can be opened.
			/// </summary>
			USBFCIDNFootswitchNo1Citrix= 1001,
			GAMZentevikPortToUSB= 1002,
			USBFP110USB= 1003,
			COMFP110DB9= 1004,
			USBGrundig538= 1005,
			USBZentevikDPM9500= 1006,
			USBZentevikDPM9520= 1007,

			USBGrundigProMic840AS= 1109,
			USBGrundigDigtaSonicMic= 1209,
			COMOlympusRS23RS25= 1000,
			USBOlympusRS23RS25= 1105,
			USBZentevikDPM9400i= 1107,

			COMOlympusRS28= 2000,

			GAMZentevikPort= 200,

			/// <summary>
			/// Defined but never mapped, so IsSupported(999) is false and Open(999) shows the
			/// not-implemented message.
			/// </summary>
			ListenExternalDevices= 999
		}
		/// <summary>
		/// Internal-to-external table, many to one. The same object also serves as the lock that
		/// guards DeviceAdapter during the hand-over in Open and the read in Device_MessageEvent.
		/// </summary>
		private Dictionary<EnumDevices, ExtDeviceId> ExtDeviceIdOf;
		/// <summary>
		/// External-to-internal table. When several internal ids share one external id, the first
		/// pair listed wins; e.g. 112 resolves to EnumDevices.USBFCIDNFootswitchNo1, not to
		/// USBDeviceFCIDNRecordDeviceNo1.
		/// </summary>
		private Dictionary<ExtDeviceId, EnumDevices> EnumDevicesOf;

		/// <summary>
		/// Determines how well a device is recognized.
		/// </summary>
		/// <param name="deviceId">See <see cref="EnumDevices"/></param>
		/// <returns></returns>
		public static int SupportLevel(EnumDevices deviceId)
		{
			// Returns 1, 3 or 0. IsSupported treats any value above 0 as supported, so the level-3
			// group also counts as supported. Open never consults this method, so a mapped device
			// with level 0 can still be opened.
			switch (deviceId)
			{
				//Tested and okay
				case EnumDevices.USBFCIDNFootswitchNo1:
				case EnumDevices.USBOlympusQ24:
				case EnumDevices.COMOlympusQ24:
				case EnumDevices.USBZentevikFootSwCitrix:
				case EnumDevices.USBZentevik2210LFH:
				case EnumDevices.USBZentevik2310LFH:
				case EnumDevices.USBZentevik2330LFH:
				case EnumDevices.USBOlympusRS28:
				case EnumDevices.USBOlympusDS5000:
				case EnumDevices.USBGrundigCordex:
				case EnumDevices.USBDeviceFCIDNRecordDeviceNo1:
				case EnumDevices.COMDeviceValreRiaFootswitch:
				case EnumDevices.USBGrundigSoundBox820:
				case EnumDevices.USBGrundigSoundBox830:
				case EnumDevices.USBGrundigG540:
				case EnumDevices.USBZentevikAir3000:
				case EnumDevices.USBZentevikAir3020:
				case EnumDevices.USBGrundigSonicMic2:
				case EnumDevices.USBZentevikAir3010:
				case EnumDevices.USBGrundigSonicMic2Classic:
				case EnumDevices.USBZentevik3200:
				case EnumDevices.USBZentevik3300:
				case EnumDevices.USBZentevik3210:
				case EnumDevices.USBZentevik3220:
				case EnumDevices.USBZentevik3310:
				case EnumDevices.USBOlympusDR1200:
				case EnumDevices.USBOlympusDR2100:
				case EnumDevices.USBOlympusDR2200:
				case EnumDevices.USBOlympusDR2300:
				case EnumDevices.USBInfinity:
				case EnumDevices.USBZentevik3500:
				case EnumDevices.USBZentevik3610:
				case EnumDevices.USBZentevik3510:
				case EnumDevices.USBOlympusRS31:
				case EnumDevices.USBDPM8000:
				case EnumDevices.USBDPM8200:
				case EnumDevices.USBDPM8500:
				case EnumDevices.USBGrundigSonicMic3:
				case EnumDevices.USBZentevik3520:
				case EnumDevices.USBZentevikACC2310FS:
				case EnumDevices.USBZentevikACC2320FS:
				case EnumDevices.USBZentevikACC2330FS:
				case EnumDevices.USBOlympusDS5500:
				case EnumDevices.USBOlympusDS7000:
				case EnumDevices.USBDPM8100:
				case EnumDevices.USBZentevik3700:
				case EnumDevices.USBZentevik3810:
				case EnumDevices.USBZentevik3800:
				case EnumDevices.USBOlympusRM4010P:
				case EnumDevices.USBOlympusRM4110S:
				case EnumDevices.USBZentevikAir4000:
				case EnumDevices.USBNuancePowerMic3:
				case EnumDevices.USBZentevikAir4010:
				case EnumDevices.USBOlympusRM4015P:
				case EnumDevices.USBOlympusDS9500:
				case EnumDevices.USBOlympusDS9000:
				case EnumDevices.USBZentevikSpeechOne:
				case EnumDevices.USBZentevikPort:
				case EnumDevices.USBZentevik3710:
					return 1;

				// Tested und not okay, problems in communication with the device
				case EnumDevices.USBZentevikDPM9600:
				case EnumDevices.USBZentevikDPM9500:
				case EnumDevices.USBGrundig538:
				case EnumDevices.USB_DEVICE_GRUNDIG_DIGTA415:
				case EnumDevices.USBGrundigDigta7:
					// Level 3 is still greater than 0, so IsSupported reports these devices as
					// supported.
					return 3;

				// nicht getestet oder keine Unterstützung
				default:
					// Also reached by mapped devices missing from both lists, e.g. USBDPM6000,
					// which makes IsSupported(170) false.
					return 0;
			}
		}

		/// <summary>
		/// Constructor for the DNFrameworkDevice object.
		/// </summary>
		public DNFrameworkDevice()
		{
			// The order matters. Logging comes first so the later steps can log, and both
			// dictionaries must exist before the message handler is attached, because
			// Device_MessageEvent locks on ExtDeviceIdOf.
			try
			{
				InitLogging();
				InitDeviceIdTranslation();

				// Only the culture name is used. It decides between the two language tags handed
				// to DNDevice below.
				var culture= Thread.CurrentThread.CurrentUICulture.Name;

				// Assume that we're called in the main thread, and use associated SynchronizationContext for callbacks
				SyncContext= Helper.CurrentSynchronizationContext(true);

				// Logging.Log with a level and a topic serves as a check before the detailed
				// message is built. Otherwise only a short info line is written.
				if (Logging.Log(Logging.Level.Debug, Logging.Topic.Device))
				{
					Logging.Log("DNFrameworkDevice constructor: Initializing DNFrameworkDevice; UI-Culture=\"" + culture + "\", "
						+ (SyncContext == null ? "no SynchronizationContext" : SyncContext.ToString()));
				}
				else
					Logging.Log(Logging.Level.Info, Logging.Topic.Device, "DNFrameworkDevice constructor: Initializing DNFrameworkDevice");

				// Only "en" or any name starting with "en-" selects "en-GB", compared ignoring
				// case. For example "EN-us" gives "en-GB", while "fr-FR" or "de-AT" give "de-DE".
				Device= new DNDevice(
					"en".Equals(culture, StringComparison.OrdinalIgnoreCase) || culture.StartsWith("en-", StringComparison.OrdinalIgnoreCase)
						? "en-GB" : "de-DE"
					);
				// Attached last, so no message can arrive before the dictionaries and the sync
				// context are in place.
				Device.DeviceMessageEvent += Device_MessageEvent;
			}
			catch (Exception ex)
			{
				// The exception is logged and rethrown, so the COM caller sees the creation fail
				// rather than getting an object without a Device.
				Logging.Log(Logging.Level.Error, Logging.Topic.Exception, string.Format("{0} constructor: {1}", nameof(DNFrameworkDevice), ex));
				throw;
			}
		}

		/// <summary>
		/// Tests whether the device requested by the caller seems to be supported
		/// by the currently used DNFramework.
		/// </summary>
		/// <param name="extDeviceId">Device ID (see <see cref="ExtDeviceId"/>)</param>
		/// <returns>True if the device is recognized, otherwise False</returns>
		public bool IsSupported(int extDeviceId)
		{
			// Any int can be cast to the enum, defined or not, so the dictionary lookup is the
			// real check. For example 112 maps to USBFCIDNFootswitchNo1 with level 1 and returns
			// true; 999 has no mapping and returns false.
			var isSupported= EnumDevicesOf.TryGetValue((ExtDeviceId)extDeviceId, out var deviceId) && SupportLevel(deviceId) > 0;

			if (Logging.Log(Logging.Level.Debug, Logging.Topic.Device))
				Logging.Log(string.Format("{0}.{1}: {2} is{3} supported.", nameof(DNFrameworkDevice), "IsSupported", (ExtDeviceId)extDeviceId, isSupported ? "" : " not"));

			return isSupported;
		}

		/// <summary>
		/// Opens the device specified.
		/// </summary>
		/// <param name="extDeviceId">Device-ID (see <see cref="ExtDeviceId"/>).</param>
		/// <param name="port">The port on which the device is connected (optional).</param>
		/// <param name="messageHwnd">Window handle to receive device's status-events.</param>
		/// <param name="mainWindowHwnd">Window handle to be used as a "parent" window, to put auxiliary message boxes on top.</param>
		/// <returns>True if the device was opened, otherwise False.</returns>
		/// <remarks>
		/// We use a two step approach here – events are queued by an <see cref="EventsQueuingAdapter"/> until
		/// they have been applied to the new adapter, which is only then assigned to <see cref="DeviceAdapter"/>.
		/// </remarks>
		public bool Open(int extDeviceId, string port, int messageHwnd, int mainWindowHwnd)
		{
			try
			{
				// Every Open starts from a closed device with no adapter. Close is called with its
				// default argument, so the virtual channel stays up.
				Close();

				if (!EnumDevicesOf.TryGetValue((ExtDeviceId)extDeviceId, out var deviceId))
				{
					// Enum.IsDefined on the raw int tells whether the number names a member, to
					// build a readable text. For example 999 gives "ListenExternalDevices (999)"
					// and 42 gives "ExtDeviceId=42".
					var deviceText= Enum.IsDefined(typeof(ExtDeviceId), extDeviceId)
						? string.Format("{0} ({1})", (ExtDeviceId)extDeviceId, extDeviceId)
						: string.Format("ExtDeviceId={0}", extDeviceId);

					Logging.Log(Logging.Level.Error, Logging.Topic.Exception, "DNFrameworkDevice.Open: The device " + deviceText + " is not implemented.");

					ShowNotImplementedMessage(mainWindowHwnd, deviceText);

					return false;
				}

				// Installed before Device.Open, so messages raised while the device opens are
				// collected by this adapter and not dropped by Device_MessageEvent.
				var queuingAdapter= new EventsQueuingAdapter(deviceId);
				DeviceAdapter= queuingAdapter;

				// Both ini settings are read again on each Open, so a change takes effect the next
				// time a device is opened.
				Device.EnableRDPRemoteDevices= ValreRiaIni.RDPRemoteDevices;
				Device.EnableSDK= ValreRiaIni.ZentevikSDKDevices;

				// A null port is passed on as an empty string. The result is a flags value; only
				// NotOpenedError makes Open return false. In that case the queuing adapter stays
				// in DeviceAdapter until the next Close.
				var errors= Device.Open(deviceId, port ?? "");
				if (errors.HasFlag(DNDevice.EnumErrors.NotOpenedError))
					return false;

				// Opening locally or without the SDK still counts as success. It is only logged,
				// at error level.
				if (errors.HasFlag(DNDevice.EnumErrors.OpenedLocal) || errors.HasFlag(DNDevice.EnumErrors.OpenedWithoutSDK))
					Logging.Log(Logging.Level.Error, Logging.Topic.Device | Logging.Topic.Exc, string.Format("{0}.{1}: Device {2}/{3}", nameof(DNFrameworkDevice), "Open", (ExtDeviceId)extDeviceId, deviceId)
						+ " was opened" + (errors.HasFlag(DNDevice.EnumErrors.OpenedLocal) ? " locally" : "") +
							(errors.HasFlag(DNDevice.EnumErrors.OpenedWithoutSDK) ? " without the SDK" : "") + ".");

				// The message window handle passed by the caller becomes the target of this
				// adapter's status events.
				var deviceAdapter= ValreRiaDeviceAdapter.Create(this, new IntPtr(messageHwnd));

				try
				{
					// The first replay runs outside the lock, so Device_MessageEvent is not
					// blocked during most of the replay. The second replay, together with the
					// assignment, runs under the lock, so no message can reach the queuing adapter
					// between the last replay and the switch.
					queuingAdapter.ApplyTo(deviceAdapter);

					lock (ExtDeviceIdOf)
					{
						queuingAdapter.ApplyTo(deviceAdapter);
						DeviceAdapter= deviceAdapter;
					}
				}
				finally
				{
					// If ApplyTo threw before the swap, the new adapter is disposed here. After a
					// successful swap, DeviceAdapter owns it and Close disposes it.
					if (!ReferenceEquals(DeviceAdapter, deviceAdapter))
						deviceAdapter.Dispose();
				}

				return true;
			}
			catch (Exception ex)
			{
				Logging.Log(Logging.Level.Error, Logging.Topic.Exception, string.Format("{0}.{1}: {2}",
					nameof(DNFrameworkDevice), "Open", ex));

				// Any exception is logged and reported as false. Device is not closed here, and
				// DeviceAdapter keeps whatever adapter was assigned last.
				return false;
			}
		}

		/// <summary>
		/// Tells the user that the device is not implemented. A method of its own, so that Open
		/// runs where the WPF message window cannot be loaded (Mono).
		/// </summary>
		private static void ShowNotImplementedMessage(int mainWindowHwnd, string deviceText)
		{
			// The text is built in place and is not taken from the localized Message resources
			// used elsewhere in this class.
			MessageWindow.ShowMessage(mainWindowHwnd,
				"Das Gerät " + deviceText + " ist nicht implementiert.",
				"DNFramework-Device");
		}

		/// <summary>
		/// Closes all currently open devices.
		/// </summary>
		/// <returns>True if the device has closed successfully, otherwise False.</returns>
		public bool Close(bool closeVirtualChannel= false)
		{
			// The field is cleared before disposal, so it never points at a disposed adapter. An
			// adapter that is not IDisposable is simply dropped.
			var disposableAdapter= DeviceAdapter as IDisposable;
			DeviceAdapter= null;
			if (disposableAdapter != null)
				disposableAdapter.Dispose();

			// Only callers passing true tear down the remote device server instance; Open always
			// passes false.
			if (closeVirtualChannel)
				RemoteDeviceServer.ForceDisposeInstance();

			try
			{
				// Device.Close runs whether or not a device was open. An exception here is logged
				// and yields false, but the adapter has already been released.
				Device.Close();
				return true;
			}
			catch (Exception ex)
			{
				Logging.Log(Logging.Level.Error, Logging.Topic.Exception, string.Format("{0}.{1}: {2}",
					nameof(DNFrameworkDevice), "Close", ex));

				return false;
			}
		}

		/// <summary>
		/// Sets the current state of the specified diode.
		/// </summary>
		/// <param name="lampNr">Identifier for the diode (see <see cref="ExtLedType"/>).</param>
		/// <param name="state">Indicates the state (see <see cref="ExtLed"/>).</param>
		/// <param name="cmd">Light command (see <see cref="ExtLightCmd"/>).</param>
		public void SetLEDLight(int lampNr, int state, int cmd= 0)
		{
			try
			{
				// Each int must name a defined member of its enum. Invalid arguments are logged
				// and rethrown to the caller, unlike the errors from the device call below.
				if (!Enum.IsDefined(typeof(ExtLedType), lampNr))
					throw new ArgumentOutOfRangeException("lampNr");
				if (!Enum.IsDefined(typeof(ExtLed), state))
					throw new ArgumentOutOfRangeException("state");
				if (!Enum.IsDefined(typeof(ExtLightCmd), cmd))
					throw new ArgumentOutOfRangeException("cmd");
			}
			catch (ArgumentOutOfRangeException ex)
			{
				Logging.Log(Logging.Level.Error, Logging.Topic.Exception, string.Format("{0}.{1}({2}={3}, {4}={5}, {6}={7}): Argument \"{8}\" out of range",
					nameof(DNFrameworkDevice), "SetLEDLight", "lampNr", lampNr, "state", state, "cmd", cmd, ex.ParamName));

				throw;
			}

			try
			{
				// Only a ValreRiaDeviceAdapter is checked for a missing LED controller, and that
				// case returns silently. Any other adapter, such as the queuing adapter, gets the
				// call directly.
				if (DeviceAdapter is ValreRiaDeviceAdapter valreRiaDeviceAdapter)
				{
					if (valreRiaDeviceAdapter.LEDController == null)
					{
						// LED device is disconnected. Ignore.
						if (Logging.Log(Logging.Level.Debug, Logging.Topic.Device))
							Logging.Log(string.Format("{0}.{1}({2}, {3}, {4}): Used device {5} does not support LED control"
								+ " (possibly disconnected RDP device).",
								nameof(DNFrameworkDevice), "SetLEDLight", lampNr, state, cmd, Device.UsedDevice));

						return;
					}
				}

				if (Logging.Log(Logging.Level.Debug, Logging.Topic.Device))
					Logging.Log(string.Format("{0}.{1}({2}, {3}, {4}): Used device: {5}",
						nameof(DNFrameworkDevice), "SetLEDLight", lampNr, state, cmd, DeviceAdapter.DeviceId));

				// Failures from the adapter are caught just below, logged and not passed to the
				// caller.
				DeviceAdapter.SetLEDLight((ExtLedType)lampNr, (ExtLed)state, (ExtLightCmd)cmd);
			}
			catch (Exception ex)
			{
				Logging.Log(Logging.Level.Error, Logging.Topic.Exception, string.Format("{0}.{1}({2}, {3}, {4}): {5}",
					nameof(DNFrameworkDevice), "SetLEDLight", lampNr, state, cmd, ex));
			}
		}

		/// <summary>
		/// Liefert den derzeitigen Funkstatus des angeschlossenen Funk-Geräts.
		/// Supported by SpeechMike Air 3000/3010/3020/4000/4010 and SpeechOne.
		/// </summary>
		/// <returns>Die leere Zeichenkette, oder der derzeitige Status im Format "battery status &lt;<see cref="spmWirelessStatus"/>&gt;|wireless status &lt;in(side)/out(side)&gt; range".</returns>
		public string GetConnectStatus()
		{
			try
			{
				// Only the six wireless device types listed go on. Any other used device,
				// including none, returns an empty string with a verbose log entry.
				switch (Device.UsedDevice)
				{
					case EnumDevices.USBZentevikAir4000:
					case EnumDevices.USBZentevikAir3000:
					case EnumDevices.USBZentevikAir3020:
					case EnumDevices.USBZentevikAir3010:
					case EnumDevices.USBZentevikAir4010:
					case EnumDevices.USBZentevikSpeechOne:
						break;

					default:
						if (Logging.Log(Logging.Level.Verbose, Logging.Topic.Device))
							Logging.Log(string.Format("{0}.{1}: Used device {2} does not support a connect status.",
								nameof(DNFrameworkDevice), "GetConnectStatus", Device.UsedDevice));

						return "";
				}

				// Both objects are read once, so the battery, range and docking parts come from
				// the same device instances.
				var wirelessDevice= Device.SpMWirelessDevice;
				var dockableDevice= Device.SpMDockableDevice;

				if (wirelessDevice == null)
				{
					Logging.Log(Logging.Level.Error, Logging.Topic.Exception, string.Format("{0}.{1}: {2} does not support a wireless status.",
						nameof(DNFrameworkDevice), "GetConnectStatus", Device.UsedDevice));

					return "";
				}

				// The parts are separated by '\0', which the debug log below shows as '|'. The
				// battery part is the enum name of GetBatteryStatus lower-cased. A wireless status
				// of 0 gives "in range"; any other value gives "out of range".
				var result= "battery status " + wirelessDevice.GetBatteryStatus().ToString().ToLowerInvariant() + "\0"
					+ "wireless status " + (wirelessDevice.GetWirelessStatus() == 0 ? "in" : "out of") + " range";

				// The docking part is added as a third '\0'-separated entry only when the device
				// exposes SpMDockableDevice.
				if (dockableDevice != null)
					result+= "\0" + string.Format("Docking Status: {0}", dockableDevice.GetDockingStatus());

				if (Logging.Log(Logging.Level.Debug, Logging.Topic.Device))
					Logging.Log(string.Format("{0}.{1}: For {2}: {3}",
						nameof(DNFrameworkDevice), "GetConnectStatus", Device.UsedDevice, result.Replace('\0', '|')));

				return result;
			}
			catch (Exception ex)
			{
				Logging.Log(Logging.Level.Error, Logging.Topic.Exception, string.Format("{0}.{1}: {2}",
					nameof(DNFrameworkDevice), "GetConnectStatus", ex));

				// Any exception yields an empty string, the same value returned for unsupported
				// devices.
				return "";
			}
		}

		/// <summary>
		/// Reference to ClientUpdater object if an update is currently in progress.
		/// Otherwise null.
		/// </summary>
		private ClientUpdater Updater;

		/// <summary>
		/// Starts the update of the remote device client extension.
		/// </summary>
		/// <returns>False if remote devices are disabled or the session is not remote, otherwise true.</returns>
		/// <remarks>
		/// The result of calling this method can and should be retrieved by calling <see cref="GetClientUpdateResult"/> afterwards.
		/// </remarks>
		/// <seealso cref="GetClientUpdateResult"/>
		public bool StartClientUpdate()
		{
			// Remote device updates make sense only with RDPRemoteDevices enabled and a remote
			// session; otherwise no updater is created.
			if (!ValreRiaIni.RDPRemoteDevices || !RDS.IsSessionRemote())
				return false;

			if (Updater != null)
			{
				// This relies on enum order: any status below Finished means the update is still
				// running. Such an update is kept and reported as started.
				if (Updater.Status < ClientUpdater.Progress.Finished)
					return true; // Another update is in progress, let updater decide

				// A finished updater is disposed before it is replaced.
				Updater.Dispose();
			}

			Updater= new();
			return Updater.StartUpdate();
		}

		/// <summary>
		/// Wait for the client update to be completed finish, up to 10 seconds, and return its result.
		/// <para/>
		/// Calls <see cref="StartClientUpdate"/> if this hasn't been called already.
		/// </summary>
		/// <param name="ownerHwnd">Handle of the owner window for additional messages.</param>
		/// <param name="closeVirtualChannel">True to close the virtual channel after.</param>
		/// <returns>Human readable result, or null if no update was(n't) pending.</returns>
		public string GetClientUpdateResult(int ownerHwnd, bool closeVirtualChannel= false)
		{
			// When no update is pending, one is started here. If that is refused, null is returned
			// and the finally block does nothing with the updater.
			if (Updater== null && !StartClientUpdate())
				return null;

			try
			{
				// Blocks the calling thread for at most 10 seconds.
				var result= Updater.Finish(TimeSpan.FromSeconds(10));

				// On timeout the status reached so far is reported. The finally block still
				// disposes the updater, so a later call starts a new update.
				if (result== ClientUpdater.Progress.Timeout)
					return string.Format("Timeout – progress: {0}", Updater.Status);

				// Each final status becomes a short English text. PatchApplied also shows a dialog
				// on the owner window before returning.
				switch (Updater.Status)
				{
					case ClientUpdater.Progress.UpToDate: return "Up to date";
					case ClientUpdater.Progress.PatchApplied:
						MessageWindow.ShowMessage(ownerHwnd, Message.RdpDeviceNeedMstscRestart,
							Message.RDPMessageTitle);
						return "Need Mstsc restart";
					case ClientUpdater.Progress.Failed: return "Failed: " + Updater.ErrorMessage;
					case ClientUpdater.Progress.NoConnection: return "No connection established – DNRemoteDevice may not be installed with the RDP client";
					case ClientUpdater.Progress.InternalError: return "Failed – internal error?";
					default:
						return string.Format("unexpected value: {0}", Updater.Status);
				}
			}
			finally
			{
				// Runs on every path, including timeout and exceptions, so each call consumes the
				// updater and the next StartClientUpdate begins fresh.
				if (Updater != null)
				{
					Updater.Dispose();
					Updater = null;
				}

				if (closeVirtualChannel)
					RemoteDeviceServer.ForceDisposeInstance();
			}
		}

		/// <summary>
		/// Shows a modal dialog built from resource texts with a web link between two text parts,
		/// without the option to suppress it.
		/// </summary>
		public static void ShowRdpAddinMissingMessage(int ownerHwnd)
		{
			var messageWindow= new MessageWindow(Message.ValreRiaRdpAddinMissingAnteLinkText, Message.ValreRiaRdpAddinMissingTitle)
			{
				ShowDontShowAgain= false
			};
			messageWindow.AppendWebLink(Message.ValreRiaRdpAddinMissingLinkText, Message.ValreRiaRdpAddinMissingLinkUrl);
			messageWindow.Append(Message.ValreRiaRdpAddinMissingPostLinkText, MessageWindow.TextFontStyle.Normal);

			// An owner is set only for a nonzero handle; otherwise the dialog has no owner window.
			if (ownerHwnd != 0)
				new WindowInteropHelper(messageWindow).Owner= new IntPtr(ownerHwnd);

			messageWindow.ShowDialog();
		}

		#region ValreRia events
		/// <summary>
		/// Called when the Device sends a message. Forwards the message to the current device adapter.
		/// </summary>
		/// <param name="Message"></param>
		private void Device_MessageEvent(DNDeviceMessageID Message)
		{
			// Reads the adapter under the lock Open uses for its swap, so it gets either the
			// queuing adapter or the final one. The call itself runs outside the lock, so
			// processing a message does not hold the lock.
			DeviceAdapter adapter;
			lock (ExtDeviceIdOf)
				adapter= DeviceAdapter;

			if (adapter != null)
				adapter.ProcessMessageEvent(Message);
		}
		#endregion

		/// <summary>
		/// Static, so the logging state is written once per process even when several instances are
		/// created.
		/// </summary>
		private static bool LoggingStateLogged;

		/// <summary>
		/// initialize the logging mechanisma; no message boxes on error
		/// </summary>
		private void InitLogging()
		{
			// Thread.Name can be assigned only once, so an existing name is kept.
			if (Thread.CurrentThread.Name == null)
				Thread.CurrentThread.Name = "DNRec UI thread";

			try
			{
				// Logging is configured only when LocalBasePath is set, its _DNData subfolder
				// exists and DebugModeLong is nonzero. Any early return leaves logging
				// unconfigured.
				var localBase= ValreRiaIni.LocalBasePath;
				if (string.IsNullOrEmpty(localBase))
					return;
				localBase= Path.Combine(localBase, "_DNData");
				if (!Directory.Exists(localBase))
					return;

				var debugModeLong= ValreRiaIni.DebugModeLong;
				if (debugModeLong == 0)
					return;

				// Mode 8 gives Info. Otherwise bit 0 decides: 2 gives Error, 1 gives Debug, and
				// 4097 (bits 0 and 12) gives Verbose. 4096 alone gives Error, because bit 0 is
				// clear.
				var masterLevel= debugModeLong == 8 ? Logging.Level.Info  // 8 ~ Short strings
					: (debugModeLong & 1) == 0 ? Logging.Level.Error
					: (debugModeLong & 4096) == 4096 ? Logging.Level.Verbose
					: Logging.Level.Debug;

				// Mode 8 takes all topics except Exc; every other mode takes the complement of
				// Topic.None.
				var masterTopics= debugModeLong == 8 ? ~Logging.Topic.Exc : ~Logging.Topic.None;

				// Only mode 8 writes errors to the console; the file level is left to the logging
				// library.
				Logging.SetLogging(localBase, masterLevel: masterLevel, masterTopics: masterTopics,
					fileLevel: null,
					consoleLevel: debugModeLong == 8 ? Logging.Level.Error : (Logging.Level?)null);

				if (Logging.ErrorsLogLevel == Logging.Level.None)
					return;

				// Relies on level order: Debug or any more detailed level also turns on tracing in
				// every DNDevice.
				if (Logging.LogLevel >= Logging.Level.Debug)
					DNDevice.EnableTracingGlobally= true;

				// The previous log file is renamed, and the new name is recorded in the new log.
				var archiveName= Logging.RenameLogFileToArchive();
				if (!string.IsNullOrEmpty(archiveName))
					Logging.Log(Logging.Level.Always, "Renamed old log file to " + archiveName);

				if (!LoggingStateLogged)
				{
					Logging.LogLoggingState("DNFrameworkDevice using DNRemoteDevice version " + ClientUpdate.GetDNRemoteDeviceVersionString() + ": ",
						"; ValreRia's DebugModeLong=" + debugModeLong);

					LoggingStateLogged= true;
				}

				// The unhandled-exception handler needs error logging to be on. The first-chance
				// handler needs warnings logged at Verbose or more.
				if (Logging.ErrorsLogLevel > Logging.Level.None)
					AppDomain.CurrentDomain.UnhandledException += AppDomain_UnhandledException;
				if (Logging.WarningsLogLevel >= Logging.Level.Verbose)
					AppDomain.CurrentDomain.FirstChanceException += AppDomain_FirstChanceException;
			}
			catch { }
		}

		/// <summary>
		/// Set up translation tables to use EnumDevices internally, but provide deprecated ExtDeviceId for the users
		/// (someday back migration may become obsolescent).
		/// </summary>
		private void InitDeviceIdTranslation()
		{
			// Each pair is (internal EnumDevices, external ExtDeviceId). The order decides which
			// internal id the reverse table returns for a shared external id.
			var idMappings = new[]
			{
				Tuple.Create( EnumDevices.USBCommand_NoDevice,                 ExtDeviceId.NoDeviceChoosen ),

				Tuple.Create( EnumDevices.USBDeviceValreRiaFootswitch,         ExtDeviceId.USBDNWDM24 ),
				Tuple.Create( EnumDevices.COMDeviceValreRiaFootswitch,         ExtDeviceId.COMDeviceValreRiaFootswitch ),

				Tuple.Create( EnumDevices.USBFCIDNFootswitchNo1,               ExtDeviceId.USBFCIDNFootswitchNo1 ),
				Tuple.Create( EnumDevices.USBDeviceFCIDNRecordDeviceNo1,       ExtDeviceId.USBFCIDNFootswitchNo1 ),

				Tuple.Create( EnumDevices.USBGrundigCordex,                    ExtDeviceId.USBGrundigCordex ),
				Tuple.Create( EnumDevices.USBGrundigDigta7,                    ExtDeviceId.USBGrundigDigta7 ),
				Tuple.Create( EnumDevices.USBGrundigDigtaPush,                 ExtDeviceId.USBGrundigDigtaPush ),
				Tuple.Create( EnumDevices.USBGrundigDigta7us,                  ExtDeviceId.USBGrundigDigta7us ),
				Tuple.Create( EnumDevices.USB_DEVICE_GRUNDIG_DIGTA415,         ExtDeviceId.USB_DEVICE_GRUNDIG_DIGTA415 ),
				Tuple.Create( EnumDevices.USBGrundig538,                       ExtDeviceId.USB_DEVICE_GRUNDIG_DIGTA415 ),
				Tuple.Create( EnumDevices.USBGrundigSoundBox820,               ExtDeviceId.USBGrundigSoundBox820 ),
				Tuple.Create( EnumDevices.USBGrundigSoundBox830,               ExtDeviceId.USBGrundigSoundBox830 ),
				Tuple.Create( EnumDevices.USBGrundigG540,                      ExtDeviceId.USBGrundigG540 ),
				Tuple.Create( EnumDevices.USBGrundigProMic840,                 ExtDeviceId.USBGrundigProMic840 ),
				Tuple.Create( EnumDevices.USBGrundigProMic840AS,               ExtDeviceId.USBGrundigProMic840 ),
				Tuple.Create( EnumDevices.USBGrundigSonicMic2,                 ExtDeviceId.USBGrundigSonicMic2 ),
				Tuple.Create( EnumDevices.USBGrundigSonicMic2Classic,          ExtDeviceId.USBGrundigSonicMic2Classic ),
				Tuple.Create( EnumDevices.USBGrundigSonicMic3,                 ExtDeviceId.USBGrundigSonicMic3 ),

				Tuple.Create( EnumDevices.USB_DEVICE_OLYMPUS_DR1000,           ExtDeviceId.USB_DEVICE_OLYMPUS_DR1000 ),
				Tuple.Create( EnumDevices.USBOlympusDR1200,                    ExtDeviceId.USBOlympusDR1200 ),
				Tuple.Create( EnumDevices.USB_DEVICE_OLYMPUS_DR2000,           ExtDeviceId.USB_DEVICE_OLYMPUS_DR2000 ),
				Tuple.Create( EnumDevices.USBOlympusDR2100,                    ExtDeviceId.USBOlympusDR2100 ),
				Tuple.Create( EnumDevices.USBOlympusDR2200,                    ExtDeviceId.USBOlympusDR2200 ),
				Tuple.Create( EnumDevices.USBOlympusDR2300,                    ExtDeviceId.USBOlympusDR2300 ),
				Tuple.Create( EnumDevices.USBOlympusRM4010P,                   ExtDeviceId.USBOlympusRM4010P ),
				Tuple.Create( EnumDevices.USBOlympusRM4015P,                   ExtDeviceId.USBOlympusRM4015P ),
				Tuple.Create( EnumDevices.USBOlympusRM4110S,                   ExtDeviceId.USBOlympusRM4110S ),
				Tuple.Create( EnumDevices.USBOlympusQ24,                       ExtDeviceId.USBOlympusQ24 ),
				Tuple.Create( EnumDevices.COMOlympusQ24,                       ExtDeviceId.USBOlympusQ24 ),
				Tuple.Create( EnumDevices.USBOlympusRS28,                      ExtDeviceId.USBOlympusRS28 ),
				Tuple.Create( EnumDevices.USBOlympusRS31,                      ExtDeviceId.USBOlympusRS31 ),
				Tuple.Create( EnumDevices.USBOlympusDS2400,                    ExtDeviceId.USBOlympusDS2400 ),
				Tuple.Create( EnumDevices.USBOlympusDS3300,                    ExtDeviceId.USBOlympusDS3300 ),
				Tuple.Create( EnumDevices.USBOlympusDS3400,                    ExtDeviceId.USBOlympusDS3400 ),
				Tuple.Create( EnumDevices.USBOlympusDS3500,                    ExtDeviceId.USBOlympusDS3500 ),
				Tuple.Create( EnumDevices.USBOlympusDS4000,                    ExtDeviceId.USBOlympusDS4000 ),
				Tuple.Create( EnumDevices.USBOlympusDS5000,                    ExtDeviceId.USBOlympusDS5000 ),
				Tuple.Create( EnumDevices.USBOlympusDS5500,                    ExtDeviceId.USBOlympusDS5500 ),
				Tuple.Create( EnumDevices.USBOlympusDS7000,                    ExtDeviceId.USBOlympusDS7000 ),
				Tuple.Create( EnumDevices.USBOlympusDS9000,                    ExtDeviceId.USBOlympusDS9000 ),
				Tuple.Create( EnumDevices.USBOlympusDS9500,                    ExtDeviceId.USBOlympusDS9500 ),

				Tuple.Create( EnumDevices.USBZentevik3200,                      ExtDeviceId.USBZentevik3200 ),
				Tuple.Create( EnumDevices.USBZentevik3210,                      ExtDeviceId.USBZentevik3210 ),
				Tuple.Create( EnumDevices.USBZentevik3220,                      ExtDeviceId.USBZentevik3220 ),
				Tuple.Create( EnumDevices.USBZentevik3300,                      ExtDeviceId.USBZentevik3300 ),
				Tuple.Create( EnumDevices.USBZentevik3310,                      ExtDeviceId.USBZentevik3310 ),
				Tuple.Create( EnumDevices.USBZentevik3500,                      ExtDeviceId.USBZentevik3500 ),
				Tuple.Create( EnumDevices.USBZentevik3510,                      ExtDeviceId.USBZentevik3510 ),
				Tuple.Create( EnumDevices.USBZentevik3520,                      ExtDeviceId.USBZentevik3520 ),
				Tuple.Create( EnumDevices.USBZentevik3610,                      ExtDeviceId.USBZentevik3610 ),
				Tuple.Create( EnumDevices.USBZentevik3700,                      ExtDeviceId.USBZentevik3700 ),
				Tuple.Create( EnumDevices.USBZentevik3710,                      ExtDeviceId.USBZentevik3710 ),
				Tuple.Create( EnumDevices.USBZentevik3800,                      ExtDeviceId.USBZentevik3800 ),
				Tuple.Create( EnumDevices.USBZentevik3810,                      ExtDeviceId.USBZentevik3810 ),
				Tuple.Create( EnumDevices.USBZentevik5260,                      ExtDeviceId.USBZentevik5260 ),
				Tuple.Create( EnumDevices.USBZentevik6264Citrix,                ExtDeviceId.USBZentevik5262 ),
				Tuple.Create( EnumDevices.USBZentevik5262,                      ExtDeviceId.USBZentevik5262 ),
				Tuple.Create( EnumDevices.USBZentevik5274,                      ExtDeviceId.USBZentevik5274 ),
				Tuple.Create( EnumDevices.USBZentevik5276,                      ExtDeviceId.USBZentevik5276 ),
				Tuple.Create( EnumDevices.USBZentevik5272,                      ExtDeviceId.USBZentevik5272 ),
				Tuple.Create( EnumDevices.USBZentevik6264Grundig,               ExtDeviceId.USBZentevik6264Grundig ),
				Tuple.Create( EnumDevices.COMZentevik6174,                      ExtDeviceId.USBZentevik6174 ),
				Tuple.Create( EnumDevices.USBZentevik6174,                      ExtDeviceId.USBZentevik6174 ),
				Tuple.Create( EnumDevices.USBZentevikAir3000,                   ExtDeviceId.USBZentevikAir3000 ),
				Tuple.Create( EnumDevices.USBZentevikAir3010,                   ExtDeviceId.USBZentevikAir3010 ),
				Tuple.Create( EnumDevices.USBZentevikAir3020,                   ExtDeviceId.USBZentevikAir3020 ),
				Tuple.Create( EnumDevices.USBZentevikAir4000,                   ExtDeviceId.USBZentevikAir4000 ),
				Tuple.Create( EnumDevices.USBZentevikAir4010,                   ExtDeviceId.USBZentevikAir4010 ),
				Tuple.Create( EnumDevices.USBZentevikSpeechOne,                 ExtDeviceId.USBZentevikSpeechOne ),
				Tuple.Create( EnumDevices.USBZentevikACC2310FS,                 ExtDeviceId.USBZentevikACC2310FS ),
				Tuple.Create( EnumDevices.USBZentevikACC2320FS,                 ExtDeviceId.USBZentevikACC2320FS ),
				Tuple.Create( EnumDevices.USBZentevikACC2330FS,                 ExtDeviceId.USBZentevikACC2330FS ),
				Tuple.Create( EnumDevices.USBZentevikPort,                      ExtDeviceId.USBZentevikPort ),

				Tuple.Create( EnumDevices.USBZentevik2210LFH,                   ExtDeviceId.USBZentevik2210LFH ),
				Tuple.Create( EnumDevices.USBZentevik2310LFH,                   ExtDeviceId.USBZentevik2310LFH ),
				Tuple.Create( EnumDevices.USBZentevik2330LFH,                   ExtDeviceId.USBZentevik2330LFH ),

				Tuple.Create( EnumDevices.USBZentevikFootSwCitrix,              ExtDeviceId.GAMZentevikPort ),

				Tuple.Create( EnumDevices.USBDPM6000,                          ExtDeviceId.USBDPM6000 ),
				Tuple.Create( EnumDevices.USBDPM7000,                          ExtDeviceId.USBDPM7000 ),
				Tuple.Create( EnumDevices.USBDPM7200,                          ExtDeviceId.USBDPM7200 ),
				Tuple.Create( EnumDevices.USBDPM8000,                          ExtDeviceId.USBDPM8000 ),
				Tuple.Create( EnumDevices.USBDPM8200,                          ExtDeviceId.USBDPM8200 ),
				Tuple.Create( EnumDevices.USBDPM8500,                          ExtDeviceId.USBDPM8200 ),
				Tuple.Create( EnumDevices.USBDPM8100,                          ExtDeviceId.USBDPM8000 ),
				Tuple.Create( EnumDevices.USBZentevikDPM9400i,                  ExtDeviceId.USBZentevikDPM9400 ),
				Tuple.Create( EnumDevices.USBZentevikDPM9400,                   ExtDeviceId.USBZentevikDPM9400 ),
				Tuple.Create( EnumDevices.USBZentevikDPM9400us,                 ExtDeviceId.USBZentevikDPM9400us ),
				Tuple.Create( EnumDevices.USBZentevikDPM9600,                   ExtDeviceId.USBZentevikDPM9600 ),
				Tuple.Create( EnumDevices.USBZentevikDPM9620,                   ExtDeviceId.USBZentevikDPM9620 ),
				Tuple.Create( EnumDevices.USBZentevikDPM9500,                   ExtDeviceId.USBZentevikDPM9600 ),
				Tuple.Create( EnumDevices.USBZentevikDPM9520,                   ExtDeviceId.USBZentevikDPM9620 ),

				Tuple.Create( EnumDevices.USBInfinity,                         ExtDeviceId.USBInfinity ),
				Tuple.Create( EnumDevices.USBNuancePowerMic3,                  ExtDeviceId.USBNuancePowerMic3 ),
				Tuple.Create( EnumDevices.USBPlantronics_CS60,                 ExtDeviceId.USBPlantronics_CS60 ),
			};

			// Both dictionaries are sized to the number of pairs, which is an upper bound for
			// either.
			ExtDeviceIdOf= new Dictionary<EnumDevices, ExtDeviceId>(idMappings.Length);
			EnumDevicesOf= new Dictionary<ExtDeviceId, EnumDevices>(idMappings.Length);

			foreach (var mapping in idMappings)
			{
				// If an internal id were listed twice, its later pair would win here.
				ExtDeviceIdOf[mapping.Item1]= mapping.Item2;

				// The earlier pair wins in the reverse direction; e.g. USBDPM8000 and USBDPM8100
				// both map to 165, and 165 opens USBDPM8000.
				if (!EnumDevicesOf.ContainsKey(mapping.Item2))
					EnumDevicesOf[mapping.Item2]= mapping.Item1;
			}
		}

		/// <summary>
		/// On .NET Framework this attribute pair lets the handler also see corrupted-state
		/// exceptions. A logging failure is swallowed so the handler itself never throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		[SecurityCritical]
		private void AppDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			try { Logging.Log(Logging.Level.Error, Logging.Topic.Unexpected, string.Format("<Unhandled>: {0}", e.ExceptionObject)); }
			catch { }
		}

		[HandleProcessCorruptedStateExceptions]
		[SecurityCritical]
		private void AppDomain_FirstChanceException(object sender, FirstChanceExceptionEventArgs e)
		{
			// Unsubscribing while logging keeps exceptions thrown inside Logging.Log from
			// re-entering this handler recursively. The handler is attached again afterwards.
			AppDomain.CurrentDomain.FirstChanceException-= AppDomain_FirstChanceException;
			try { Logging.Log(Logging.Level.Verbose, Logging.Topic.Exc, string.Format("<First Chance, informational>: {0}", e.Exception)); }
			catch { }

			AppDomain.CurrentDomain.FirstChanceException+= AppDomain_FirstChanceException;
		}

		/// <summary>
		/// Returns false in every case.
		/// </summary>
		public static bool RecordDeviceIsStereo()
		{
			return false;
		}
	}
}
