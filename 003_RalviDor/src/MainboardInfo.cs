/*
 * Reads the Win32_BaseBoard WMI class and reduces its instances to one MainboardInfo, chosen by
 * the power and hosting-board flags, with the others kept as ExcessInstances. Only the chosen
 * object is marked initialized, so only it gets an identification from the base class. The
 * identification combines product and serial number; manufacturer, version and the flags appear
 * only in ToString.
 */
using System.Collections.Generic;
using System.Management;
using System.Text;

namespace RalviDor
{
	public class MainboardInfo : DeviceGroupInfo
	{
		#region Eigenschaften
		/// <summary>
		/// Mainboard-Hersteller
		/// </summary>
		public string Manufacturer { get; private set; }
		/// <summary>
		/// Mainboard-Version
		/// </summary>
		public string Version { get; private set; }
		/// <summary>
		/// Ist Substrat für andere Hardwarekomponenten
		/// </summary>
		public bool IsHostingBoard { get; private set; }
		/// <summary>
		/// Ist Mainboard mit Strom versorgt
		/// </summary>
		public bool IsPoweredOn { get; private set; }
		/// <summary>
		/// Produktbeschreibung
		/// </summary>
		public string Product { get; private set; }
		/// <summary>
		/// Mainboard-Produktnummer
		/// </summary>
		public string SerialNumber { get; private set; }
		/// <summary>
		/// Zusätzliche Mainboard-Instanzen, falls vorhanden
		/// </summary>
		public MainboardInfo[] ExcessInstances { get; private set; }
		#endregion

		#region Auffrischung
		/// <summary>
		/// Letter that DeviceInfo prefixes to this group's Id.
		/// </summary>
		private const string initials = "M";
		/// <summary>
		/// Schlüsselzeichen der Gruppe eindeutig für alle Geräte-Eigenschaften
		/// </summary>
		public override string Initials => initials;
		#endregion

		#region Erstellung
		/// <summary>
		/// Erstellt Mainboard-Informationen
		/// </summary>
		/// <returns>Mainboard-Informationen</returns>
		public static MainboardInfo Compile()
		{
			using (ManagementClass mainboardClass = new ManagementClass("Win32_BaseBoard"))
				using (ManagementObjectCollection allMainboards = mainboardClass.GetInstances())
				{
					// With no instances an uninitialized object is returned, which gives an empty
					// Id.
					if (allMainboards.Count <= 0)
						return new MainboardInfo();
					List<MainboardInfo> mainboards = new List<MainboardInfo>(allMainboards.Count);
					// Instanzen importieren
					int primaryIndex = -1;
					// Two candidates are tracked: primaryIndex for the best powered board and
					// primaryIndexHosting for a hosting board. The ranking is: powered hosting
					// board, then powered board, then unpowered hosting board, then the first
					// instance.
					int primaryIndexHosting = -1;
					foreach (ManagementBaseObject mainboard in allMainboards)
					{
						MainboardInfo newMainboard = Import(mainboard);
						mainboard.Dispose();
						if (newMainboard.IsPoweredOn)
						{
							if (newMainboard.IsHostingBoard)
							{ // an, hostingboard
								// A powered hosting board takes over unless the current primary is
								// already a powered hosting board, so the first such board wins.
								// Example: [powered non-hosting, unpowered hosting, powered
								// hosting] sets 0 after the first board, keeps 0 for the second,
								// and moves to 2 for the third.
								if (primaryIndex == -1 || primaryIndex != primaryIndexHosting)
									primaryIndexHosting = primaryIndex = mainboards.Count;
							}
							else if (primaryIndex == -1)
								// an
								primaryIndex = mainboards.Count;
						}
						else if (primaryIndex == -1 && primaryIndexHosting == -1 && newMainboard.IsHostingBoard)
							// ueberhaupt hostingboard
							primaryIndexHosting = mainboards.Count;
						mainboards.Add(newMainboard);
					}
					// If nothing is powered, the unpowered hosting board is used if one was seen,
					// otherwise index 0.
					if (primaryIndex == -1)
						primaryIndex = primaryIndexHosting == -1 ? 0 : primaryIndexHosting;
					// primäre Instanz verwenden und ggf. andere zuordnen
					MainboardInfo mainboard1 = mainboards[primaryIndex];
					mainboards.RemoveAt(primaryIndex);
					// ExcessInstances stays null for a single board; the removed extra boards keep
					// initialized false.
					if (mainboards.Count > 0)
						mainboard1.ExcessInstances = mainboards.ToArray();
					mainboard1.initialized = true;
					return mainboard1;
				}
		}
		#endregion

		#region Ausgabe
		/// <summary>
		/// Textform der Mainboard-Information
		/// </summary>
		/// <returns>Mainboard-Information als Text</returns>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			if (ExcessInstances != null)
				sb.Append("! ").Append(ExcessInstances.Length + 1).AppendLine(" Mainboard-Instanzen gefunden!");
			sb.Append(Initials).Append(" Mainboard: ").Append(TSN(Manufacturer))
				.Append(" Version \"").Append(TSN(Version))
				.Append("\" (").Append(IsHostingBoard ? "" : "nicht ").Append("HostingBoard, ").Append(IsPoweredOn ? "an" : "aus").AppendLine(")");
			sb.Append("\tProduct: ").AppendLine(TSN(Product));
			sb.Append("\tSerialNumber: ").AppendLine(TSN(SerialNumber));
			if (ExcessInstances != null)
				for (int i = 0; i < ExcessInstances.Length; ++i)
					sb.Append("#").Append(i).Append(" ").Append(ExcessInstances[i]);
			return sb.ToString();
		}
		#endregion

		#region Erzeugung der ID
		/// <summary>
		/// Product and serial number are concatenated without a separator, with each null shown as
		/// "&lt;null&gt;". The text form below separates them with a space instead.
		/// </summary>
		protected override byte[] CreateIdentification() => Encoding.UTF8.GetBytes(TSN(Product) + TSN(SerialNumber));
		/// <summary>
		/// Erzeugt die schriftliche Darstellung der Eigenschaften
		/// </summary>
		/// <returns>Eindeutige schriftliche Darstellung der Eigenschaften</returns>
		protected override string CreateIdentificationString() => string.Join(" ", new string[] { TSN(Product), TSN(SerialNumber) });
		#endregion

		#region Hilfsprozeduren
		/// <summary>
		/// Missing or non-string values become null; a missing HostingBoard or PoweredOn counts as
		/// false.
		/// </summary>
		private static MainboardInfo Import(ManagementBaseObject mainboard) => new MainboardInfo
		{
			Manufacturer = mainboard["Manufacturer"] as string,
			Version = mainboard["Version"] as string,
			IsHostingBoard = mainboard["HostingBoard"] != null && (bool)mainboard["HostingBoard"],
			IsPoweredOn = mainboard["PoweredOn"] != null && (bool)mainboard["PoweredOn"],
			Product = mainboard["Product"] as string,
			SerialNumber = mainboard["SerialNumber"] as string
		};
		#endregion
	}
}
