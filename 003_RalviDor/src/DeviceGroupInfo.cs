using System.Security.Cryptography;
using System.Text;

namespace RalviDor
{
	/// <summary>
	/// Abfragen, mit denen eindeutige Hardware-ID ermittelt werden [inkl. Einige WMI-Klassen der 'Root\cimv2'-Datenbank]
	/// </summary>
	public abstract class DeviceGroupInfo
	{
		/// <summary>
		/// Set only by a successful Compile; until then Id is "" and the identification properties
		/// are null.
		/// </summary>
		protected bool initialized;

		#region Eigenschaften
		/// <summary>
		/// Schlüsselzeichen der Gruppe eindeutig für alle Geräte-Eigenschaften
		/// </summary>
		public virtual string Initials => "?";

		private string identificationString;

		/// <summary>
		/// Eindeutige schriftliche Darstellung der Eigenschaften, falls bestimmbar
		/// </summary>
		public string IdentificationString => initialized ? identificationString ??= CreateIdentificationString() : null;

		private byte[] identification;

		/// <summary>
		/// Eindeutige byteweise Darstellung der Eigenschaften, falls bestimmbar
		/// </summary>
		public byte[] Identification => initialized ? identification ??= CreateIdentification() : null;

		private string id;

		/// <summary>
		/// Identifikation, falls bestimmbar
		/// </summary>
		public string Id => !initialized ? "" : id ??= CreateId();

		/// <summary>
		/// Erzeugt die Identifikation
		/// </summary>
		/// <returns>Identifikation</returns>
		protected virtual string CreateId() => Base85Encode(Hash(Identification));

		/// <summary>
		/// Erzeugt die Identifikation
		/// </summary>
		/// <returns>Identifikation</returns>
		protected abstract byte[] CreateIdentification();

		/// <summary>
		/// Erzeugt die schriftliche Darstellung der Eigenschaften
		/// </summary>
		/// <returns>Eindeutige schriftliche Darstellung der Eigenschaften</returns>
		protected abstract string CreateIdentificationString();
		#endregion

		#region Hilfsprozeduren, von statischen Klassen genutzt
		/// <summary>
		/// 85 symbols without quote, apostrophe, backslash and space, so the ID can be joined with
		/// spaces and quoted without escaping.
		/// </summary>
		public const string Base85Characters = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz!#%&()*+,-./:;=?@^_{|}~";
		public const string IdGroupSeparator = " ";

		/// <summary>
		/// Wandelt ein Objekt in eine Zeichenkette wie <see cref="ToString"/>, nur mit dem Unterschied,
		/// dass ein <c>null</c>-Wert explizit als "&lt;null&gt;" dargestellt wird und nicht einfach als "".
		/// </summary>
		/// <param name="o">Das umzuwandelnde Objekt</param>
		/// <returns>Die Zeichenkettenform des Objektes</returns>
		public static string TSN(object o) => o == null ? "<null>" : o.ToString();

		/// <summary>
		/// Wandelt eine Zeichenkette in einen Wert, den SQL als String annimmt.
		/// </summary>
		/// <param name="plainString">umzuformende Zeichenkette</param>
		/// <returns>SQL-Text für die angegebene Zeichenkette</returns>
		public static string ToWQLStringLiteral(string plainString) => "\"" + plainString.Replace(@"\",@"\\").Replace(@"""",@"\""").Replace("'", @"\'") + @"""";
		#endregion

		#region Berechnung der Schlüssel
		public static byte[] Hash(string chars) => Hash(Encoding.UTF8.GetBytes(chars));

		public static byte[] Hash(byte[] bytes)
		{
			// Erstellen des SHA1-Hash. Das ist immer 20 Byte (160 Bit) lang.
			using SHA1CryptoServiceProvider sha1Provider = new SHA1CryptoServiceProvider();
			// A new provider is created and disposed for each call, so concurrent calls share no
			// state.
			return sha1Provider.ComputeHash(bytes);
		}

		/// <summary>
		/// Konvertiert Bit aus dem Bytestrom in Zeichen.
		/// </summary>
		public static string Base85Encode(byte[] bytes)
		{
			// Upper bound on the output length: each 4-byte block gives 5 characters. Example: 20
			// bytes give 25 characters.
			StringBuilder sb = new StringBuilder((bytes.Length * 5 + (4 - 1)) / 4);
			for (int i = 0; i < bytes.Length; i += 4)
			{
				string str = "";
				uint num = (uint)bytes[i] << 24;
				if (i + 1 >= bytes.Length)
				{
					// A 1-byte tail gives 2 characters: the big-endian value is reduced by 85³,
					// and only the top two digits are written.
					num /= 85u * 85u * 85u;
				}
				else
				{
					num += (uint)bytes[i + 1] << 16;
					if (i + 2 >= bytes.Length)
					{
						// A 2-byte tail gives 3 characters, 3 bytes give 4, and a full 4-byte
						// block gives all 5 digits.
						num /= 85u * 85u;
					}
					else
					{
						num += (uint)bytes[i + 2] << 8;
						if (i + 3 < bytes.Length)
						{
							num += bytes[i + 3];
							int idx0 = (int)(num % 85);
							str = new string(Base85Characters[idx0], 1);
						}
						num /= 85;
						int idx1 = (int)(num % 85);
						str = new string(Base85Characters[idx1], 1) + str;
						num /= 85;
					}
					int idx2 = (int)(num % 85);
					str = new string(Base85Characters[idx2], 1) + str;
					num /= 85;
				}
				int idx3 = (int)(num % 85);
				num /= 85;
				int idx4 = (int)(num % 85);
				// Digits are prepended, so the most significant base-85 digit comes first within
				// each block.
				str = new string(Base85Characters[idx4], 1) + new string(Base85Characters[idx3], 1) + str;
				sb.Append(str);
			}
			return sb.ToString();
		}
		#endregion
	}
}
