/*
 * Reads the Win32_ComputerSystemProduct WMI class and keeps the instance that carries the most
 * identifying values as the group's representative, with any others attached as ExcessInstances.
 * Only that instance is marked initialized, and its identification is built from Name and UUID.
 * Vendor, Version and IdentifyingNumber are shown only by ToString.
 */
using System.Collections.Generic;
using System.Management;
using System.Text;

namespace RalviDor
{
	public class ProductInfo : DeviceGroupInfo
	{
		#region Eigenschaften
		/// <summary>
		/// Anbieter
		/// </summary>
		public string Vendor { get; private set; }
		/// <summary>
		/// Produktversion
		/// </summary>
		public string Version { get; private set; }
		/// <summary>
		/// Kennnummer
		/// </summary>
		public string IdentifyingNumber { get; private set; }
		/// <summary>
		/// Name
		/// </summary>
		public string Name { get; private set; }
		/// <summary>
		/// eindeutiger Bezeichner
		/// </summary>
		public string UUID { get; private set; }
		/// <summary>
		/// Zusätzliche Performance-Instanzen, falls vorhanden
		/// </summary>
		public ProductInfo[] ExcessInstances { get; private set; }
		#endregion

		#region Auffrischung
		/// <summary>
		/// Letter that DeviceInfo places before this group's Id.
		/// </summary>
		private const string initials = "P";
		/// <summary>
		/// Schlüsselzeichen der Gruppe eindeutig für alle Geräte-Eigenschaften
		/// </summary>
		public override string Initials => initials;
		#endregion

		#region Erstellung
		/// <summary>
		/// Erstellt Produktinformationen
		/// </summary>
		/// <returns>Produktinformationen</returns>
		public static ProductInfo Compile()
		{
			using (ManagementClass productClass = new ManagementClass("Win32_ComputerSystemProduct"))
				using (ManagementObjectCollection allProducts = productClass.GetInstances())
				{
					// With no instances an uninitialized object is returned, so its Id is empty.
					if (allProducts.Count <= 0)
						return new ProductInfo();
					List<ProductInfo> products = new List<ProductInfo>(allProducts.Count);
					// Instanzen importieren
					int primaryIndex = -1;
					// Starting at -1 lets the first instance become primary even if it has no
					// values, so primaryIndex is always set before it is used below.
					int maxIDs = -1;
					foreach (ManagementBaseObject product in allProducts)
					{
						ProductInfo newProduct = Import(product);
						product.Dispose();
						// Scores an instance by how many of IdentifyingNumber, Name and UUID are
						// non-null, from 0 to 3.
						int productIDs = 0;
						if (newProduct.IdentifyingNumber != null)
							++productIDs;
						if (newProduct.Name != null)
							++productIDs;
						if (newProduct.UUID != null)
							++productIDs;
						// The strict comparison keeps the earliest instance on a tie. Example:
						// scores [1, 3, 3] select index 1.
						if (productIDs > maxIDs)
						{
							primaryIndex = products.Count;
							maxIDs = productIDs;
						}
						products.Add(newProduct);
					}
					// primäre Instanz verwenden und ggf. andere zuordnen
					ProductInfo product1 = products[primaryIndex];
					products.RemoveAt(primaryIndex);
					// A single instance leaves ExcessInstances null, which ToString checks before
					// printing the count and the extra blocks.
					if (products.Count > 0)
						product1.ExcessInstances = products.ToArray();
					product1.initialized = true;
					return product1;
				}
		}
		#endregion

		#region Ausgabe
		/// <summary>
		/// Textform der ComputerSystemProduct-Information
		/// </summary>
		/// <returns>ComputerSystemProduct-Information als Text</returns>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			if (ExcessInstances != null)
				sb.Append("! ").Append(ExcessInstances.Length + 1).AppendLine(" ComputerSystemProduct-Instanzen gefunden!");
			sb.Append(Initials).Append(" Produkt: ").Append(TSN(Vendor))
				.Append(" \"").Append(TSN(Version))
				.AppendLine("\"");
			sb.Append("\tIdentifyingNumber: ").AppendLine(TSN(IdentifyingNumber));
			sb.Append("\tName: ").AppendLine(TSN(Name));
			sb.Append("\tUUID: ").AppendLine(TSN(UUID));
			if (ExcessInstances != null)
				for (int i = 0; i < ExcessInstances.Length; ++i)
					sb.Append("#").Append(i).Append(" ").Append(ExcessInstances[i]);
			return sb.ToString();
		}
		#endregion

		#region Erzeugung der ID
		/// <summary>
		/// Name and UUID are joined without a separator, with a missing one shown as
		/// "&lt;null&gt;"; the string form separates them with a space.
		/// </summary>
		protected override byte[] CreateIdentification() => Encoding.UTF8.GetBytes(TSN(Name) + TSN(UUID));
		/// <summary>
		/// Erzeugt die schriftliche Darstellung der Eigenschaften
		/// </summary>
		/// <returns>Eindeutige schriftliche Darstellung der Eigenschaften</returns>
		protected override string CreateIdentificationString() => string.Join(" ", new string[] { TSN(Name), TSN(UUID) });
		#endregion

		#region Hilfsprozeduren
		/// <summary>
		/// 'as string' turns absent or non-string WMI values into null, which also lowers the
		/// instance's score in Compile.
		/// </summary>
		private static ProductInfo Import(ManagementBaseObject product) => new ProductInfo
		{
			Vendor = product["Vendor"] as string,
			Version = product["Version"] as string,
			IdentifyingNumber = product["IdentifyingNumber"] as string,
			Name = product["Name"] as string,
			UUID = product["UUID"] as string
		};
		#endregion
	}
}
