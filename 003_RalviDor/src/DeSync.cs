using System;
using System.Linq;
using System.Xml;

namespace RalviDor
{
    /// <summary>
    /// Checks DeSync mailboxes. A mailbox is named "customer_usernumber_username@domain", the
    /// customer number written with '-' for '/' (see frmNewDeSyncContact and the MyContacts entries
    /// of frmDeSyncUsers). It exists when the FENBETEC web service knows that user name with that
    /// user number under that customer. The answer comes back through MailboxValid, on the thread
    /// that started the check.
    /// </summary>
    public class DeSync
    {
        public delegate void MailboxValidDel(bool Success, string MailboxName);

        /// <summary>
        /// Success is false for a malformed name, an unknown user or a failed web service call.
        /// </summary>
        public event MailboxValidDel MailboxValid;

        public void CheckMailbox(string MailboxName)
        {
            // At most three parts are split off, so the user name may contain '_'. Example:
            // "12-3_7_a_b@x" gives customer "12/3", number 7 and user name "a_b".
            string[] parts = MailboxName.Split('@')[0].Split(new[] { '_' }, 3);
            int userNumber;
            if (parts.Length < 3 || !int.TryParse(parts[1], out userNumber) || parts[0].Length == 0 || parts[2].Length == 0)
            {
                // A malformed name is answered at once, before CheckMailbox returns.
                MailboxValid?.Invoke(false, MailboxName);
                return;
            }
            var client = new raeWebService.abo_funcs();
            client.BenutzernameInKanzleiVorhandenCompleted += (sender, e) =>
            {
                // Each check has its own client, which is disposed once its answer has arrived.
                client.Dispose();
                // && keeps e.Result unread when the call failed, as reading it then throws.
                MailboxValid?.Invoke(e.Error == null && UserPresent(e.Result), MailboxName);
            };
            client.BenutzernameInKanzleiVorhandenAsync(parts[2], parts[0].Replace('-', '/'), userNumber);
        }

        /// <summary>
        /// The answer holds FEHLER_CODE 0 and VORHANDEN true when the user exists.
        /// </summary>
        private static bool UserPresent(string answer)
        {
            try
            {
                var doc = new XmlDocument();
                // With no resolver, a DOCTYPE in the answer cannot make the parser fetch external
                // resources.
                doc.XmlResolver = null;
                doc.LoadXml(answer);
                string code = doc.GetElementsByTagName("FEHLER_CODE").OfType<XmlNode>().Select(n => n.InnerText.Trim()).FirstOrDefault();
                string present = doc.GetElementsByTagName("VORHANDEN").OfType<XmlNode>().Select(n => n.InnerText.Trim()).FirstOrDefault();
                bool isPresent;
                // Both elements have to be present and the first of each counts. VORHANDEN parses
                // "true" in any case.
                return code == "0" && bool.TryParse(present, out isPresent) && isPresent;
            }
            catch (XmlException)
            {
                return false;
            }
        }
    }
}
