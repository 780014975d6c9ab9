/*
 * Models an email address with an optional display name, splitting the address at its last '@'
 * into a local part and a domain each time it is set. Equality and the cached hash code treat the
 * local part case-sensitively and the domain case-insensitively, while SoftEquals compares whole
 * addresses ignoring case. TryParse builds instances from text such as "Name <address>", and the
 * static helpers apply the same splitting and comparison rules to plain strings.
 */
using System;



namespace RalviDor.EmailClient
{
    //============================================================================================
    /// <summary>
    /// Represents an email address with optional display name.
    /// </summary>
    //--------------------------------------------------------------------------------------------
    public class EmailAddress : IEquatable<EmailAddress>
    {
        private string  _name;
        private string  _address;
        private string  _localPart;
        private string  _domain;
        /// <summary>
        /// Computed in the Address setter so GetHashCode agrees with Equals without recomputing.
        /// </summary>
        private int     _hashCode;

        /// <summary>
        /// Display name (or null).
        /// </summary>
        public string Name
        {
            get { return _name; }
            // Collapses each run of spaces, tabs and line breaks into one space, e.g. "  Jane \n
            // Doe " becomes "Jane Doe".
            private set { _name = value == null ? null : String.Join(" ", value.Split(new char[] { ' ', '\n', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries)); }
        }
        /// <summary>
        /// Email address (or other string).
        /// </summary>
        public string Address
        {
            get { return _address; }
            private set { SplitAddress(_address = value, out _localPart, out _domain); _hashCode = Domain == null ? 0 : (LocalPart == null ? Domain.ToLowerInvariant() : LocalPart + "@" + Domain.ToLowerInvariant()).GetHashCode(); }
        }
        /// <summary>
        /// Local Part comparison is case-sensitive, though some domains may be case-insensitive.
        /// </summary>
        public string LocalPart
        {
            get { return _localPart; }
            private set { _localPart = value; }
        }
        public string Domain
        {
            get { return _domain; }
            private set { _domain = value; } // Domain comparison is not case-sensitive
        }

        private EmailAddress() { }
        public EmailAddress(string address)
            : this()
        {
            Address = address;
        }
        public EmailAddress(string address, string name)
            : this(address)
        {
            // Name is set after the chained constructor has already stored and split the address.
            Name = name;
        }

        public override string ToString()
        {
            // Produces "Name <address>" when a name exists, the bare address otherwise, and an
            // empty string when there is no address.
            return Address == null ? String.Empty : Name == null ? Address : Name + " <" + Address + ">";
        }

        #region Hashing And Equalities
        public bool Equals(EmailAddress other)
        {
            // Casting to object makes the null check a reference comparison, avoiding recursion
            // into operator ==.
            return (object) other != null && LocalPartEquals(LocalPart, other.LocalPart) && DomainEquals(Domain, other.Domain);
        }
        public bool Equals(string other)
        {
            return other != null && LocalPartEquals(LocalPart, SplitAddress(other).Item1) && DomainEquals(Domain, SplitAddress(other).Item2);
        }
        public override bool Equals(object obj)
        {
            var address = obj as EmailAddress;
            if ((object) address != null && Equals(address))
                return true;

            var text = obj as string;
            // Falls back to string comparison, so an EmailAddress can equal a plain address
            // string.
            return text != null && Equals(text);
        }
        public bool SoftEquals(EmailAddress other)
        {
            // Unlike Equals, this also ignores the case of the local part.
            return Address.Equals(other.Address, StringComparison.OrdinalIgnoreCase);
        }
        public bool SoftEquals(string other)
        {
            return other != null && Address.Equals(other, StringComparison.OrdinalIgnoreCase);
        }
        public override int GetHashCode()
        {
            return _hashCode;
        }
        #endregion
        #region Static Methods
        public EmailAddress ToEmailAddress() { return this; }
        /// <summary>
        /// Attempts to obtain an email address and email display name from the specified line.
        /// </summary>
        /// <param name="text">The line to parse.</param>
        /// <returns>An EmailAddress instance regardless of validity of the input. Null if the input was null or whitespace-only.</returns>
        public static EmailAddress TryParse(string text)
        {
            if (String.IsNullOrWhiteSpace(text))
                return null;

            int index = text.IndexOf('<');
            return index < 0 ? new EmailAddress(text.Trim(' ', '\t', '\n', '\r', '<', '>')) : new EmailAddress(text.Substring(index).Trim(' ', '\t', '\n', '\r', '<', '>'), text.Substring(0, index).Trim());
        }

        /// <summary>
        /// Compares the specified email addresses for equality. If address is not well-formed, uses default comparison.
        /// </summary>
        public static bool AddressEquals(string address1, string address2)
        {
            if (address1 == null)
                return address2 == null;

            // A length mismatch rejects early, because addresses equal under these rules have
            // equal lengths; a null address2 also returns here, since a null length never equals
            // an int.
            if (address1.Length != address2?.Length)
                return false;

            var address1split = SplitAddress(address1);
            var address2split = SplitAddress(address2);
            return LocalPartEquals(address1split.Item1, address2split.Item1) && DomainEquals(address1split.Item2, address2split.Item2);
        }

        public static Tuple<string, string> SplitAddress(string address)
        {
            string localPart, domain;
            SplitAddress(address, out localPart, out domain);
            return Tuple.Create(localPart, domain);
        }
        public static void SplitAddress(string address, out string localPart, out string domain)
        {
            if (address == null)
            {
                localPart = domain = null;
                return;
            }

            var index = address.LastIndexOf('@');
            if (index == -1)
            {
                // Without '@' the whole text counts as the domain and is therefore compared
                // ignoring case.
                localPart = null;
                domain = address;
                return;
            }

            localPart = address.Remove(index);
            domain = address.Substring(index + 1);
        }

        public static bool LocalPartEquals(string localPart1, string localPart2)
        {
            return String.Equals(localPart1, localPart2, StringComparison.Ordinal);
        }
        public static bool DomainEquals(string domain1, string domain2)
        {
            return String.Equals(domain1, domain2, StringComparison.OrdinalIgnoreCase);
        }
        #endregion
        #region Operators
        public static bool operator ==(EmailAddress a, EmailAddress b)
        {
            // A null left operand equals only a null right operand; otherwise Equals returns false
            // for a null right operand.
            return a?.Equals(b) ?? (object) b == null;
        }
        public static bool operator !=(EmailAddress a, EmailAddress b)
        {
            return !(a == b);
        }
        #endregion
    }
}
