using Microsoft.Win32;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace RalviDor
{
	/// <summary>
	/// Rechnergebundene Informationen zur eindeutigen ID-Erzeugung
	/// </summary>
	public class DeviceInfo
	{
		#region Konstruktion

		/// <summary>
		/// Zeichen pro Hash S1 zur ID-Erzeugung
		/// </summary>
		public int HashCharsPerGroup
		{
			// Values below 1 are raised to 1, so every group contributes at least one hash
			// character after its initials.
			get => hashCharsPerGroup;
			set
			{
				if (value < 1)
					value = 1;
				hashCharsPerGroup = value;
			}
		}
		/// <summary>
		/// Base85 of a 20-byte SHA1 hash yields 25 characters, so 15 keeps the first 15 of them per
		/// group.
		/// </summary>
		int hashCharsPerGroup = 15;

		#region Ergebnisse

		/// <summary>
		/// Index order 0..6 is CPU, BIOS, mainboard, product, OS, registry, WinUser;
		/// CompileDeviceGroup and the CreateDeviceId flags use the same positions.
		/// </summary>
		private DeviceGroupInfo[] DeviceGroups => deviceGroups ??= new DeviceGroupInfo[7];
		DeviceGroupInfo[] deviceGroups;

		/// <summary>
		/// Soll CPU-Info ermittelt werden?
		/// </summary>
		public bool CompileCPUInfo
		{
			get => CompileDeviceGroup[0];
			private set => CompileDeviceGroup[0] = value;
		}

		/// <summary>
		/// Soll BIOS-Info ermittelt werden?
		/// </summary>
		public bool CompileBIOSInfo
		{
			get => CompileDeviceGroup[1];
			private set => CompileDeviceGroup[1] = value;
		}

		/// <summary>
		/// Soll Mainboard-Info ermittelt werden?
		/// </summary>
		public bool CompileMainboardInfo
		{
			get => CompileDeviceGroup[2];
			private set => CompileDeviceGroup[2] = value;
		}

		/// <summary>
		/// Soll Product-Info ermittelt werden?
		/// </summary>
		public bool CompileProductInfo
		{
			get => CompileDeviceGroup[3];
			private set => CompileDeviceGroup[3] = value;
		}

		/// <summary>
		/// Soll OS-Info ermittelt werden?
		/// </summary>
		public bool CompileOSInfo
		{
			get => CompileDeviceGroup[4];
			private set => CompileDeviceGroup[4] = value;
		}

		/// <summary>
		/// Soll Registry-Info ermittelt werden?
		/// </summary>
		public bool CompileRegistryInfo
		{
			get => CompileDeviceGroup[5];
			private set => CompileDeviceGroup[5] = value;
		}

		/// <summary>
		/// Soll WinUser-Info ermittelt werden?
		/// </summary>
		public bool CompileWinUserInfo
		{
			get => CompileDeviceGroup[6];
			private set => CompileDeviceGroup[6] = value;
		}

		/// <summary>
		/// All seven groups default to enabled, and the setters are private, so every group is
		/// compiled unless this class changes the flags itself.
		/// </summary>
		private bool[] CompileDeviceGroup => _compileDeviceGroup ??= new bool[] { true, true, true, true, true, true, true };
		private bool[] _compileDeviceGroup;

		/// <summary>
		/// Zeitpunkt des Erstellens
		/// </summary>
		public DateTime Time { get; private set; }

		/// <summary>
		/// Prozessorinformationen
		/// </summary>
		public CPUInfo CPUInfo { get => DeviceGroups[0] as CPUInfo; private set => DeviceGroups[0] = value; }

		/// <summary>
		/// BIOS-Info
		/// </summary>
		public BIOSInfo BIOSInfo { get => DeviceGroups[1] as BIOSInfo; private set => DeviceGroups[1] = value; }

		/// <summary>
		/// Mainboard-Info
		/// </summary>
		public MainboardInfo MainboardInfo { get => DeviceGroups[2] as MainboardInfo; private set => DeviceGroups[2] = value; }

		/// <summary>
		/// Produktinformation
		/// </summary>
		public ProductInfo ProductInfo { get => DeviceGroups[3] as ProductInfo; private set => DeviceGroups[3] = value; }

		/// <summary>
		/// OS-Info
		/// </summary>
		public OSInfo OSInfo { get => DeviceGroups[4] as OSInfo; private set => DeviceGroups[4] = value; }

		/// <summary>
		/// Registry-Info
		/// </summary>
		public RegistryInfo RegistryInfo { get => DeviceGroups[5] as RegistryInfo; private set => DeviceGroups[5] = value; }

		/// <summary>
		/// WinUser-Info
		/// </summary>
		public WinUserInfo WinUserInfo { get => DeviceGroups[6] as WinUserInfo; private set => DeviceGroups[6] = value; }

		/// <summary>
		/// Dauer der letzten vollständigen Erstellung
		/// </summary>
		public TimeSpan Duration { get; private set; }
		#endregion
		#endregion

		#region Fertige Anwender-Geräte-IDs
		/// <summary>
		/// Geräte-ID basierend auf allen zugelassenen Geräte-Eigenschaften,
		/// vgl. DeviceId
		/// </summary>
		public string DeviceId => _deviceId ??= CreateDeviceId(true, true, true, true, false, true, true);
		/// <summary>
		/// Each ID is built once and cached; calling CompileInfo again does not clear these caches,
		/// so they keep the values from the first read.
		/// </summary>
		private string _deviceId;

		/// <summary>
		/// Geräte-ID für DNOffice-Hardwareschlüssel basierend auf ermittelten Geräte-Eigenschaften,
		/// vgl. DNOfficeDeviceId
		/// </summary>
		public string DNOfficeDeviceID => _dnOfficeDeviceId ??= CreateDeviceId(true, true, true, true, false, true, false);
		private string _dnOfficeDeviceId;

		/// <summary>
		/// Originale Geräte-ID basierend auf Einzel-Hash-Instanzen
		/// vgl. DeviceId
		/// </summary>
		public string OriginalDeviceID => _originalDeviceId ??= CreateDeviceId(true, true, true, true, true, true, true);
		private string _originalDeviceId;

		/// <summary>
		/// Orignale Geräte-ID für DNOffice-Hardwareschlüssel basierend auf Einzel-Hash-Instanzen
		/// vgl. DNofficeDeviceId
		/// </summary>
		public string OriginalDNOfficeDeviceID => _originalDNOfficeDeviceId ??= CreateDeviceId(true, true, true, true, true, true, false);
		private string _originalDNOfficeDeviceId;
		#endregion

		#region Debug
		public static string debugName { get => "DeviceID:DeviceInfo"; set { } }
		#endregion

		#region Erstellung
		/// <summary>
		/// Erstellt neue Geräteinformationen
		/// </summary>
		/// <returns>Neue Geräteinformationen</returns>
		public static DeviceInfo Compile()
		{
			DeviceInfo deviceInfo = new DeviceInfo();
			deviceInfo.CompileInfo();
			return deviceInfo;
		}

		/// <summary>
		/// Erstellt neue Geräteinformationen durch Löschen älterer Informationen
		/// </summary>
		public void CompileInfo()
		{
			DebugFile.SetDebugText(debugName, 16, "CompileInfo", "Start...");
			// Time is taken before the first query so Duration covers all seven groups.
			Time = DateTime.Now;
			DebugFile.SetDebugText(debugName, 16, "CompileInfo", "CPU...");
			// A disabled group still gets an empty, uninitialized instance so that deviceGroups
			// has no null entries; its Id is then "".
			CPUInfo = CompileCPUInfo ? CPUInfo.Compile() : new CPUInfo();
			DebugFile.SetDebugText(debugName, 16, "CompileInfo", "Bios...");
			BIOSInfo = CompileBIOSInfo ? BIOSInfo.Compile() : new BIOSInfo();
			DebugFile.SetDebugText(debugName, 16, "CompileInfo", "MainBoard0...");
			MainboardInfo = CompileMainboardInfo ? MainboardInfo.Compile() : new MainboardInfo();
			DebugFile.SetDebugText(debugName, 16, "CompileInfo", "Product...");
			ProductInfo = CompileProductInfo ? ProductInfo.Compile() : new ProductInfo();
			DebugFile.SetDebugText(debugName, 16, "CompileInfo", "OSInfo...");
			OSInfo = CompileOSInfo ? OSInfo.Compile() : new OSInfo();
			DebugFile.SetDebugText(debugName, 16, "CompileInfo", "RegistryInfo...");
			RegistryInfo = CompileRegistryInfo ? RegistryInfo.Compile() : new RegistryInfo();
			DebugFile.SetDebugText(debugName, 16, "CompileInfo", "WinUserInfo...");
			WinUserInfo = CompileWinUserInfo ? WinUserInfo.Compile() : new WinUserInfo();
			// Wall-clock difference, so a clock change during compilation distorts Duration.
			Duration = DateTime.Now - Time;
			DebugFile.SetDebugText(debugName, 16, "CompileInfo", "Ende...");
		}
		#endregion

		#region Ausgabe
		/// <summary>
		/// Textform der Geräteinformation
		/// </summary>
		/// <returns>Geräteinformation als Text</returns>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Geräte-ID ermittelt für ");
			sb.Append(DeviceGroupInfo.TSN(Environment.UserDomainName) + @"\" + DeviceGroupInfo.TSN(Environment.UserName));
			sb.Append(" auf ");
			sb.Append(DeviceGroupInfo.TSN(Environment.MachineName));
			if (Helper.IsTerminalServer)
				sb.Append(" (Terminalserver)");
			sb.Append(" am ").Append(Time);
			sb.Append(" in ").Append((int)Duration.TotalMilliseconds).AppendLine(" ms");
			// Disabled groups print only their initials, so the report shows which groups took no
			// part in the ID.
			for (int i = 0; i < DeviceGroups.Length; ++i)
			{
				DeviceGroupInfo d = DeviceGroups[i];
				if (d == null)
				{
					sb.AppendLine("? ID-Gruppe unbenutzt");
					continue;
				}
				if (!CompileDeviceGroup[i])
				{
					sb.Append(d.Initials).AppendLine(" ID-Gruppe unbenutzt");
					continue;
				}
				sb.Append(d);
			}
			// Reading the IDs here builds and caches them if they were not read before.
			sb.Append("Geräte-ID: ").AppendLine(DeviceId);
			sb.Append("Geräte-ID für DNOffice: ").AppendLine(DNOfficeDeviceID);
			sb.Append("Ursprüngliche Geräte-ID: ").AppendLine(OriginalDeviceID);
			return sb.ToString();
		}

		/// <summary>
		/// Vollständige Rohform der ermittelten ID für den Entwicklungsbedarf
		/// </summary>
		/// <returns>Rohform der Geräte-ID</returns>
		public string FullDeviceId()
		{
			// Uses the raw field and the full, untruncated Id; it throws if CompileInfo has not
			// run, because deviceGroups is still null then.
			return string.Join(" ", from dg in deviceGroups select dg.Initials + dg.Id);
		}
		#endregion

		/// <summary>
		/// Erstellt einem ID-String
		/// </summary>
		/// <param name="useCPUInfo">CPident-IDs verarbeiten</param>
		/// <param name="useBIOSInfo">BIOS-ID verarbeiten</param>
		/// <param name="useMainboardInfo">Mainboard-ID verarbeiten</param>
		/// <param name="useProductInfo">Produkt-ID verarbeiten</param>
		/// <param name="useOSInfo">OS-ID verarbeiten</param>
		/// <param name="useRegistryInfo">Registry-ID verarbeiten</param>
		/// <param name="useWinUserInfo">Anwenderinformationen-ID verarbeiten</param>
		/// <returns>ID der Geräteinformationen</returns>
		private string CreateDeviceId(bool useCPUInfo = true, bool useBIOSInfo = true, bool useMainboardInfo = true, bool useProductInfo = true, bool useOSInfo = true, bool useRegistryInfo = true, bool useWinUserInfo = true)
		{
			// Array order must match the DeviceGroups index order, from CPU through WinUser.
			return CreateDeviceId(new bool[] { useCPUInfo, useBIOSInfo, useMainboardInfo, useProductInfo, useOSInfo, useRegistryInfo, useWinUserInfo });
		}

		/// <summary>
		/// Erstellt einem ID-String
		/// </summary>
		/// <param name="useDeviceGroup">Gruppen-IDs verarbeiten</param>
		/// <returns>ID der Geräteinformationen</returns>
		private string CreateDeviceId(bool[] useDeviceGroup)
		{
			// A disabled group still adds its initials with an empty Id, for example "C" alone.
			// Example: with 15 chars per group the result reads like "Cxxxxxxxxxxxxxxx
			// Bxxxxxxxxxxxxxxx ...".
			return string.Join(" ", deviceGroups
				.Where((dg, i) => useDeviceGroup[i])
				.Select(dg => dg.Initials + dg.Id.Substring(0, Math.Min(HashCharsPerGroup, dg.Id.Length))));
		}
	}
}
