// Stand-in for the licence and user web service: the customers and users it was started with.
using System;
using System.Linq;
using System.Xml.Linq;

namespace AboFuncsServer
{
    /// <summary>
    /// Start data file:
    /// &lt;STARTDATEN&gt;&lt;IMAGE_PATH&gt;url/&lt;/IMAGE_PATH&gt;
    ///   &lt;KUNDE&gt;&lt;KDNR&gt;10/001&lt;/KDNR&gt;
    ///     &lt;BENUTZER&gt;&lt;BENUTZERNR&gt;7&lt;/BENUTZERNR&gt;&lt;PASSWORT&gt;..&lt;/PASSWORT&gt;&lt;BENUTZERNAME&gt;..&lt;/BENUTZERNAME&gt;
    ///       (VORNAME, NACHNAME, EMAIL, EMAILDESYNC, ADMIN true/false, IMAGENAME, IMAGE base64)&lt;/BENUTZER&gt;
    ///   &lt;/KUNDE&gt;&lt;/STARTDATEN&gt;
    /// </summary>
    public class StartData
    {
        public XElement Root { get; private set; }

        public string ImagePath => (string)Root.Element("IMAGE_PATH") ?? "";

        public StartData(XElement root)
        {
            Root = root;
        }

        public static StartData Load(string path)
        {
            return new StartData(XElement.Load(path));
        }

        /// <summary>
        /// The user whose number or e-mail address is given, if the password matches; else null.
        /// </summary>
        public XElement Login(string userNumberOrEmail, string password)
        {
            string id = (userNumberOrEmail ?? "").Trim();
            return Root.Elements("KUNDE").Elements("BENUTZER").FirstOrDefault(u =>
                (((string)u.Element("BENUTZERNR") ?? "").Trim() == id
                 || string.Equals(((string)u.Element("EMAIL") ?? "").Trim(), id, StringComparison.OrdinalIgnoreCase))
                && (string)u.Element("PASSWORT") == password);
        }
    }
}
