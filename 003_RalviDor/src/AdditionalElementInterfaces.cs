/*
 * COM-visible classes that let a host program load a customer's users from a web service, download
 * a user image, run a modal contact-picker window and open a work list window. GetCompleteUserList
 * calls the service twice: the plain call supplies every user, keyed by user number, and the
 * extended call supplies the image path and marks which of those users get Subscriptions set to 2.
 * SendToContactDialog buffers contacts through AddContact, and LaunchModal then hands them to the
 * window and copies the chosen contact back into its properties.
 */
using RalviDor.raeWebService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace RalviDor
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class FENBETECUsers : IRMOUsers
    {
        public FENBETECUsers()
        {

        }

        public Contact[] GetCompleteUserList(int fenbetecUserNo, string fenbetecPassword)
        {
            abo_funcs webservice = new abo_funcs();
            string res1 = webservice.AlleNutzerInfosErweitert(fenbetecUserNo, fenbetecPassword, "DESYNC");

            XElement xml1 = XElement.Parse(res1);
            string imagePath = xml1.Element("IMAGE_PATH").Value;
            // Deferred query, only evaluated in the foreach below; int.Parse throws there if a
            // user number is not an integer.
            var userList = from u in xml1.Descendants("KUNDE").Descendants("BENUTZER")
                           select new Contact
                           {
                               ShortName = u.Element("BENUTZERNAME").Value,
                               FENBETECUserNumber = int.Parse(u.Element("BENUTZERNR").Value),
                           };

            string res = webservice.AlleNutzerInfos(fenbetecUserNo, fenbetecPassword);
            XElement xml = XElement.Parse(res);
            // First throws when the response has no KUNDE element, and the first customer's number
            // is applied to every user.
            string fenbetecCustomerNo = xml.Descendants("KUNDE").First().Element("KDNR").Value;
            var users = xml.Descendants("KUNDE").Descendants("BENUTZER")
                           .Select(u => new Contact()
                           {
                               ShortName = u.Element("BENUTZERNAME").Value,
                               FENBETECCustomerNumber = fenbetecCustomerNo,
                               FENBETECUserNumber = int.Parse(u.Element("BENUTZERNR").Value),
                               FENBETECImageURL = u.Element("IMAGENAME").Value != "" ? imagePath + u.Element("IMAGENAME").Value : ""
                           }).ToDictionary(u => u.FENBETECUserNumber);

            // Only users found in both responses get Subscriptions 2; users found only in the
            // extended response are dropped, and the rest keep their default.
            foreach (Contact u in userList)
            {
                if (users.ContainsKey(u.FENBETECUserNumber))
                {
                    users[u.FENBETECUserNumber].Subscriptions = 2;
                }
            }
            var c = users.Values.ToArray();
            return c;
        }

        public string DownloadImage(string imageURL, string targetFilePath)
        {
            // Any failure in downloading or converting returns "" instead of throwing to the
            // caller.
            try
            {
                System.Net.WebClient client = new System.Net.WebClient();
                client.DownloadFile(imageURL, targetFilePath);
                // The path returned here, not the download target, is the one passed to the
                // conversion.
                targetFilePath = Helper.GetImageExtension(targetFilePath);
                return Helper.ConvertBitmapToJPG(targetFilePath);
            }
            catch
            {
                return "";
            }

        }
    }

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class SendToContactDialog : ISendToContactDialog
    {
        /// <summary>
        /// Holds contacts until LaunchModal and is never cleared, so a second launch shows earlier
        /// contacts again.
        /// </summary>
        private List<ContactInfo> contacts = new List<ContactInfo>();

        public SendToContactDialog()
        {

        }

        public bool Result { get; private set; } = false;
        public string ContactKey { get; private set; } = null;
        public string ContactName { get; private set; } = null;
        public string EMailAddress { get; private set; } = null;
        public string ContactPassword { get; private set; } = null;

        public void AddContact(string key, string imagePath = null, string displayName = null, string eMailAddress = null, string filePassword = null)
        {
            // Only exact empty strings become null, so the window sees absent values as null;
            // whitespace passes through unchanged.
            if (key == "")
            {
                key = null;
            }
            if (imagePath == "")
            {
                imagePath = null;
            }
            if (displayName == "")
            {
                displayName = null;
            }
            if (eMailAddress == "")
            {
                eMailAddress = null;
            }
            if (filePassword == "")
            {
                filePassword = null;
            }

            contacts.Add(new ContactInfo()
            {
                Key = key,
                ImagePath = imagePath,
                DisplayName = displayName,
                EMailAddress = eMailAddress,
                FilePassword = filePassword
            });
        }

        public bool LaunchModal(int ownerHwnd)
        {
            var w = new SendToContactWindow();

            foreach (ContactInfo ci in contacts)
            {
                w.AddContact(ci.Key, ci.ImagePath, ci.DisplayName, ci.EMailAddress, ci.FilePassword);
            }

            System.Windows.Interop.WindowInteropHelper windowInteropHelper = new System.Windows.Interop.WindowInteropHelper(w);

            // Zero means no owner window is set.
            if (ownerHwnd != 0)
            {
                windowInteropHelper.Owner = new IntPtr(ownerHwnd);
            }

            // ShowDialog returns a nullable bool, and null counts as false.
            this.Result = w.ShowDialog().GetValueOrDefault();

            // On cancel the contact properties keep whatever they held before, either null or the
            // last accepted choice.
            if (this.Result)
            {
                this.ContactKey = w.ContactKey;
                this.ContactName = w.ContactName;
                this.EMailAddress = w.EMailAddress;
                this.ContactPassword = w.ContactPassword;
            }

            return this.Result;

        }
    }

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class WorkFlowListDialog : IWorkFlowListDialog
    {
        public void ShowDialog(string workListDirectory)
        {
            WorkListView w = new WorkListView();
            w.InitializeWorkList(workListDirectory);
            // Show is non-modal and returns at once, so no result is reported back to the caller.
            w.Show();
        }
    }
}
