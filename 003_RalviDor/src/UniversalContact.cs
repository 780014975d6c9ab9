/*
 * Joins a directory contact (ContactInfo) and an IRC contact (IPerson) into one item, and either
 * part may be missing. The name prefers the directory display name, and the image prefers the IRC
 * avatar's local path. Online state and port status come only from the IRC contact. Two items are
 * equal when their IRC contacts match, or, if either side lacks one, when their directory contacts
 * match.
 */
using IrcCommunicator;
using System;
using System.Text;
using System.Windows.Media;

namespace RalviDor
{
  public class UniversalContact : IEquatable<UniversalContact>
  {
    // Getters rather than fields: the type then loads without WPF (under Mono), and only BackgroundBrush needs it.
    private static Brush ONLINE_COLOR => Brushes.White;
    private static Brush OFFLINE_COLOR => Brushes.LightGray;
    private const String DEFAULT_IMAGE_PATH = "pack://application:,,,/RalviDor;component/Images/Fotorahmen_87x112.png";

    public string Name
    {
      get { return DNContact?.DisplayName ?? IrcContact?.RealName; }
    }
    public string DisplayName
    {
      get { return GetDisplayName(); }
    }

    public ContactInfo DNContact { get; set; }
    public IPerson IrcContact { get; set; }

    public String ImagePath
    {
      get { return RawImagePath ?? DEFAULT_IMAGE_PATH; }
    }

    public String RawImagePath
    {
      get
      {
        return IrcContact?.AvatarUri?.LocalPath ?? DNContact?.ImagePath;
      }
    }

    /// <summary>
    /// A missing IRC contact counts as offline.
    /// </summary>
    public Brush BackgroundBrush => (IrcContact?.IsOnline ?? false) ? ONLINE_COLOR : OFFLINE_COLOR;

    public UniversalContact(ContactInfo dnContact)
    {
      DNContact = dnContact;
    }
    public UniversalContact(IPerson ircContact)
    {
      IrcContact = ircContact;
    }
    public UniversalContact(ContactInfo dnContact, IPerson ircContact)
    {
      DNContact = dnContact;
      IrcContact = ircContact;
    }

    private string GetDisplayName()
    {
      StringBuilder res = new StringBuilder();
      // Example: a contact without an IRC part shows "NoName (offline)".
      if (IrcContact == null)
        res.Append("NoName");
      else
        res.Append(Name);
      if (!(IrcContact?.IsOnline ?? false))
        res.Append(" (offline)");
      else if (ContactManager.Self?.IrcContact?.PortStatus == PortStatus.Open
        || IrcContact.PortStatus == PortStatus.Open)
        res.Append(" (direkt senden)");
      return res.ToString();
    }

    public override Boolean Equals(object other)
    {
      UniversalContact c = other as UniversalContact;
      if (c != null)
        return Equals(c);
      return false;
    }

    public Boolean Equals(UniversalContact other)
    {
      if (other == null)
        return false;
      // When both sides have an IRC contact, it alone decides equality, even if the directory
      // contacts differ.
      if (IrcContact != null && other.IrcContact != null)
        return IrcContact == other.IrcContact;
      if (DNContact != null && other.DNContact != null)
        return DNContact == other.DNContact;
      // Two items with no shared kind of contact are never equal.
      return false;
    }

    public override int GetHashCode()
    {
      var hashCode = 1430825422;
      // The directory contact goes into the hash only when there is no IRC contact, in step with
      // the order that Equals uses.
      if (IrcContact == null && DNContact != null)
        hashCode = hashCode * -1521134295 + DNContact.GetHashCode();
      if (IrcContact != null)
        hashCode = hashCode * -1521134295 + IrcContact.GetHashCode();
      return hashCode;
    }

    public static Boolean operator ==(UniversalContact a, UniversalContact b) =>
    (a is null) ? (b is null) : a.Equals(b);

    public static Boolean operator !=(UniversalContact a, UniversalContact b) => !(a == b);
  }
}
