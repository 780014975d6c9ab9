/*
 * Shows a modal list of account users that the signed-in user can pick as a DeSync recipient. Load
 * sizes the window, shows a waiting label and starts an asynchronous web service request. The
 * completion handler either shows an error and closes after two seconds, or parses the XML reply
 * into list items. With ShowFavorites on, it merges in hand-added contacts and pick counts stored
 * in an INI file. Each item's Tag holds its Contact, and the favourite count kept there is what
 * RefreshFavList writes back to the file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace RalviDor
{
    /// <summary>
    /// Callers set FENBETECUserId, FENBETECUserPwd, ShowFavorites, Users2Hide and IntendedBounds
    /// before showing the dialog, because Load and the completion handler read them. If
    /// DialogResult is OK, they read User and DeSyncUser afterwards.
    /// </summary>
    public class frmDeSyncUsers : Form
    {
        #region Private Fields

        /// <summary>
        /// Created anew for each successful reply. It holds the silhouette under NoUserPicture and
        /// each decoded user picture under that user's number text.
        /// </summary>
        private ImageList ilDeSyncUsers;

        /// <summary>Timer to close the window after displaying a message.</summary>
        private System.Windows.Forms.Timer _tmCloseWindow;

        /// <summary>
        /// Stored (user number text, pick count) pairs read at load. RefreshFavList rebuilds them
        /// from the list items. Null when ShowFavorites was off at load.
        /// </summary>
        private List<Favorites.Favorite> Favs;
        /// <summary>
        /// Hand-added contacts stored under the MyContacts key. Entries are matched by
        /// FENBETECUserNumber only, and null means nothing was stored or favourites are off.
        /// </summary>
        private List<Contact> AdditionalUsers;

        /// <summary>
        /// Image key of the silhouette that every item starts with until a picture from the reply
        /// replaces it.
        /// </summary>
        private const string NoUserPicture = "NoUserPicture";

        private IContainer components;
        private ListView lvDeSyncUsers;
        private Label lblMessage;
        private Button btnOk;
        /// <summary>
        /// Offers three entries, and the handlers below set the Visible flags of the two favourite
        /// entries before each show. The new-contact entry is never hidden.
        /// </summary>
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem menuRemoveFromFavorites;
        private ToolStripMenuItem menuAddToFavorites;
        private ToolStripMenuItem menuAddNewContact;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader4;

        #endregion Private Fields

        #region Public Properties

        /// <summary>[IN] ID of user who requests a list of persons to whom he/she could dictate.</summary>
        public int FENBETECUserId { get; set; }

        /// <summary>[IN] Password of user from FENBETECUserId.</summary>
        public string FENBETECUserPwd { get; set; }

        /// <summary>[OUT] Name of person to whom the user wants to dictate.</summary>
        public String User { get; private set; }

        /// <summary>[OUT] Name of person to whom the user wants to dictate and E-mail address (DeSync).</summary>
        public Contact DeSyncUser { get; private set; }

        /// <summary>[IN] Specifies users who shouldn't be shown within the select user list.</summary>
        public String[] Users2Hide { get; set; }

        /// <summary>[IN] Indicates whether to sort ListView with respect to Favorites</summary>
        public bool ShowFavorites { get; set; }

        /// <summary>[IN] If set to something else than an empty rectangle size Bounds will be set to this size instead of the automatic calculated.</summary>
        public Rectangle IntendedBounds { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Only builds the controls; the user list is fetched when the form's Load event runs.
        /// </summary>
        public frmDeSyncUsers()
        {
            InitializeComponent();
        }

        #endregion Public Methods

        #region Private/Protected Methods

        /// <summary>
        /// Runs after the 2000 ms interval set in the error branch, so the red message stays
        /// readable before the form closes without setting User or DeSyncUser.
        /// </summary>
        private void _tmCloseWindow_Tick(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Expects a byte array and returns null for an empty one or when the cast or the image
        /// decoding throws. The MemoryStream is left open because a GDI+ Bitmap built from a stream
        /// needs that stream for the bitmap's lifetime.
        /// </summary>
        private Bitmap BitmapFromByteArray(Object value)
        {
            Bitmap bmImage = null;

            try
            {
                byte[] bmBytes = (byte[])value;

                if (bmBytes.Length > 0)
                {
                    MemoryStream ms = new MemoryStream(bmBytes, 0, bmBytes.Length);
                    bmImage = new Bitmap(ms);
                }
            }
            catch (Exception)
            {
            }

            return bmImage;
        }

        /// <summary>
        /// Does nothing without a selection. User takes the item text, which for a hand-added
        /// contact of another customer includes the customer suffix. With favourites on, a pick
        /// raises the count: -1 (not a favourite) becomes 1, and 3 becomes 4. The file is rewritten
        /// before the dialog closes with OK.
        /// </summary>
        private void ReturnSelectedUser()
        {
            if (this.lvDeSyncUsers.SelectedItems.Count > 0)
            {
                this.User = this.lvDeSyncUsers.SelectedItems[0].Text;
                DeSyncUser = (Contact)this.lvDeSyncUsers.SelectedItems[0].Tag;
                if (ShowFavorites)
                {
                    if (DeSyncUser.FavCount == -1)
                        DeSyncUser.FavCount = 1;
                    else DeSyncUser.FavCount++;
                    RefreshFavList();
                }
                this.DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// SelectedIndexChanged labels this button OK or Cancel; without a selection it just
        /// closes, leaving DialogResult not OK.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            if (this.lvDeSyncUsers.SelectedItems.Count > 0)
            {
                ReturnSelectedUser();
            }
            else
            {
                this.Close();
            }
        }

        private void lvDeSyncUsers_DoubleClick(object sender, EventArgs e)
        {
            ReturnSelectedUser();
        }

        /// <summary>
        /// Keyboard route to the context menu: Shift+F10 or the Apps key alone. The &amp;&amp;
        /// terms bind tighter than ||, so each key is paired with its own modifier test.
        /// </summary>
        private void lvDeSyncUsers_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.F10) && (e.Modifiers == Keys.Shift) ||
                (e.KeyCode == Keys.Apps) && (e.Modifiers == Keys.None))
            {
                if (ShowFavorites && (lvDeSyncUsers.SelectedItems.Count > 0))
                {
                    Contact contact = (Contact)lvDeSyncUsers.SelectedItems[0].Tag;
                    // FavCount -1 means not a favourite, so exactly one of Add and Remove is
                    // visible. The menu opens 50 and 20 pixels right of and below the item's
                    // top-left corner.
                    menuAddToFavorites.Visible = (contact.FavCount == -1);
                    menuRemoveFromFavorites.Visible = (contact.FavCount > -1);
                    this.contextMenuStrip1.Show((System.Windows.Forms.Control)this.lvDeSyncUsers, lvDeSyncUsers.SelectedItems[0].Position.X + 50, lvDeSyncUsers.SelectedItems[0].Position.Y + 20);
                }
            }
        }

        private void lvDeSyncUsers_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter)
                ReturnSelectedUser();
        }

        /// <summary>
        /// Handles a right click that produced a MouseClick. Setting _bClickHandled stops MouseUp
        /// for the same press from opening its reduced menu.
        /// </summary>
        private void lvDeSyncUsers_MouseClick(object sender, MouseEventArgs e)
        {
            if (ShowFavorites && (e.Button == System.Windows.Forms.MouseButtons.Right))
            {
                _bClickHandled = true;
                if ((this.lvDeSyncUsers.SelectedItems.Count > 0) &&
                    (e.Button == System.Windows.Forms.MouseButtons.Right))
                {
                    Contact contact = (Contact)lvDeSyncUsers.SelectedItems[0].Tag;
                    menuAddToFavorites.Visible = (contact.FavCount == -1);
                    menuRemoveFromFavorites.Visible = (contact.FavCount > -1);
                    this.contextMenuStrip1.Show(this.lvDeSyncUsers, e.X, e.Y);
                }
                else
                {
                    // No selection: both favourite entries are hidden and no menu is shown here.
                    // MouseUp also stays quiet because the flag is already set.
                    menuAddToFavorites.Visible = false;
                    menuRemoveFromFavorites.Visible = false;
                }
            }
        }

        /// <summary>
        /// Clears the flag at the start of each right-button press so MouseUp can tell whether
        /// MouseClick ran in between.
        /// </summary>
        private void lvDeSyncUsers_MouseDown(object sender, MouseEventArgs e)
        {
            if (ShowFavorites && (e.Button == MouseButtons.Right))
            {
                _bClickHandled = false;
            }
        }

        /// <summary>
        /// When no MouseClick ran for this press, it opens the menu with both favourite entries
        /// hidden, leaving only the new-contact entry.
        /// </summary>
        private void lvDeSyncUsers_MouseUp(object sender, MouseEventArgs e)
        {
            if (ShowFavorites && (e.Button == MouseButtons.Right))
            {
                if (!_bClickHandled)
                {
                    menuAddToFavorites.Visible = false;
                    menuRemoveFromFavorites.Visible = false;
                    this.contextMenuStrip1.Show(this.lvDeSyncUsers, e.X, e.Y);
                }
            }
        }

        /// <summary>
        /// False after each right MouseDown, true once MouseClick has handled the press; it is read
        /// only by MouseUp.
        /// </summary>
        private bool _bClickHandled;

        private void lvDeSyncUsers_Resize(object sender, EventArgs e)
        {
            ResizeColumns(sender);
        }

        /// <summary>
        /// Set while ResizeColumns runs so that a nested call skips the width changes.
        /// </summary>
        private bool Resizing;

        /// <summary>
        /// Fixed widths: 48 for the picture, 30 for the favourite mark, 0 to hide the user-number
        /// column. The name column gets the rest of the client width minus 78 (48+30); for example,
        /// a client width of 400 gives 322.
        /// </summary>
        private void ResizeColumns(object sender)
        {
            float factor = 0f;
            if (Resizing == false)
            {
                this.Resizing = true;

                ListView list = sender as ListView;
                if (list != null)
                {
                    float total = 0;
                    // The name column is the only proportional column and has weight 4, so factor
                    // is 4/4 = 1 and it takes all remaining width.
                    total += 4;     // column 2

                    for (int i = 0; i < list.Columns.Count; i++)
                    {
                        switch (i)
                        {
                            case 0:     // image
                                list.Columns[i].Width = 48;
                                break;
                            case 1:     // favorite symbol
                                list.Columns[i].Width = 30;
                                break;
                            case 2:     // name
                                factor = 4 / total;
                                list.Columns[i].Width = (Int32)(factor * (list.ClientRectangle.Width - 78));
                                break;
                            case 3:     // Benutzernummer
                                list.Columns[i].Width = 0;
                                break;
                        }
                    }
                }
            }

            Resizing = false;
        }

        /// <summary>
        /// Tells the user whether the button will return a selection or just close.
        /// </summary>
        private void lvDeSyncUsers_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvDeSyncUsers.SelectedItems.Count > 0)
                btnOk.Text = Localization.Common.ButtonOK;
            else btnOk.Text = Localization.Common.ButtonCancel;
        }

        /// <summary>
        /// Opens the new-contact dialog. On OK, a contact whose user number already appears in the
        /// list is only selected and scrolled into view, so the same number is never added twice.
        /// </summary>
        private void menuAddNewContact_Click(object sender, EventArgs e)
        {
            frmNewDeSyncContact newContactForm = new frmNewDeSyncContact();
            newContactForm.StartPosition = FormStartPosition.CenterScreen;
            newContactForm.Left = this.Left + 30;
            newContactForm.Top = this.Top + 30;
            DialogResult Resultat = newContactForm.ShowDialog(this);
            if (Resultat == DialogResult.OK)
            {
                Contact newContact = newContactForm.DeSyncUser;
                bool bFound = false;

                foreach (ListViewItem liContact in lvDeSyncUsers.Items)
                {
                    Contact listContact = (Contact)liContact.Tag;
                    if (listContact.FENBETECUserNumber == newContact.FENBETECUserNumber)
                    {
                        bFound = true;
                        liContact.Selected = true;
                        liContact.EnsureVisible();
                        break;
                    }
                }
                if (bFound == false)
                {
                    // Add this user and select him
                    newContact.FENBETECCustomerNumber = newContact.FENBETECCustomerNumber.Replace('-', '/');
                    // Zero marks the contact as a favourite that has not yet been picked, so
                    // RefreshFavList stores it.
                    newContact.FavCount = 0;

                    string dispName = newContact.ShortName;
                    // The customer suffix appears only for contacts of another customer; for
                    // example, ShortName "ab" with customer "12/3" while the own number is "45"
                    // shows "ab (12/3)".
                    if (String.Compare(newContact.FENBETECCustomerNumber, _FENBETECCustomerNumber) != 0)
                        dispName += " (" + newContact.FENBETECCustomerNumber + ")";
                    ListViewItem newLVItem = new ListViewItem(dispName, NoUserPicture);
                    newLVItem.SubItems.Add("   ");
                    newLVItem.SubItems.Add(dispName);
                    newLVItem.SubItems.Add(newContact.FENBETECUserNumber.ToString());
                    newLVItem.Tag = newContact;
                    lvDeSyncUsers.Items.Add(newLVItem);
                    // Writes the stored contact list and then the favourite list, so the new
                    // contact reappears on the next load.
                    AddToAdditionalUserList(newContact);
                    RefreshFavList();
                }
            }
        }

        private void menuAddToFavorites_Click(object sender, EventArgs e)
        {
            if (this.lvDeSyncUsers.SelectedItems.Count > 0)
            {
                Contact contact = (Contact)lvDeSyncUsers.SelectedItems[0].Tag;
                // Zero counts as a favourite with no picks; Sort then re-applies
                // ListViewItemSorter with the changed count before the file is rewritten.
                contact.FavCount = 0;
                lvDeSyncUsers.Sort();
                RefreshFavList();
            }
        }

        private void menuRemoveFromFavorites_Click(object sender, EventArgs e)
        {
            if (this.lvDeSyncUsers.SelectedItems.Count > 0)
            {
                Contact contact = (Contact)lvDeSyncUsers.SelectedItems[0].Tag;
                // A hand-added contact is also dropped from the stored contact list so it does not
                // return on the next load; the item itself stays in the current list.
                if (AdditionalUsers != null)
                {
                    for (int i = 0; i < AdditionalUsers.Count; i++)
                    {
                        if (contact.FENBETECUserNumber == AdditionalUsers[i].FENBETECUserNumber)
                        {
                            AdditionalUsers.Remove(AdditionalUsers[i]);
                            Favorites.WriteAdditionalUsers(AdditionalUsers);
                            break;
                        }
                    }
                }
                // -1 excludes the contact from RefreshFavList, so its count is removed from the
                // file.
                contact.FavCount = -1;
                lvDeSyncUsers.Sort();
                RefreshFavList();
            }
        }

        /// <summary>
        /// The contact is added only if no stored entry has the same FENBETECUserNumber. The file is
        /// written only when something was added.
        /// </summary>
        private void AddToAdditionalUserList(Contact User)
        {
            bool bFound = false;
            if (AdditionalUsers != null)
            {
                foreach (Contact u in AdditionalUsers)
                {
                    if (u.FENBETECUserNumber == User.FENBETECUserNumber)
                        bFound = true;
                }
            }
            if (!bFound)
            {
                if (AdditionalUsers == null)
                    AdditionalUsers = new List<Contact>();
                AdditionalUsers.Add(User);
                Favorites.WriteAdditionalUsers(AdditionalUsers);
            }
        }

        /// <summary>
        /// Rebuilds the stored pairs from every list item with FavCount &gt;= 0 and writes them
        /// all. Counts -1, 0 and 5 give two entries. Ids stored earlier that are not in the list
        /// are dropped from the file.
        /// </summary>
        private void RefreshFavList()
        {
            if (Favs != null)
                Favs.Clear();
            else Favs = new List<Favorites.Favorite>();
            foreach (ListViewItem liContact in lvDeSyncUsers.Items)
            {
                Contact listContact = (Contact)liContact.Tag;
                if (listContact.FavCount >= 0)
                {
                    Favorites.Favorite entry;
                    entry.Id = listContact.FENBETECUserNumber.ToString();
                    entry.Cnt = listContact.FavCount;
                    Favs.Add(entry);
                }
            }
            Favorites.Write(Favs);
        }

        /// <summary>
        /// Persistence in an INI file, section DeSync. The path is resolved on the first Read or
        /// ReadAdditionalUsers: it is ValreRia.ini unless [DN2000] UserProfile is "1", in which
        /// case the file under the roaming ApplicationData folder is used. Both writers do nothing
        /// until a read has resolved the path.
        /// </summary>
        private static class Favorites
        {
            /// <summary>
            /// One stored favourite: Id is the user number as text, Cnt the pick count, where 0
            /// means marked but never picked.
            /// </summary>
            public struct Favorite
            {
                public String Id;
                public Int32 Cnt;
            }

            /// <summary>
            /// Static, so it is shared by every form instance. Once a read has resolved it, the
            /// UserProfile flag is not read again in the process.
            /// </summary>
            private static String ValreRia_Ini;

            private const String UserProfileSection = "DN2000";
            private const String UserProfileKey = "UserProfile";
            private const string FavoritesSection = "DeSync";
            private const string FavoritesKey = "Favs";
            private const string AdditionalUsersKey = "MyContacts";

            /// <summary>
            /// MyContacts holds '|'-separated entries in the form customer_number_name@…. Text
            /// before the first '@' is split at the first '_' into the customer number and the
            /// rest, and the rest at the next '_' into the user number and the name. "12-3_45_ab@x"
            /// gives customer "12/3", number 45 and ShortName "*ab*".
            /// </summary>
            public static List<Contact> ReadAdditionalUsers()
            {
                string sFavorites;

                if (string.IsNullOrEmpty(ValreRia_Ini))
                {
                    ValreRia_Ini = "ValreRia.ini";
                    string sFlag = Ini.ReadValue(UserProfileSection, UserProfileKey, null, ValreRia_Ini, 0);
                    if (sFlag == "1")
                    {
                        ValreRia_Ini = System.IO.Path.Combine(
                            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                            @"ValreRia.ini");
                    }
                }
                sFavorites = Ini.ReadValue(FavoritesSection, AdditionalUsersKey, null, ValreRia_Ini, 0);
                if (!string.IsNullOrEmpty(sFavorites))
                {
                    List<Contact> l = new List<Contact>();
                    string[] aFavorites = sFavorites.Split('|');
                    for (int i = 0; i < aFavorites.Length; i++)
                    {
                        Contact AdditionalContact = new Contact();
                        int pos = aFavorites[i].IndexOf('@');
                        // Each IndexOf test requires pos > 0, so an entry without '@', or with an
                        // empty customer number or user number, is skipped. A non-numeric user
                        // number is skipped as well.
                        if (pos > 0)
                        {
                            sFavorites = aFavorites[i].Substring(0, pos);
                            pos = sFavorites.IndexOf('_');
                            if (pos > 0)
                            {
                                AdditionalContact.FENBETECCustomerNumber = sFavorites.Substring(0, pos).Replace('-', '/');
                                sFavorites = sFavorites.Substring(pos + 1);
                                pos = sFavorites.IndexOf('_');
                                int UserNumberValue;
                                if ((pos > 0) && (int.TryParse(sFavorites.Substring(0, pos), out UserNumberValue)))
                                {
                                    AdditionalContact.FENBETECUserNumber = UserNumberValue;
                                    // The asterisks set hand-added contacts apart from names
                                    // delivered by the service.
                                    AdditionalContact.ShortName = '*' + sFavorites.Substring(pos + 1) + '*';
                                    AdditionalContact.FavCount = 0;
                                    // The whole raw entry is kept as EMailAddress because
                                    // WriteAdditionalUsers writes that field back unchanged; that
                                    // keeps the stored text round-trip exact.
                                    AdditionalContact.EMailAddress = aFavorites[i];
                                    l.Add(AdditionalContact);
                                }
                            }
                        }
                    }
                    // May be empty when no entry parsed; null is returned only when the key is
                    // missing or empty.
                    return l;
                }
                return null;
            }

            /// <summary>
            /// Favs is a flat '|' list of alternating ids and counts: "45|3|67|0" gives (45,3) and
            /// (67,0). The loop bound Length-1 ignores a trailing id without a count, and pairs
            /// whose count is not an integer are skipped.
            /// </summary>
            public static List<Favorite> Read()
            {
                string sFavorites;

                if (string.IsNullOrEmpty(ValreRia_Ini))
                {
                    ValreRia_Ini = "ValreRia.ini";
                    string sFlag = Ini.ReadValue(UserProfileSection, UserProfileKey, null, ValreRia_Ini, 0);
                    if (sFlag == "1")
                    {
                        ValreRia_Ini = System.IO.Path.Combine(
                            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                            @"ValreRia.ini");
                    }
                }
                sFavorites = Ini.ReadValue(FavoritesSection, FavoritesKey, null, ValreRia_Ini, 0);
                if (!string.IsNullOrEmpty(sFavorites))
                {
                    List<Favorite> l = new List<Favorite>();
                    string[] aFavorites = sFavorites.Split('|');
                    for (int i = 0; i < aFavorites.Length - 1; i += 2)
                    {
                        Favorites.Favorite fav;    //ID+CNT
                        int resultCount;
                        if (int.TryParse(aFavorites[i + 1], out resultCount))
                        {
                            fav.Id = aFavorites[i];
                            fav.Cnt = resultCount;
                            l.Add(fav);
                        }
                    }
                    return l;
                }
                return null;
            }

            /// <summary>
            /// Joins each contact's EMailAddress with '|', the format ReadAdditionalUsers splits. A
            /// contact whose EMailAddress does not follow the customer_number_name@… form is
            /// written but not read back.
            /// </summary>
            public static void WriteAdditionalUsers(List<Contact> AdditionalUsers)
            {
                if (!string.IsNullOrEmpty(ValreRia_Ini) && (AdditionalUsers != null))
                {
                    string sFavorites = string.Empty;
                    for (int i = 0; i < AdditionalUsers.Count; i++)
                    {
                        if (sFavorites.Length > 0)
                            sFavorites += '|';
                        sFavorites = sFavorites + AdditionalUsers[i].EMailAddress;
                    }
                    if (sFavorites.Length == 0)
                        Ini.WriteValue(FavoritesSection, AdditionalUsersKey, null, ValreRia_Ini);
                    else Ini.WriteValue(FavoritesSection, AdditionalUsersKey, sFavorites, ValreRia_Ini);
                }
            }

            /// <summary>
            /// Flattens the pairs into the form Read expects: [(45,3),(67,0)] becomes "45|3|67|0".
            /// The parameter name hides the enclosing class name inside this method.
            /// </summary>
            public static void Write(List<Favorite> Favorites)
            {
                if (!string.IsNullOrEmpty(ValreRia_Ini) && (Favorites != null))
                {
                    string sFavorites = string.Empty;
                    for (int i = 0; i < Favorites.Count; i++)
                    {
                        if (sFavorites.Length > 0)
                            sFavorites += '|';
                        sFavorites = sFavorites + Favorites[i].Id + '|' + Favorites[i].Cnt.ToString();
                    }
                    if (sFavorites.Length == 0)
                        Ini.WriteValue(FavoritesSection, FavoritesKey, null, ValreRia_Ini);
                    else Ini.WriteValue(FavoritesSection, FavoritesKey, sFavorites, ValreRia_Ini);
                }
            }
        }

        /// <summary>
        /// KeyPreview is set, so Escape reaches this handler even while the list has focus.
        /// </summary>
        private void frmDeSyncUsers_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == 27)    // 27 = Escape
            {
                this.Close();
            }
        }

        /// <summary>
        /// Without IntendedBounds, the client area is the list plus margins: with the list at 10,10
        /// sized 300x400 and a 25-high button, it becomes 320x455. The border stays fixed and the
        /// list hidden until the reply arrives.
        /// </summary>
        private void frmDeSyncUsers_Load(object sender, EventArgs e)
        {
            if (!IntendedBounds.Size.IsEmpty)
            {
                Bounds = IntendedBounds;
            }
            else
            {
                this.ClientSize = new System.Drawing.Size(lvDeSyncUsers.Width + (2 * lvDeSyncUsers.Left), lvDeSyncUsers.Height + (3 * lvDeSyncUsers.Top) + btnOk.Height);
            }

            FormBorderStyle = FormBorderStyle.FixedSingle;
            lvDeSyncUsers.Visible = false;
            lblMessage.Visible = true;

            raeWebService.abo_funcs client = new raeWebService.abo_funcs();
            // The "DESYNC" argument is passed with the credentials; the reply arrives in
            // Client_AlleNutzerInfosErweitertCompleted.
            client.AlleNutzerInfosErweitertAsync(FENBETECUserId, FENBETECUserPwd, "DESYNC");
            client.AlleNutzerInfosErweitertCompleted += new raeWebService.AlleNutzerInfosErweitertCompletedEventHandler(Client_AlleNutzerInfosErweitertCompleted);
        }

        /// <summary>
        /// Account customer number from KUNDE/KDNR, empty until a reply has it. Contacts with a
        /// different customer number get it appended to their name.
        /// </summary>
        private string _FENBETECCustomerNumber = string.Empty;

        /// <summary>
        /// Handles the service reply. An error shows a red message and schedules closing. Otherwise
        /// it fills the list, merges stored data and sizes the columns.
        /// </summary>
        private void Client_AlleNutzerInfosErweitertCompleted(object sender, raeWebService.AlleNutzerInfosErweitertCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // Error occured while getting the users (DeSync users or contacts)
                lblMessage.Text = Localization.DeSyncUsers.ErrorNetworkConnection;
                if (!IntendedBounds.Size.IsEmpty)
                {
                    Bounds = IntendedBounds;
                }
                else
                {
                    ClientSize = new System.Drawing.Size(lvDeSyncUsers.Width + (2 * lvDeSyncUsers.Left), lvDeSyncUsers.Height + (3 * lvDeSyncUsers.Top) + btnOk.Height);
                }
                lblMessage.ForeColor = System.Drawing.Color.Red;
                // One-shot close after 2000 ms; the form stays open with the message until then.
                _tmCloseWindow = new System.Windows.Forms.Timer();
                _tmCloseWindow.Interval = 2000;
                _tmCloseWindow.Tick += new EventHandler(_tmCloseWindow_Tick);
                _tmCloseWindow.Start();
            }
            else
            {
                // request was successful
                _FENBETECCustomerNumber = string.Empty;
                string ImagePath = null;
                XmlDocument doc = new XmlDocument();
                // Clearing the resolver keeps the parser from fetching external DTDs or entities
                // referenced by the reply text.
                doc.XmlResolver = null;
                doc.LoadXml(e.Result);
                FormBorderStyle = FormBorderStyle.Sizable;
                lblMessage.Visible = false;
                lvDeSyncUsers.Visible = true;
                btnOk.Visible = true;
                if (!IntendedBounds.Size.IsEmpty)
                {
                    Bounds = IntendedBounds;
                }
                else
                {
                    ClientSize = new System.Drawing.Size(lvDeSyncUsers.Width + (2 * lvDeSyncUsers.Left), lvDeSyncUsers.Height + (3 * lvDeSyncUsers.Top) + btnOk.Height);
                }
                // Applied only once the list is shown and the border is sizable.
                this.MinimumSize = new System.Drawing.Size(310, 477);
                lvDeSyncUsers.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                ilDeSyncUsers = new ImageList();
                ilDeSyncUsers.ImageSize = new System.Drawing.Size(48, 48);
                Bitmap silhouette = new Bitmap(Properties.Resources.Silhouette_grau_414x414);
                ilDeSyncUsers.Images.Add(NoUserPicture, silhouette);
                lvDeSyncUsers.SmallImageList = ilDeSyncUsers;
                lvDeSyncUsers.LargeImageList = ilDeSyncUsers;

                // IMAGE_PATH is a prefix concatenated with each IMAGENAME. When it is absent,
                // ImagePath stays null and the URL is just the name.
                XmlNodeList xIMAGEPATH = doc.GetElementsByTagName("IMAGE_PATH");
                if (xIMAGEPATH.Count > 0)
                {
                    ImagePath = xIMAGEPATH[0].InnerText.Trim();
                }
                // Only the first KUNDE element is used; its KDNR is appended to the window title.
                XmlNodeList xKunde = doc.GetElementsByTagName("KUNDE");
                if (xKunde.Count > 0)
                {
                    XmlNode kunde = xKunde[0];
                    XmlElement xKDNR = kunde["KDNR"];
                    if (xKDNR != null)
                    {
                        _FENBETECCustomerNumber = xKDNR.InnerText.Trim();
                        Text = Text + " " + _FENBETECCustomerNumber;
                    }
                }
                // GetElementsByTagName finds BENUTZER elements at any depth in the reply.
                XmlNodeList xBenutzerListe = doc.GetElementsByTagName("BENUTZER");
                List<ListViewItem> lviBenutzerListe = new List<ListViewItem>(xBenutzerListe.Count);

                // Stored data is loaded only with favourites on; otherwise both lists are null and
                // the merge steps below are skipped.
                if (ShowFavorites)
                {
                    Favs = Favorites.Read();
                    AdditionalUsers = Favorites.ReadAdditionalUsers();
                }
                else
                {
                    Favs = null;
                    AdditionalUsers = null;
                }

                // A user is listed only with a non-empty name, a user number that parses to
                // non-zero, DESYNC parsing as true, and a non-empty EMAILDESYNC. A name in
                // Users2Hide, compared case-insensitively, hides the user.
                foreach (XmlElement xBenutzer in xBenutzerListe)
                {
                    XmlElement xBenutzername = xBenutzer["BENUTZERNAME"];
                    XmlElement xBenutzernummer = xBenutzer["BENUTZERNR"];
                    XmlElement xMailEmpfaenger = xBenutzer["EMAIL"];
                    XmlElement xMailDeSync = xBenutzer["EMAILDESYNC"];
                    XmlElement xDESYNC = xBenutzer["DESYNC"];
                    XmlElement xIMAGE = xBenutzer["IMAGE"];
                    XmlElement xIMAGENAME = xBenutzer["IMAGENAME"];
                    bool bDesync = false;
                    string txtBenutzername = xBenutzername != null ? xBenutzername.InnerText.Trim() : string.Empty;
                    string txtBenutzernummer = xBenutzernummer != null ? xBenutzernummer.InnerText.Trim() : string.Empty;
                    int nUserNumber = 0;
                    if (!string.IsNullOrEmpty(txtBenutzernummer))
                        int.TryParse(txtBenutzernummer, out nUserNumber);
                    string txtMailEmpfaenger = xMailEmpfaenger != null ? xMailEmpfaenger.InnerText.Trim() : string.Empty;
                    string txtMailDeSync = xMailDeSync != null ? xMailDeSync.InnerText.Trim() : String.Empty;
                    string txtImageName = xIMAGENAME != null ? xIMAGENAME.InnerText.Trim() : string.Empty;
                    bDesync = false;
                    if (xDESYNC != null)
                        bool.TryParse(xDESYNC.InnerText.Trim(), out bDesync);
                    // EMail address is mandatory, too.
                    if (!string.IsNullOrEmpty(txtBenutzername) && (nUserNumber != 0) && bDesync && (txtMailDeSync != String.Empty))
                    {
                        bool bHideUser = false;
                        if (Users2Hide != null && Users2Hide.Length > 0)
                        {
                            for (int i = 0; i < Users2Hide.Length; i++)
                            {
                                if (string.Compare(txtBenutzername, Users2Hide[i], true) == 0)
                                {
                                    bHideUser = true;
                                    break;
                                }
                            }
                        }
                        if (!bHideUser)
                        {
                            ListViewItem lviBenutzer = new ListViewItem(txtBenutzername, NoUserPicture);
                            lviBenutzer.SubItems.Add("   ");
                            lviBenutzer.SubItems.Add(txtBenutzername);
                            lviBenutzer.SubItems.Add(txtBenutzernummer);
                            lviBenutzer.Tag = new Contact
                            {
                                ShortName = txtBenutzername,
                                FENBETECUserNumber = nUserNumber,
                                FENBETECCustomerNumber = _FENBETECCustomerNumber,
                                FENBETECImageURL = string.IsNullOrEmpty(txtImageName) ? string.Empty : ImagePath + txtImageName,
                                EMailAddress = txtMailEmpfaenger,
                                RMOEMailAddress = txtMailDeSync,
                                FavCount = -1
                            };
                            lviBenutzerListe.Add(lviBenutzer);

                            // A decoded picture replaces the silhouette under the user-number key.
                            // Bad base64, or a failure while adding the picture, is swallowed and
                            // leaves the silhouette.
                            byte[] fo = null;
                            if (xIMAGE != null)
                            {
                                try
                                {
                                    fo = Convert.FromBase64String(xIMAGE.InnerText.Trim());
                                    if (fo.Length != 0)
                                    {
                                        ilDeSyncUsers.Images.Add(txtBenutzernummer, BitmapFromByteArray(fo));
                                        lviBenutzer.ImageKey = txtBenutzernummer;
                                    }
                                }
                                catch (Exception)
                                { }
                            }
                        }
                    }
                }

                // Stored contacts whose user number the service already delivered are not shown,
                // so the service entry wins. Those contacts stay in AdditionalUsers.
                if (ShowFavorites && (AdditionalUsers != null))
                {
                    for (int i = 0; i < AdditionalUsers.Count; i++)
                    {
                        bool bFound = false;
                        foreach (ListViewItem liContact in lviBenutzerListe)
                        {
                            Contact listContact = (Contact)liContact.Tag;
                            if (listContact.FENBETECUserNumber == AdditionalUsers[i].FENBETECUserNumber)
                            {
                                bFound = true;
                                break;
                            }
                        }
                        if (!bFound)
                        {
                            string itemText = AdditionalUsers[i].ShortName;
                            if (String.Compare(AdditionalUsers[i].FENBETECCustomerNumber, _FENBETECCustomerNumber) != 0)
                                itemText += " (" + AdditionalUsers[i].FENBETECCustomerNumber + ")";
                            ListViewItem lviBenutzer = new ListViewItem(itemText, NoUserPicture);
                            lviBenutzer.SubItems.Add("   ");
                            lviBenutzer.SubItems.Add(itemText);
                            lviBenutzer.SubItems.Add(AdditionalUsers[i].FENBETECUserNumber.ToString());
                            lviBenutzer.Tag = AdditionalUsers[i];
                            lviBenutzerListe.Add(lviBenutzer);
                        }
                    }
                }
                // Each item whose user number text equals a stored Id takes that count. Service
                // users without a match stay at -1, and hand-added contacts stay at 0.
                if (ShowFavorites && (Favs != null))
                {
                    foreach (ListViewItem liContact in lviBenutzerListe)
                    {
                        Contact listContact = (Contact)liContact.Tag;
                        for (int i = 0; i < Favs.Count; i++)
                        {
                            if (listContact.FENBETECUserNumber.ToString() == Favs[i].Id)
                                listContact.FavCount = Favs[i].Cnt;
                        }
                    }
                }
                // The sorter is installed before the items are added.
                lvDeSyncUsers.ListViewItemSorter = new ListViewItemComparer();
                lvDeSyncUsers.Sort();
                lvDeSyncUsers.Items.AddRange(lviBenutzerListe.ToArray());
                // ResizeColumns then overrides the auto-sized name width so it fills the remaining
                // client width.
                lvDeSyncUsers.Columns[0].Width = 48;
                lvDeSyncUsers.Columns[1].Width = 30;
                lvDeSyncUsers.Columns[2].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                lvDeSyncUsers.Columns[3].Width = 0;
                ResizeColumns(lvDeSyncUsers);
                // Focus lets Enter and the Apps key act on the list right away.
                lvDeSyncUsers.Focus();
            }
        }

        /// <summary>
        /// The components container holds the context menu, so disposing it releases the menu with
        /// the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Private/Protected Methods

        #region Windows Form Designer generated code

        /// <summary>
        /// Builds the controls, applies the localized resources, and wires every list, button, menu
        /// and form handler used above. KeyPreview lets the form-level Escape handler see keys
        /// first.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmDeSyncUsers));
            this.lvDeSyncUsers = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.lblMessage = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuRemoveFromFavorites = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAddToFavorites = new System.Windows.Forms.ToolStripMenuItem();
            this.menuAddNewContact = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lvDeSyncUsers
            // 
            resources.ApplyResources(this.lvDeSyncUsers, "lvDeSyncUsers");
            this.lvDeSyncUsers.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lvDeSyncUsers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
            this.lvDeSyncUsers.FullRowSelect = true;
            this.lvDeSyncUsers.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lvDeSyncUsers.MultiSelect = false;
            this.lvDeSyncUsers.Name = "lvDeSyncUsers";
            this.lvDeSyncUsers.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lvDeSyncUsers.UseCompatibleStateImageBehavior = false;
            this.lvDeSyncUsers.View = System.Windows.Forms.View.Details;
            this.lvDeSyncUsers.SelectedIndexChanged += new System.EventHandler(this.lvDeSyncUsers_SelectedIndexChanged);
            this.lvDeSyncUsers.DoubleClick += new System.EventHandler(this.lvDeSyncUsers_DoubleClick);
            this.lvDeSyncUsers.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvDeSyncUsers_KeyDown);
            this.lvDeSyncUsers.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.lvDeSyncUsers_KeyPress);
            this.lvDeSyncUsers.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lvDeSyncUsers_MouseClick);
            this.lvDeSyncUsers.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lvDeSyncUsers_MouseDown);
            this.lvDeSyncUsers.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lvDeSyncUsers_MouseUp);
            this.lvDeSyncUsers.Resize += new System.EventHandler(this.lvDeSyncUsers_Resize);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // columnHeader3
            // 
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
            // 
            // columnHeader4
            // 
            resources.ApplyResources(this.columnHeader4, "columnHeader4");
            // 
            // lblMessage
            // 
            resources.ApplyResources(this.lblMessage, "lblMessage");
            this.lblMessage.Name = "lblMessage";
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.FlatAppearance.BorderSize = 0;
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // contextMenuStrip1
            // 
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuRemoveFromFavorites,
            this.menuAddToFavorites,
            this.menuAddNewContact});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            // 
            // menuRemoveFromFavorites
            // 
            resources.ApplyResources(this.menuRemoveFromFavorites, "menuRemoveFromFavorites");
            this.menuRemoveFromFavorites.Name = "menuRemoveFromFavorites";
            this.menuRemoveFromFavorites.Click += new System.EventHandler(this.menuRemoveFromFavorites_Click);
            // 
            // menuAddToFavorites
            // 
            resources.ApplyResources(this.menuAddToFavorites, "menuAddToFavorites");
            this.menuAddToFavorites.Name = "menuAddToFavorites";
            this.menuAddToFavorites.Click += new System.EventHandler(this.menuAddToFavorites_Click);
            // 
            // menuAddNewContact
            // 
            resources.ApplyResources(this.menuAddNewContact, "menuAddNewContact");
            this.menuAddNewContact.Name = "menuAddNewContact";
            this.menuAddNewContact.Click += new System.EventHandler(this.menuAddNewContact_Click);
            // 
            // frmDeSyncUsers
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.lvDeSyncUsers);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDeSyncUsers";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.frmDeSyncUsers_Load);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.frmDeSyncUsers_KeyPress);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion Windows Form Designer generated code
    }
}
