/*
 * Collects every Win32_Processor instance from WMI into a private array and derives one
 * identification for all processors together. CompileInfo replaces the array with one entry per
 * instance. It copies the string properties directly and keeps the two numeric ones only when they
 * unbox as ushort. It then marks the object initialized, even when no processor was found. The
 * per-index accessors read from that array, so CompileInfo must run before they are used.
 * CreateIdentification and CreateIdentificationString join the per-processor forms in array order,
 * so a different WMI enumeration order changes the result.
 */
using System.Management;
using System.Text;

namespace RalviDor
{
	public class CPUInfo : DeviceGroupInfo
	{
		#region Eigenschaften
		/// <summary>
		/// Holds one processor's WMI values. Its two identification methods use only Family,
		/// UniqueId and ProcessorId.
		/// </summary>
		private class CPUInstance
		{
			public string Manufacturer { get; set; }
			public string Caption { get; set; }
			public string Description { get; set; }
			public string Name { get; set; }
			public string SystemName { get; set; }
			public string DeviceID { get; set; }
			public ushort? ProcessorType { get; set; }
			public ushort? Family { get; set; }
			public string UniqueId { get; set; }
			public string ProcessorId { get; set; }

			public override string ToString()
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("Prozessor ").Append(TSN(DeviceID))
					.Append(" (").Append(TSN(ProcessorType)).Append("): ")
					.Append(TSN(Manufacturer))
					.Append(" - ").Append(TSN(Caption))
					.Append(" \"").Append(TSN(Name))
					.Append("\" in \"").Append(TSN(SystemName))
					.AppendLine("\"");
				sb.Append("\tFamily/UniqueId: ").Append(TSN(Family)).Append("/").AppendLine(TSN(UniqueId));
				sb.Append("\tProcessorId: ").AppendLine(TSN(ProcessorId));
				return sb.ToString();
			}

			/// <summary>
			/// Layout: two bytes of Family, high byte first, then the UTF-8 bytes of UniqueId
			/// followed by ProcessorId. For Family 300 (0x012C) the prefix is 0x01, 0x2C. A null
			/// Family leaves both bytes zero, and each null string contributes the bytes of
			/// "&lt;null&gt;".
			/// </summary>
			public byte[] Identification()
			{
				string str = TSN(UniqueId) + TSN(ProcessorId);
				// The buffer is sized from the exact UTF-8 byte count, so the encoded string fills
				// it from offset 2 to the end.
				byte[] result = new byte[2 + Encoding.UTF8.GetByteCount(str)];
				if (Family.HasValue)
				{
					result[0] = (byte)(Family.Value >> 8);
					result[1] = (byte)Family.Value;
				}
				Encoding.UTF8.GetBytes(str, 0, str.Length, result, 2);
				return result;
			}

			/// <summary>
			/// The text form uses the same three values, separated by spaces, with "&lt;null&gt;"
			/// for any that is missing.
			/// </summary>
			public string IdentificationString() => string.Join(" ", new string[] { TSN(Family), TSN(UniqueId), TSN(ProcessorId) });
		}

		/// <summary>
		/// Null until CompileInfo runs. Count treats null as zero, while the index accessors would
		/// throw.
		/// </summary>
		private CPUInstance[] CPUs;
		/// <summary>
		/// Anzahl der Prozessoren
		/// </summary>
		public int Count => CPUs != null ? CPUs.Length : 0;
		#endregion

		#region Auffrischung
		private const string initials = "C";
		/// <summary>
		/// Schlüsselzeichen der Gruppe eindeutig für alle Geräte-Eigenschaften
		/// </summary>
		public override string Initials => initials;

		/// <summary>
		/// Hersteller
		/// </summary>
		/// <param name="index">Gewünschte Prozessornummer</param>
		public string Manufacturer(int index) => CPUs[index].Manufacturer;
		/// <summary>
		/// Kurzbeschreibung
		/// </summary>
		/// <param name="index">Gewünschte Prozessornummer</param>
		public string Caption(int index) => CPUs[index].Caption;
		/// <summary>
		///Langbeschreibung
		/// </summary>
		/// <param name="index">Gewünschte Prozessornummer</param>
		public string Description(int index) => CPUs[index].Description;
		/// <summary>
		/// Name
		/// </summary>
		/// <param name="index">Gewünschte Prozessornummer</param>
		public string Name(int index) => CPUs[index].Name;
		/// <summary>
		/// Name des Systems
		/// </summary>
		/// <param name="index">Gewünschte Prozessornummer</param>
		public string SystemName(int index) => CPUs[index].SystemName;
		/// <summary>
		/// Gerätebezeichnung
		/// </summary>
		/// <param name="index">Gewünschte Prozessornummer</param>
		public string DeviceID(int index) => CPUs[index].DeviceID;
		/// <summary>
		/// Prozessortyp
		/// </summary>
		/// <param name="index">Gewünschte Prozessornummer</param>
		public ushort? ProcessorType(int index) => CPUs[index].ProcessorType;
		/// <summary>
		/// Prozessorfamilie
		/// </summary>
		/// <param name="index">Gewünschte Prozessornummer</param>
		public ushort? Family(int index) => CPUs[index].Family;
		/// <summary>
		/// Eindeutigkeit des Prozessors
		/// </summary>
		/// <param name="index">Gewünschte Prozessornummer</param>
		public string UniqueId(int index) => CPUs[index].UniqueId;
		/// <summary>
		/// Prozessornummer
		/// </summary>
		/// <param name="index">Gewünschte Prozessornummer</param>
		public string ProcessorId(int index) => CPUs[index].ProcessorId;
		#endregion

