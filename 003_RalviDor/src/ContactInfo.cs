/*
 * Holds one contact's details, numbers each instance in creation order, and treats two contacts as
 * equal when their e-mail addresses match ignoring case, so the ID plays no part in equality.
 */
namespace RalviDor
{
	using System;

	public class ContactInfo : IEquatable<ContactInfo> {
		public ContactInfo() {
			// The first instance gets ID 1, the next 2, and so on, from the shared counter.
			ID = _id++;
		}

		public long ID { get; }
		public string Key { get; set; }
		public string ImagePath { get; set; }
		public string DisplayName { get; set; }
		public string EMailAddress { get; set; }
		public string FilePassword { get; set; }

		override public bool Equals(Object other) {
			var other2 = other as ContactInfo;
			return (object)other2 != null && this.Equals(other2);
		}

		public bool Equals(ContactInfo other) {
			return (object)other != null && String.Equals(this.EMailAddress, other.EMailAddress, StringComparison.OrdinalIgnoreCase);
		}

		override public int GetHashCode() {
			var hashCode = -2098668069;
			// Hashing uses the same case-insensitive comparer as Equals so that equal contacts
			// hash alike; a null address contributes 0.
			hashCode = hashCode * -1521134295 + (this.EMailAddress == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(this.EMailAddress));
			return hashCode;
		}

		public static bool operator ==(ContactInfo a, ContactInfo b) {
			// Casting to object avoids recursing into this operator.
			if((object)a == null) {
				return (object)b == null;
			}
			return a.Equals(b);
		}

		public static bool operator !=(ContactInfo a, ContactInfo b) {
			return !(a == b);
		}

		private static long _id = 1;
	}


}
