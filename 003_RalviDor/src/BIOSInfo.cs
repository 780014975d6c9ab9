/*
 * Reads the Win32_BIOS WMI class and reduces its instances to one BIOSInfo that stands for the
 * machine's BIOS. Compile imports each instance through Import, picks a primary one, attaches the
 * rest to it as ExcessInstances, and marks only the returned object as initialized, so the base
 * class builds an identification only from that object. The identification is the UTF-8 bytes of
 * the serial number alone; the other properties are used only by ToString.
 */
using System.Collections.Generic;
using System.Management;
using System.Text;

namespace RalviDor
{
	public class BIOSInfo : DeviceGroupInfo
	{
		#region Eigenschaften
		/// <summary>
		/// BIOS-Hersteller
		/// </summary>
		public string Manufacturer { get; private set; }
		/// <summary>
		/// BIOS-Typ-Information
		/// </summary>
		public string Caption { get; private set; }
		/// <summary>
		/// BIOS-Beschreibung
		/// </summary>
		public string Description { get; private set; }
		/// <summary>
		/// BIOS-Name
		/// </summary>
		public string Name { get; private set; }
		/// <summary>
		/// BIOS-Version
		/// </summary>
		public string Version { get; private set; }
		/// <summary>
		/// BIOS-Priorität
		/// </summary>
		public bool IsPrimary { get; private set; }
		/// <summary>
		/// BIOS-Produktnummer
		/// </summary>
		public string SerialNumber { get; private set; }
		/// <summary>
		/// Zusätzliche BIOS-Instanzen, falls vorhanden
		/// </summary>
		public BIOSInfo[] ExcessInstances { get; private set; }
		#endregion

		#region Auffrischung
		/// <summary>
		/// Group letter that DeviceInfo puts in front of this group's Id when it builds its device
		/// IDs.
		/// </summary>
		private const string initials = "B";
		/// <summary>
		/// Schlüsselzeichen der Gruppe eindeutig für alle Geräte-Eigenschaften
		/// </summary>
		public override string Initials => initials;
		#endregion

		#region Erstellung
		/// <summary>
		/// Erstellt BIOS-Informationen
		/// </summary>
		/// <returns>BIOS-Informationen</returns>
		public static BIOSInfo Compile()
		{
			using (ManagementClass biosClass = new ManagementClass("Win32_BIOS"))
				using (ManagementObjectCollection allBios = biosClass.GetInstances())
				{
					// With no instances an uninitialized object is returned, so the base class
					// gives an empty Id and a null Identification for this group.
					if (allBios.Count <= 0)
						return new BIOSInfo();
					List<BIOSInfo> bioss = new List<BIOSInfo>(allBios.Count);
					// Instanzen importieren
					int primaryIndex = -1;
					foreach (ManagementBaseObject bios in allBios)
					{
						BIOSInfo newBios = Import(bios);
						bios.Dispose();
						// Only the first instance that reports PrimaryBIOS is remembered. Its
						// index is taken before Add, so it matches the instance's position in the
						// list.
						if (primaryIndex == -1 && newBios.IsPrimary)
							primaryIndex = bioss.Count;
						bioss.Add(newBios);
					}
					// If no instance reports PrimaryBIOS, the first one imported is used.
					if (primaryIndex == -1)
						primaryIndex = 0;
					// primäre Instanz verwenden und ggf. andere zuordnen
					BIOSInfo bios1 = bioss[primaryIndex];
					bioss.RemoveAt(primaryIndex);
					// ExcessInstances stays null when there is a single instance, and ToString
					// relies on that to skip the count warning. The extra objects are never marked
					// initialized.
					if (bioss.Count > 0)
						bios1.ExcessInstances = bioss.ToArray();
					bios1.initialized = true;
					return bios1;
				}
		}
		#endregion

		#region Ausgabe
		/// <summary>
		/// Textform der BIOS-Information
		/// </summary>
		/// <returns>BIOS-Information als Text</returns>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			if (ExcessInstances != null)
				sb.Append("! ").Append(ExcessInstances.Length + 1).AppendLine(" BIOS-Instanzen gefunden!");
			sb.Append(Initials).Append(" BIOS: ").Append(TSN(Manufacturer))
				.Append(" \"").Append(TSN(Caption))
				.Append("\" Version \"").Append(TSN(Version))
				.Append("\" (").Append(IsPrimary ? "" : "nicht ").AppendLine("primär)");
			sb.Append("\tSerialNumber: ").AppendLine(TSN(SerialNumber));
			if (ExcessInstances != null)
				for (int i = 0; i < ExcessInstances.Length; ++i)
					sb.Append("#").Append(i).Append(" ").Append(ExcessInstances[i]);
			return sb.ToString();
		}
		#endregion

		#region Erzeugung der ID
		/// <summary>
		/// A missing serial number is hashed as the text "&lt;null&gt;", so every BIOS without one
		/// produces the same bytes.
		/// </summary>
		protected override byte[] CreateIdentification() => Encoding.UTF8.GetBytes(CreateIdentificationString());
		/// <summary>
		/// Erzeugt die schriftliche Darstellung der Eigenschaften
		/// </summary>
		/// <returns>Eindeutige schriftliche Darstellung der Eigenschaften</returns>
		protected override string CreateIdentificationString() => TSN(SerialNumber);
		#endregion

		#region Hilfsprozeduren
		/// <summary>
		/// Properties that are absent or not strings become null through 'as'; a null PrimaryBIOS
		/// counts as false.
		/// </summary>
		private static BIOSInfo Import(ManagementBaseObject bios) => new BIOSInfo
		{
			Manufacturer = bios["Manufacturer"] as string,
			Caption = bios["Caption"] as string,
			Description = bios["Description"] as string,
			Name = bios["Name"] as string,
			Version = bios["Version"] as string,
			IsPrimary = bios["PrimaryBIOS"] != null && (bool)bios["PrimaryBIOS"],
			SerialNumber = bios["SerialNumber"] as string
		};
		#endregion
	}
}