		#region Erstellung
		/// <summary>
		/// Erstellt Prozessorinformationen
		/// </summary>
		/// <returns>Prozessorinformationen</returns>
		public static CPUInfo Compile()
		{
			CPUInfo cpu = new CPUInfo();
			cpu.CompileInfo();
			return cpu;
		}

		/// <summary>
		/// Erstellt neue Prozessorinformationen durch Löschen älterer Informationen
		/// </summary>
		public void CompileInfo()
		{
			// Info setzen
			using (ManagementClass cpuClass = new ManagementClass("Win32_Processor"))
			{
				using (ManagementObjectCollection allInstances = cpuClass.GetInstances())
				{
					// A fresh array sized to the instance count replaces any earlier result, so a
					// repeated call discards the previous processors.
					CPUs = new CPUInstance[allInstances.Count];
					int i = 0;
					foreach (ManagementBaseObject cpu in allInstances)
					{
						object property;
						CPUInstance newCPU = new CPUInstance
						{
							Manufacturer = cpu["Manufacturer"] as string,
							Caption = cpu["Caption"] as string,
							Description = cpu["Description"] as string,
							Name = cpu["Name"] as string,
							SystemName = cpu["SystemName"] as string,
							DeviceID = cpu["DeviceID"] as string,
							ProcessorType = null,
							Family = null,
							UniqueId = cpu["UniqueId"] as string,
							ProcessorId = cpu["ProcessorId"] as string
						};
						property = cpu["ProcessorType"];
						if (property != null)
						{
							try
							{
								// Unboxing requires the boxed value to be exactly ushort. Any
								// other type throws, the exception is swallowed, and the property
								// stays null.
								newCPU.ProcessorType = (ushort)property;
							}
							catch
							{
							}
						}
						property = cpu["Family"];
						if (property != null)
						{
							try
							{
								newCPU.Family = (ushort)property;
							}
							catch
							{
							}
						}
						CPUs[i++] = newCPU;
						cpu.Dispose();
					}
				}
			}
			// vollständige Infos setzen
			initialized = true;
		}
		#endregion

		#region Ausgabe
		/// <summary>
		/// Textform der Prozessorinformation
		/// </summary>
		/// <returns>Prozessorinformation als Text</returns>
		public override string ToString()
		{
			if (Count == 0)
				return Initials + " 0 Prozessoren";
			StringBuilder sb = new StringBuilder();
			// A single processor prints on the group line. Several processors get a count line,
			// and each block is prefixed with its zero-based index.
			if (CPUs.Length == 1)
				sb.Append(Initials).Append(" ").Append(CPUs[0]);
			else
			{
				sb.Append(Initials).Append(" ").Append(CPUs.Length).AppendLine(" Prozessoren:");
				for (int i = 0; i < CPUs.Length; ++i)
					sb.Append("#").Append(i).Append(" ").Append(CPUs[i]);
			}
			return sb.ToString();
		}
		#endregion

		#region Erzeugung der ID
		protected override byte[] CreateIdentification()
		{
			// With no processors the bytes of "<null>" are returned, so every machine without
			// processors shares this identification.
			if (Count == 0)
				return Encoding.UTF8.GetBytes("<null>");
			byte[][] bytes = new byte[CPUs.Length][];
			int totalBytes = 0;
			// The first pass collects each processor's bytes and the total length, so the second
			// pass can copy them into one array without resizing.
			for (int i = 0; i < CPUs.Length; ++i)
			{
				bytes[i] = CPUs[i].Identification();
				totalBytes += bytes[i].Length;
			}
			byte[] result = new byte[totalBytes];
			int tocopy = 0;
			for (int i = 0; i < CPUs.Length; ++i)
			{
				bytes[i].CopyTo(result, tocopy);
				tocopy += bytes[i].Length;
			}
			return result;
		}

		/// <summary>
		/// Erzeugt die schriftliche Darstellung der Eigenschaften
		/// </summary>
		/// <returns>Eindeutige schriftliche Darstellung der Eigenschaften</returns>
		protected override string CreateIdentificationString()
		{
			if (Count == 0)
				return "";
			StringBuilder usedProc = new StringBuilder();
			foreach (CPUInstance cpu in CPUs)
				usedProc.Append(cpu.IdentificationString()).Append(" ");
			// Each entry adds a trailing space, and cutting the last character removes only the
			// final one. Count is checked above because an empty builder would give a length of -1
			// here.
			return usedProc.ToString(0, usedProc.Length - 1);
		}
		#endregion
	}
}
