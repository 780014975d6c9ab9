/*
 * A WinForms user control, visible to COM, that shows users in one ListView in two modes. The
 * local mode lists users whose picture files sit in the _dnsclip folder. The web mode lists users
 * read from the raeWebService call AlleNutzerInfosErweitert or from its cached rmouserlist.xml.
 * Both fill methods rebuild the image lists and the seven fixed columns, keep a Contact in each
 * row's Tag and set viewMode, which decides whether column 5 (trash) or column 6 (add) is live. A
 * mouse-down records the column under the cursor, and the click that follows acts on the selected
 * row through CheckSelectedUsers: it switches modes through the AddNew and GoBack rows, or raises
 * one of the four events so the host deletes, edits or adds users. ResizeColumns sets every column
 * width and lets column 2 take up the spare width, and the width-changing handler holds the
 * columns at those widths.
 */
using RalviDor.Localization;
using RalviDor.raeWebService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.IO;
using System.Net;
using System.Net.Security;
using FENBETECUserListDictionary = RalviDor.Localization.FENBETECUserList;

namespace RalviDor
{
    /// <summary>
    /// ComSourceInterfaces names IMyComHelperEvents as the interface COM clients sink this
    /// control's events through. Hosts drive the control with LoadLocalUserList,
    /// LoadFENBETECWebServiceUserList and CreateAllSelectedUsers, and react to the four events
    /// declared below.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), Guid("6FB491D0-2300-42D2-AC95-0ED006578681"), ComSourceInterfaces(typeof(IMyComHelperEvents))]
    public class FENBETECUserList : UserControl, IRMOUserList
    {
        //ListView Konstante
        public const int LVM_FIRST = 0x1000;
        public const int LVM_SETITEM = LVM_FIRST + 6;
        public const int LVIF_IMAGE = 0x02;
        public const int LVW_FIRST = 0x1000;
        public const int LVM_SETEXTENDEDLISTVIEWSTYLE = (LVW_FIRST + 54);
        public const int LVM_GETEXTENDEDLISTVIEWSTYLE = (LVW_FIRST + 55);
        public const int LVS_EX_SUBITEMIMAGES = 0x00000002;

        //Listview UserImages Keys
        private const string NoUserPicture = "NoUserPicture";
        private const string CheckPicture = "CheckPicture";
        private const string TrashPicture = "TrashPicture";
        private const string AddPicture = "AddPicture";
        private const string GoBackPicture = "GoBackPicture";

        /// <summary>
        /// Both lists are rebuilt by each fill method. The first is the 38x38 SmallImageList and
        /// also receives per-user pictures, keyed by user name in the local list and by user number
        /// in the web list. The second is the 24x24 LargeImageList, which
        /// lvFENBETECUsers_DrawSubItem reads by index.
        /// </summary>
        ImageList ilDeSyncUsers;
        ImageList ilSmallDeSyncUsers;

        /// <summary>
        /// Holds the KDNR value from the last web list and is copied into every Contact built
        /// afterwards. It is cleared at the start of each web fill, so local rows built before any
        /// web load carry an empty string.
        /// </summary>
        private string _FENBETECCustomerNumber = string.Empty;

        /// <summary>
        /// User names taken from the local picture files. The web list leaves out any user whose
        /// name matches one of these exactly, with case counting.
        /// </summary>
        private List<string> UsersExists = new List<string>();

        /// <summary>
        /// Widths stored by ResizeColumns, one per column index.
        /// lvFENBETECUsers_ColumnWidthChanging puts these back, so a user drag cannot change a
        /// column.
        /// </summary>
        private int[] thisColumnWidth;
        /// <summary>
        /// The subitem index under the cursor at the last mouse-down, which CheckSelectedUsers
        /// reads on the click that follows. It is -1 when the press hit a row but no subitem.
        /// </summary>
        private int HitColumnIndex;

        /// <summary>
        /// Blocks ResizeColumns from running again while it is still setting widths.
        /// </summary>
        private bool Resizing;

        public FENBETECUserList()
        {
            InitializeComponent();
        }

        private string User { get; set; }

        private Contact DeSyncUser { get; set; }
        /// <summary>
        /// Copied from FENBETECUserNumber and FENBETECPwd by the two Open methods. The id must be
        /// above 0 and the password non-empty before the AddNew row is shown or the web call is
        /// made.
        /// </summary>
        private int FENBETECUserId { get; set; }
        private string FENBETECUserPwd { get; set; }

        private string[] Users2Hide { get; set; }

        private bool ShowFavorites { get; set; }

        public Rectangle IntendedBounds { get; set; }

        /// <summary>
        /// Set by each fill method. CheckSelectedUsers, ResizeColumns and the width handler read it
        /// to decide which of columns 5 and 6 is active.
        /// </summary>
        public eViewMode viewMode { get; set; }

        /// <summary>
        /// Runs when the control loads: sizes the list and the loading panel to the control and
        /// wires the handlers that InitializeComponent leaves out.
        /// </summary>
        private void ucUserList_Load(object sender, EventArgs e)
        {
            // The callback replaces the one for the whole process, not just for this control. A
            // server certificate passes only when SslPolicyErrors is None, and this applies to the
            // web service calls made further down.
            ServicePointManager.ServerCertificateValidationCallback =
            new System.Net.Security.RemoteCertificateValidationCallback((certSender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; });
            lvFENBETECUsers.Top = 0;
            lvFENBETECUsers.Left = 0;
            lvFENBETECUsers.Height = this.Height;
            lvFENBETECUsers.Width = this.Width;
            // OwnerDraw makes the list raise DrawColumnHeader and DrawSubItem. Without it, the
            // icon tags set on the subitems would draw nothing.
            lvFENBETECUsers.OwnerDraw = true;
            lvFENBETECUsers.DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(lvFENBETECUsers_DrawColumnHeader);
            lvFENBETECUsers.DrawSubItem += new DrawListViewSubItemEventHandler(lvFENBETECUsers_DrawSubItem);
            lvFENBETECUsers.MouseDown += new MouseEventHandler(lvFENBETECUsers_MouseDown);
            lvFENBETECUsers.MouseMove += new MouseEventHandler(lvFENBETECUsers_MouseMove);
            lvFENBETECUsers.Click += new EventHandler(lvFENBETECUsers_Click);
            lvFENBETECUsers.ColumnWidthChanging += new ColumnWidthChangingEventHandler(lvFENBETECUsers_ColumnWidthChanging);
            
            lvFENBETECUsers.MouseWheel += new MouseEventHandler(lvFENBETECUsers_MouseWheel);
            

            pnLoadUserInfo.Top = 0;
            pnLoadUserInfo.Left = 0;
            pnLoadUserInfo.Width = lvFENBETECUsers.Width;
            pnLoadUserInfo.Height = lvFENBETECUsers.Height;
            // Centres the label in the panel. Example: with a 150-high panel and an 18-high label,
            // Top is 75 - 9 = 66.
            lblLoadUser.Top = pnLoadUserInfo.Height / 2 - lblLoadUser.Height / 2;
            lblLoadUser.Left = pnLoadUserInfo.Width / 2 - lblLoadUser.Width / 2;
        }

        /// <summary>
        /// With Ctrl or Shift held, the wheel scrolls three rows at a time. Scrolling down finds
        /// the last row that is fully shown and makes the row three below it visible, clamped to
        /// the last row: top row 10, last shown row 19 and 25 rows give row 22. Scrolling up makes
        /// the row three above the top row visible, clamped to 0.
        /// </summary>
        private void lvFENBETECUsers_MouseWheel(object sender, MouseEventArgs e)
        {
            if ((ModifierKeys.HasFlag(Keys.Control) || ModifierKeys.HasFlag(Keys.Shift)) && lvFENBETECUsers.TopItem != null)
            {
                if (e.Delta < 0)
                {
                    ListViewItem lastIndex = lvFENBETECUsers.TopItem;

                    for (int i = lvFENBETECUsers.TopItem.Index + 1; i < lvFENBETECUsers.Items.Count; i++)
                    {
                        // The loop stops at the first row that is not wholly inside the client
                        // area, so lastIndex ends as the bottom row that is fully shown.
                        if (!lvFENBETECUsers.ClientRectangle.Contains(lvFENBETECUsers.Items[i].Bounds))
                        {
                            break;
                        }
                        lastIndex = lvFENBETECUsers.Items[i];
                    }
                    // When the last row is already fully shown, there is nothing further to scroll
                    // to.
                    if (lastIndex.Index < lvFENBETECUsers.Items.Count - 1)
                    {
                        int iScroll = lastIndex.Index + 3;
                        if (iScroll > lvFENBETECUsers.Items.Count - 1)
                            iScroll = lvFENBETECUsers.Items.Count - 1;
                        lvFENBETECUsers.Items[iScroll].EnsureVisible();
                    }
                }
                else if (lvFENBETECUsers.TopItem.Index > 0)
                {
                    int iScroll = lvFENBETECUsers.TopItem.Index - 3;
                    if (iScroll < 0)
                        iScroll = 0;
                    lvFENBETECUsers.Items[iScroll].EnsureVisible();
                }
            }
        }

        /// <summary>
        /// HoverSelection is off while Ctrl or Shift is held, so moving the mouse during a
        /// multi-row selection does not replace that selection with the row under the cursor. It is
        /// back on otherwise.
        /// </summary>
        private void lvFENBETECUsers_MouseMove(object sender, MouseEventArgs e)
        {
            if (ModifierKeys.HasFlag(Keys.Control) || ModifierKeys.HasFlag(Keys.Shift))
            {
                lvFENBETECUsers.HoverSelection = false;
            }
            else
            {
                lvFENBETECUsers.HoverSelection = true;
            }
        }
        /// <summary>
        /// Uses the current cursor position rather than e.Location. IndexOf gives -1 when the point
        /// is on a row but on no subitem, and the field keeps its old value when no row is hit.
        /// </summary>
        private void lvFENBETECUsers_MouseDown(object sender, MouseEventArgs e)
        {
            Point clickPoint = lvFENBETECUsers.PointToClient(Control.MousePosition);
            ListViewHitTestInfo info = lvFENBETECUsers.HitTest(clickPoint);
            if (info.Item != null)
            {
                HitColumnIndex = info.Item.SubItems.IndexOf(info.SubItem);
            }
        }

        private void lvFENBETECUsers_Click(object sender, EventArgs e)
        {
            CheckSelectedUsers();
        }
        /// <summary>
        /// Acts on the last selected row, going by viewMode, HitColumnIndex and the row's
        /// ShortName. In local mode, column 5 deletes the user, any other column edits it, and the
        /// AddNew row starts loading the web list. In web mode, the GoBack row returns to the local
        /// list and column 6 on a user row adds that user. The panel shows a message while each
        /// action runs.
        /// </summary>
        private void CheckSelectedUsers()
        {
            if (HitColumnIndex > -1)
            {
                // A fresh Contact is used when nothing is selected, and the ShortName checks below
                // then decide whether anything runs.
                Contact thisContact = new Contact();
                if (HitColumnIndex == 5 && viewMode == eViewMode.LocalUserList)
                {
                    // With several rows selected, the loop leaves the last one in thisContact.
                    foreach (ListViewItem item in lvFENBETECUsers.SelectedItems)
                    {
                        thisContact = ((Contact)(item.Tag));
                    }
                    if (thisContact.ShortName != null)
                    {
                        // The AddNew placeholder row is never deleted. For a real row, the local
                        // picture path stored in FENBETECImageURL is handed on together with the
                        // name.
                        if (thisContact.ShortName != "" && thisContact.ShortName != "AddNew")
                        {
                            // The label AutoSizes to the new text, so Left is computed again after
                            // each text change to keep it centred. The Refresh calls paint the
                            // panel before the synchronous call that follows.
                            lblLoadUser.Text = FENBETECUserListDictionary.ActionDeleteUser.Replace("##", thisContact.ShortName);
                            lblLoadUser.Left = pnLoadUserInfo.Width / 2 - lblLoadUser.Width / 2;
                            pnLoadUserInfo.Visible = true;
                            pnLoadUserInfo.Refresh();
                            lblLoadUser.Refresh();
                            DeleteUser(thisContact.ShortName, thisContact.FENBETECImageURL);
                            pnLoadUserInfo.Visible = false;
                        }
                    }
                }
                else
                {
                    foreach (ListViewItem item in lvFENBETECUsers.SelectedItems)
                    {
                        thisContact = (Contact)item.Tag;
                    }
                    if (thisContact.ShortName != null)
                    {
                        if (thisContact.ShortName == "AddNew")
                        {
                            lblLoadUser.Text = FENBETECUserListDictionary.ActionReadUserList;
                            lblLoadUser.Left = pnLoadUserInfo.Width / 2 - lblLoadUser.Width / 2;
                            pnLoadUserInfo.Visible = true;
                            pnLoadUserInfo.Refresh();
                            lblLoadUser.Refresh();
                            // No hide follows here. FillFENBETECUserListWithXML and the error path
                            // of Client_AlleNutzerInfosErweitertCompleted are where the panel is
                            // hidden again.
                            OpenFENBETECWebserviceUserList();
                        }
                        else if (thisContact.ShortName == "GoBack")
                        {
                            lblLoadUser.Text = FENBETECUserListDictionary.ActionReadUserList;
                            lblLoadUser.Left = pnLoadUserInfo.Width / 2 - lblLoadUser.Width / 2;
                            pnLoadUserInfo.Visible = true;
                            pnLoadUserInfo.Refresh();
                            lblLoadUser.Refresh();
                            FillWithLocalUserList();
                            pnLoadUserInfo.Visible = false;
                        }
                        else
                        {
                            if (viewMode == eViewMode.FENBETECWebServiceUserList)
                            {
                                // Only the add column acts in web mode. Clicks on the other
                                // columns of a user row do nothing.
                                if (HitColumnIndex == 6 && thisContact.ShortName != "")
                                {
                                    string thisLocalPath = ValreRiaIni.LocalBasePath;
                                    if (!thisLocalPath.EndsWith("\\"))
                                        thisLocalPath = thisLocalPath + "\\";

                                    // The picture file is named after the user and placed inside
                                    // _sclipmail. IsInsideFolder rejects a name such as ..\x that
                                    // resolves outside that folder, and then nothing is added.
                                    string thisRMOEMailFullfilename = thisLocalPath + "_sclipmail\\" + thisContact.ShortName;
                                    if (!IsInsideFolder(thisLocalPath + "_sclipmail", thisRMOEMailFullfilename))
                                    {
                                        return;
                                    }
                                    // An existing file with that name is removed before the
                                    // download writes a new one.
                                    if (File.Exists(thisRMOEMailFullfilename))
                                    {
                                        FileSystemHelper.LoggedFileDelete(thisRMOEMailFullfilename, "DTSL.FENBETECUserList.CheckSelectedUsers", "");
                                    }
                                    lblLoadUser.Text = FENBETECUserListDictionary.ActionAddUser.Replace("##", thisContact.ShortName);
                                    lblLoadUser.Left = pnLoadUserInfo.Width / 2 - lblLoadUser.Width / 2;
                                    pnLoadUserInfo.Visible = true;
                                    pnLoadUserInfo.Refresh();
                                    lblLoadUser.Refresh();
                                    // The path that DownloadImage returns replaces the planned
                                    // file name and is what the host receives.
                                    thisRMOEMailFullfilename = new FENBETECUsers().DownloadImage(thisContact.FENBETECImageURL, thisRMOEMailFullfilename);
                                    // The user number and the OR-ed product bits from
                                    // AKTIVEPRODUKTE are passed to the host as strings.
                                    AddNewFENBETECUser(thisContact.ShortName, thisContact.EMailAddress, thisRMOEMailFullfilename, thisContact.FENBETECCustomerNumber, thisContact.FENBETECUserNumber.ToString(), thisContact.FENBETECAboSubscription.ToString());
                                    pnLoadUserInfo.Visible = false;
                                }
                            }
                            else
                            {
                                if (thisContact.ShortName != "")
                                {
                                    lblLoadUser.Text = FENBETECUserListDictionary.ActionEditUser.Replace("##", thisContact.ShortName);
                                    lblLoadUser.Left = pnLoadUserInfo.Width / 2 - lblLoadUser.Width / 2;
                                    pnLoadUserInfo.Visible = true;
                                    pnLoadUserInfo.Refresh();
                                    lblLoadUser.Refresh();
                                    EditUser(thisContact.ShortName);
                                    pnLoadUserInfo.Visible = false;
                                }

                            }
                        }

                    }
                }

            }
        }



        
        /// <summary>
        /// Cancels every user drag and sets the width back to the value ResizeColumns stored. The
        /// action column that does not belong to the current mode is held at 0, so column 5 shows
        /// only in the local list and column 6 only in the web list.
        /// </summary>
        private void lvFENBETECUsers_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
        {
            e.Cancel = true;
            switch (e.ColumnIndex)
            {
                case 0:
                    e.NewWidth = thisColumnWidth[0];
                    break;
                case 1:
                    e.NewWidth = thisColumnWidth[1];
                    break;
                case 2:
                    e.NewWidth = thisColumnWidth[2];
                    break;
                case 3:
                    e.NewWidth = thisColumnWidth[3];
                    break;
                case 4:
                    e.NewWidth = thisColumnWidth[4];
                    break;
                case 5:
                    if (viewMode == eViewMode.LocalUserList)
                    {
                        e.NewWidth = thisColumnWidth[5];
                    }
                    else
                    {
                        e.NewWidth = 0;
                    }
                    break;
                case 6:
                    if (viewMode == eViewMode.FENBETECWebServiceUserList)
                    {
                        e.NewWidth = thisColumnWidth[6];
                    }
                    else
                    {
                        e.NewWidth = 0;
                    }
                    break;
            }
        }
        /// <summary>
        /// Fills the local list synchronously. A user number that does not parse leaves
        /// FENBETECUserId at 0, and with that the AddNew row is not shown.
        /// </summary>
        internal void OpenLocalUserList()
        {
            int thisFENBETECUserNumberAsInt = 0;
            int.TryParse(FENBETECUserNumber, out thisFENBETECUserNumberAsInt);
            FENBETECUserId = thisFENBETECUserNumberAsInt;
            FENBETECUserPwd = FENBETECPwd;
            pnLoadUserInfo.Visible = true;
            FillWithLocalUserList();
            pnLoadUserInfo.Visible = false;
        }

        /// <summary>
        /// Starts the web load only when the id is above 0 and the password is set. The method
        /// returns before any data arrives, and the rows are built later in
        /// Client_AlleNutzerInfosErweitertCompleted.
        /// </summary>
        internal void OpenFENBETECWebserviceUserList()
        {
            int thisFENBETECUserNumberAsInt = 0;
            int.TryParse(FENBETECUserNumber, out thisFENBETECUserNumberAsInt);
            FENBETECUserId = thisFENBETECUserNumberAsInt;
            FENBETECUserPwd = FENBETECPwd;
            pnLoadUserInfo.Visible = true;

            if (FENBETECUserId > 0 && FENBETECUserPwd != "")
            {
                string thisLocalPath = ValreRiaIni.LocalBasePath;
                if (thisLocalPath != "" && !thisLocalPath.EndsWith("\\"))
                    thisLocalPath = thisLocalPath + "\\";

                FillWithFENBETECUsers();
            }
        }
        /// <summary>
        /// Calls AlleNutzerInfosErweitertAsync with the stored id, the password and DESYNC_ALLE.
        /// Each call creates a new proxy and subscribes the completion handler on it.
        /// </summary>
        private void FillWithFENBETECUsers()
        {
            raeWebService.abo_funcs thisUserListXMLAbo = new raeWebService.abo_funcs();
            thisUserListXMLAbo.AlleNutzerInfosErweitertCompleted += new raeWebService.AlleNutzerInfosErweitertCompletedEventHandler(Client_AlleNutzerInfosErweitertCompleted);
            thisUserListXMLAbo.AlleNutzerInfosErweitertAsync(FENBETECUserId, FENBETECUserPwd, "DESYNC_ALLE");
        }
        
        /// <summary>
        /// Headers use the standard drawing; only the subitems are drawn by hand.
        /// </summary>
        private void lvFENBETECUsers_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
        }
        /// <summary>
        /// Paints the selection and focus backgrounds, then draws an icon centred in each subitem
        /// whose Tag names one. Example: a cell at X 300 that is 60 wide, with a 24-wide icon,
        /// gives X = 300 + (30 - 12) = 318. Any other tag, including dragonabo:0, an empty tag or
        /// no tag, falls back to the default drawing.
        /// </summary>
        private void lvFENBETECUsers_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            bool selected = e.Item.Selected;
            if (selected)
                using (SolidBrush brush = new SolidBrush(selected ? SystemColors.MenuHighlight : SystemColors.Window))
                    e.Graphics.FillRectangle((Brush)brush, e.Bounds);

            bool Focused = e.Item.Focused;
            // The focus fill comes after the selection fill, so the focus colour shows when a row
            // is both selected and focused.
            if (Focused)
                using (SolidBrush brush = new SolidBrush(Focused ? SystemColors.HotTrack : SystemColors.Window))
                    e.Graphics.FillRectangle((Brush)brush, e.Bounds);



            if (e.SubItem.Tag != null)
            {
                switch (e.SubItem.Tag.ToString())
                {
                    // Indexes 1, 2 and 3 of LargeImageList are CheckPicture, TrashPicture and
                    // AddPicture, in the order the fill methods add them.
                    case "dragonabo:1":
                        e.DrawDefault = false;
                        e.Graphics.DrawImage(lvFENBETECUsers.LargeImageList.Images[1], e.SubItem.Bounds.Location.X + (e.SubItem.Bounds.Width / 2 - lvFENBETECUsers.LargeImageList.Images[1].Width / 2), e.SubItem.Bounds.Location.Y + (e.SubItem.Bounds.Height / 2 - lvFENBETECUsers.LargeImageList.Images[1].Height / 2));
                        break;
                    case "trash":
                        e.DrawDefault = false;
                        e.Graphics.DrawImage(lvFENBETECUsers.LargeImageList.Images[2], e.SubItem.Bounds.Location.X + (e.SubItem.Bounds.Width / 2 - lvFENBETECUsers.LargeImageList.Images[2].Width / 2), e.SubItem.Bounds.Location.Y + (e.SubItem.Bounds.Height / 2 - lvFENBETECUsers.LargeImageList.Images[2].Height / 2));
                        break;
                    case "adduser":
                        e.DrawDefault = false;
                        e.Graphics.DrawImage(lvFENBETECUsers.LargeImageList.Images[3], e.SubItem.Bounds.Location.X + (e.SubItem.Bounds.Width / 2 - lvFENBETECUsers.LargeImageList.Images[3].Width / 2), e.SubItem.Bounds.Location.Y + (e.SubItem.Bounds.Height / 2 - lvFENBETECUsers.LargeImageList.Images[3].Height / 2));
                        break;
                    default:
                        e.DrawDefault = true;
                        break;
                }
            }
            else
            {
                e.DrawDefault = true;
            }
        }
        /// <summary>
        /// Fills UsersExists from the local picture files without touching the list, so the web
        /// fill can leave out users who are already present locally. File names carry @@-separated
        /// key$value segments. The search patterns match only names that contain a segment with key
        /// 2, and that segment holds the user name.
        /// </summary>
        private void GetUserExistList()
        {
            string thisLocalPath = ValreRiaIni.LocalBasePath;

            if (!thisLocalPath.EndsWith("\\"))
                thisLocalPath = thisLocalPath + "\\";

            if (thisLocalPath != "")
            {
                thisLocalPath = System.IO.Path.Combine(thisLocalPath, "_dnsclip");

                if (Directory.Exists(thisLocalPath))
                {
                    List<string> directoryListing = new List<string>();

                    // Each search matches names containing @@2$ with one picture extension; the
                    // four results are joined in this order.
                    directoryListing.AddRange(Directory.GetFiles(thisLocalPath, "*@@2$*.jpg").ToList());
                    directoryListing.AddRange(Directory.GetFiles(thisLocalPath, "*@@2$*.png").ToList());
                    directoryListing.AddRange(Directory.GetFiles(thisLocalPath, "*@@2$*.bmp").ToList());
                    directoryListing.AddRange(Directory.GetFiles(thisLocalPath, "*@@2$*.gif").ToList());

                    if (directoryListing.ToList().Count > 0)
                    {
                        string thisUserName = "";
                        UsersExists.Clear();
                        foreach (string fi in directoryListing)
                        {
                            string thisFileName = fi.Substring(fi.LastIndexOf("\\") + 1);
                            // A segment such as 2$Anna splits at its first $ into the key 2 and
                            // the name Anna. Segments without a $ are skipped.
                            string[] strParts = thisFileName.Split(new string[] { "@@" }, System.StringSplitOptions.None);
                            if (strParts.ToList().Count > 0)
                            {
                                foreach (string strPart in strParts)
                                {
                                    if ((strPart.IndexOf("$") > -1))
                                    {
                                        string strKey = strPart.Substring(0, strPart.IndexOf("$"));
                                        if ((strKey == "2"))
                                        {
                                            thisUserName = strPart.Substring(strPart.IndexOf("$") + 1);
                                        }
                                    }
                                }
                                // One entry is added per file, so a user with two picture files
                                // appears twice.
                                UsersExists.Add(thisUserName);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds the list from the local _dnsclip folder. Each matching picture file becomes one
        /// row: its name, e-mail and flags come from the key$value segments of the file name, and
        /// its picture is the file itself. The AddNew row comes first when credentials are set. The
        /// method ends by sizing the columns and focusing the list.
        /// </summary>
        public void FillWithLocalUserList()
        {
            viewMode = eViewMode.LocalUserList;

            // ViewModeInfo carries the same mode as an int for users of the public property.
            ViewModeInfo = (int)eViewMode.LocalUserList;
            lvFENBETECUsers.Items.Clear();

            string thisLocalPath = ValreRiaIni.LocalBasePath;
            

            ilDeSyncUsers = new ImageList();
            ilSmallDeSyncUsers = new ImageList();

            ilDeSyncUsers.ImageSize = new Size(38, 38);
            ilSmallDeSyncUsers.ImageSize = new Size(24, 24);

            Bitmap thisBitmap = new Bitmap(RalviDor.Properties.Resources.Silhouette_grau_414x414);
            // The order of these adds fixes the indexes 0 to 3 used by lvFENBETECUsers_DrawSubItem, so
            // new images must be appended after them.
            ilDeSyncUsers.Images.Add(NoUserPicture, thisBitmap);
            ilSmallDeSyncUsers.Images.Add(NoUserPicture, thisBitmap);

            thisBitmap = new Bitmap(RalviDor.Properties.Resources.Haken_gruen_24x24_tranparent);
            ilDeSyncUsers.Images.Add(CheckPicture, thisBitmap);
            ilSmallDeSyncUsers.Images.Add(CheckPicture, thisBitmap);

            thisBitmap = new Bitmap(RalviDor.Properties.Resources.trash_inaktive_schwarz_24x24);
            thisBitmap.MakeTransparent(Color.White);
            ilDeSyncUsers.Images.Add(TrashPicture, thisBitmap);
            ilSmallDeSyncUsers.Images.Add(TrashPicture, thisBitmap);

            thisBitmap = new Bitmap(RalviDor.Properties.Resources.plus_schwarz_24x24_tranparent);
            ilDeSyncUsers.Images.Add(AddPicture, thisBitmap);
            ilSmallDeSyncUsers.Images.Add(AddPicture, thisBitmap);

            // The 38x38 list serves the row pictures and the 24x24 list the column icons drawn in
            // lvFENBETECUsers_DrawSubItem.
            lvFENBETECUsers.SmallImageList = ilDeSyncUsers;
            lvFENBETECUsers.LargeImageList = ilSmallDeSyncUsers;
            
            lvFENBETECUsers.Columns[0].Text = FENBETECUserListDictionary.ColumnPicture;
            lvFENBETECUsers.Columns[1].Text = FENBETECUserListDictionary.ColumnUsername;
            lvFENBETECUsers.Columns[2].Text = FENBETECUserListDictionary.ColumnEMail;
            lvFENBETECUsers.Columns[3].Text = FENBETECUserListDictionary.ColumnPlayRec;
            lvFENBETECUsers.Columns[4].Text = FENBETECUserListDictionary.ColumnDragonAbo;
            lvFENBETECUsers.Columns[5].Text =  FENBETECUserListDictionary.ColumnTrash;
            lvFENBETECUsers.Columns[6].Text = "";
            
            List<ListViewItem> AllItems = new List<ListViewItem>(1);
            if (FENBETECUserId > 0 && FENBETECUserPwd != "")
            {
                // Placeholder row. CheckSelectedUsers tests its Contact ShortName, AddNew. Its
                // trash tag is empty, so no icon is drawn and a click in column 5 is ignored.
                ListViewItem item = new ListViewItem(" _AddNew", AddPicture);
                item.SubItems.Add("");
                item.SubItems.Add("");
                item.SubItems.Add("");
                item.SubItems.Add("");
                item.SubItems[4].Tag = "dragonabo:0";
                item.SubItems.Add("");
                item.SubItems[5].Tag = "";
                item.SubItems.Add("");
                item.SubItems[6].Tag = "";
                item.Tag = new Contact() { ShortName = "AddNew", FENBETECUserNumber = 0, FENBETECCustomerNumber="", FENBETECImageURL="", EMailAddress = "", RMOEMailAddress = "", FavCount = -1 };
                AllItems.Add(item);
            }

            if (thisLocalPath != "")
            {
                thisLocalPath = System.IO.Path.Combine(thisLocalPath, "_dnsclip");
                // Collapses doubled backslashes after the first character, so a UNC prefix keeps
                // both of its backslashes: \\srv\a\\_dnsclip becomes \\srv\a\_dnsclip.
                thisLocalPath = thisLocalPath.Substring(0, 1) + thisLocalPath.Substring(1).Replace(@"\\", @"\");
                if (Directory.Exists(thisLocalPath))
                {
                    List<string> directoryListing = new List<string>();
                    directoryListing.AddRange(Directory.GetFiles(thisLocalPath, "*@@2$*.jpg").ToList());
                    directoryListing.AddRange(Directory.GetFiles(thisLocalPath, "*@@2$*.png").ToList());
                    directoryListing.AddRange(Directory.GetFiles(thisLocalPath, "*@@2$*.bmp").ToList());
                    directoryListing.AddRange(Directory.GetFiles(thisLocalPath, "*@@2$*.gif").ToList());

                    if (directoryListing.ToList().Count > 0)
                    {
                        string thisUserName = "";
                        string thisEMailAdress = "";
                        int thisNumber = 0;
                        string thisRMOEMailAdress = "";
                        string thisPlayRec = "";
                        bool IsDragonAbo = false;
                        string thisDecryptedValue = "";
                        UsersExists.Clear();
                        foreach (string fi in directoryListing)
                        {
                            // The player/recorder text and the flag are reset for each file. Name
                            // and e-mail are overwritten only when the file name has those
                            // segments.
                            thisPlayRec = "";
                            IsDragonAbo = false;
                            string thisFileName = fi.Substring(fi.LastIndexOf(@"\") + 1);
                            string[] strParts = thisFileName.Split(new string[] { "@@" }, System.StringSplitOptions.None);
                            if (strParts.ToList().Count > 0)
                            {
                                foreach (string strPart in strParts)
                                {
                                    if ((strPart.IndexOf("$") > -1))
                                    {
                                        string strKey = strPart.Substring(0, strPart.IndexOf("$"));
                                        switch (strKey)
                                        {
                                            case "1":
                                                thisEMailAdress = strPart.Substring(strPart.IndexOf("$") + 1);
                                                break;
                                            case "2":
                                                thisUserName = strPart.Substring(strPart.IndexOf("$") + 1);
                                                break;
                                            // Key 49 holds bit flags as an integer: bit 1 gives
                                            // Player, bit 2 gives Recorder and bit 4 sets the
                                            // column 4 check. A value of 3 gives Player/Recorder.
                                            // A value of 2 first builds /Recorder, and the slash
                                            // is then trimmed. A value of 6 gives Recorder with
                                            // the check. A value that does not parse counts as 0.
                                            case "49":
                                                thisDecryptedValue = strPart.Substring(strPart.IndexOf("$") + 1);
                                                int thisIntValue;
                                                int.TryParse(thisDecryptedValue, out thisIntValue);
                                                if ((thisIntValue & 1) == 1)
                                                {
                                                    thisPlayRec = "Player";
                                                }
                                                if ((thisIntValue & 2) == 2)
                                                {
                                                    thisPlayRec += "/Recorder";
                                                }

                                                if (thisPlayRec.StartsWith("/"))
                                                {
                                                    thisPlayRec = thisPlayRec.Substring(1);
                                                }
                                                if ((thisIntValue & 4) == 4)
                                                {
                                                    IsDragonAbo = true;
                                                }
                                                break;
                                        }
                                    }
                                }
                                UsersExists.Add(thisUserName);
                                ListViewItem item;
                                // A file whose name contains $ownuser@@ gets a 1 in front of both
                                // the item text and the picture key.
                                if (fi.ToLower().IndexOf("$ownuser@@") > -1)
                                    item = new ListViewItem("1" + thisUserName, NoUserPicture);
                                else
                                    item = new ListViewItem(thisUserName, NoUserPicture);
                                item.SubItems.Add(thisUserName);
                                item.SubItems.Add(thisEMailAdress);
                                item.SubItems.Add(thisPlayRec);
                                item.SubItems.Add("");
                                // These tags drive lvFENBETECUsers_DrawSubItem. dragonabo:1 draws
                                // the check, and trash draws the delete icon in column 5. Column 6
                                // stays blank in this mode.
                                item.SubItems[4].Tag = "dragonabo:" + (IsDragonAbo ? 1 : 0);
                                item.SubItems.Add("");
                                item.SubItems[5].Tag = "trash";
                                item.SubItems.Add("");
                                item.SubItems[6].Tag = "";
                                // For local rows FENBETECImageURL holds the local picture file path,
                                // which DeleteUser passes on.
                                item.Tag = new Contact() { ShortName = thisUserName, FENBETECUserNumber = thisNumber, FENBETECCustomerNumber = _FENBETECCustomerNumber, FENBETECImageURL = fi, EMailAddress = thisEMailAdress, RMOEMailAddress = thisRMOEMailAdress, FavCount = -1 };
                                AllItems.Add(item);
                                
                                // Resharper disable once EmptyGeneralCatchClause
                                try
                                {
                                    // The picture is read through a stream and added under the
                                    // user's key. Any failure, such as an unreadable or non-image
                                    // file, is caught and the row keeps NoUserPicture.
                                    FileStream thisFiStream = new FileStream(fi, FileMode.Open, FileAccess.Read);
                                    Image thisImage = Image.FromStream(thisFiStream);
                                    if (thisImage != null)
                                    {
                                        if (fi.ToLower().IndexOf("$ownuser@@") > -1)
                                        {
                                            ilDeSyncUsers.Images.Add("1" + thisUserName, thisImage);
                                            item.ImageKey = "1" + thisUserName;
                                        }
                                        else
                                        {
                                            ilDeSyncUsers.Images.Add(thisUserName, thisImage);
                                            item.ImageKey = thisUserName;
                                        }
                                    }
                                    thisFiStream.Close();
                                    
                                }
                                catch
                                {
                                   // ignored
                                }
                                
                            }
                        }
                    }
                }
            }
            // The sorter is set and Sort is called before the rows are added with AddRange.
            lvFENBETECUsers.ListViewItemSorter = new ListViewItemComparer();
            lvFENBETECUsers.Sort();

            lvFENBETECUsers.Items.AddRange(AllItems.ToArray());

            // ResizeColumns depends on viewMode, which is already set at the top of this method.
            ResizeColumns(lvFENBETECUsers);
            lvFENBETECUsers.Refresh();
            lvFENBETECUsers.Focus();
        }
        /// <summary>
        /// Builds the web list from a service reply or from the cached file. A BENUTZER element
        /// becomes a row only if it has a name, a non-zero number and at least one of Player,
        /// Recorder or RecorderWithDragon, and its name is not already in UsersExists. Each such
        /// row gets an add icon in column 6. The GoBack row comes first. A row's picture comes from
        /// its base64 IMAGE data, and its FENBETECImageURL is IMAGE_PATH followed by IMAGENAME.
        /// </summary>
        private void FillFENBETECUserListWithXML(string thisXML)
        {
            // UsersExists is refreshed first so that users already present locally can be skipped
            // below.
            GetUserExistList();

            string thisLocalPath = ValreRiaIni.LocalBasePath;
            
            if (thisLocalPath != "" && !thisLocalPath.EndsWith("\\"))
                thisLocalPath = thisLocalPath + "\\";

            viewMode = eViewMode.FENBETECWebServiceUserList;
            ViewModeInfo = (int)eViewMode.FENBETECWebServiceUserList;
            eStoreProducts thisProducts = 0;
            lvFENBETECUsers.Items.Clear();
            _FENBETECCustomerNumber = string.Empty;
            string thisRelativBasePath = null;
            XmlDocument xmlUserList = new XmlDocument();
            // The argument is either a path to the cached rmouserlist.xml or the XML text returned
            // by the service. Text is saved to that cache file, and LoadFENBETECWebServiceUserList
            // reads the file instead of calling the service for as long as it exists.
            if (thisXML.ToLower().IndexOf("rmouserlist.xml") > -1)
            {
                xmlUserList.Load(thisXML);
            }
            else
            {
                xmlUserList.LoadXml(thisXML);
                xmlUserList.Save(thisLocalPath + "rmouserlist.xml");
            }
            
            lvFENBETECUsers.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            ilDeSyncUsers = new ImageList();
            ilSmallDeSyncUsers = new ImageList();

            ilDeSyncUsers.ImageSize = new Size(38, 38);
            ilSmallDeSyncUsers.ImageSize = new Size(24, 24);

            // Bild Keine Benutzerbild
            Bitmap thisBitmap = new Bitmap(RalviDor.Properties.Resources.Silhouette_grau_414x414);
            ilDeSyncUsers.Images.Add(NoUserPicture, thisBitmap);
            ilSmallDeSyncUsers.Images.Add(NoUserPicture, thisBitmap);

            // Bild Benutzer hat Abo
            thisBitmap = new Bitmap(RalviDor.Properties.Resources.Haken_gruen_24x24_tranparent);
            ilDeSyncUsers.Images.Add(CheckPicture, thisBitmap);
            ilSmallDeSyncUsers.Images.Add(CheckPicture, thisBitmap);

            // Bild Trash
            thisBitmap = new Bitmap(RalviDor.Properties.Resources.trash_inaktive_schwarz_24x24);
            ilDeSyncUsers.Images.Add(TrashPicture, thisBitmap);
            ilSmallDeSyncUsers.Images.Add(TrashPicture, thisBitmap);

            // Bild Add
            thisBitmap = new Bitmap(RalviDor.Properties.Resources.plus_schwarz_24x24_tranparent);
            ilDeSyncUsers.Images.Add(AddPicture, thisBitmap);
            ilSmallDeSyncUsers.Images.Add(AddPicture, thisBitmap);

            // Bild Back
            thisBitmap = new Bitmap(RalviDor.Properties.Resources.pfeil_links_schwarz_200x200);
            ilDeSyncUsers.Images.Add(GoBackPicture, thisBitmap);
            ilSmallDeSyncUsers.Images.Add(GoBackPicture, thisBitmap);

            lvFENBETECUsers.SmallImageList = ilDeSyncUsers;
            lvFENBETECUsers.LargeImageList = ilSmallDeSyncUsers;
            
            lvFENBETECUsers.Columns[0].Text = FENBETECUserListDictionary.ColumnPicture;
            lvFENBETECUsers.Columns[1].Text = FENBETECUserListDictionary.ColumnUsername;
            lvFENBETECUsers.Columns[2].Text = FENBETECUserListDictionary.ColumnEMail;
            lvFENBETECUsers.Columns[3].Text = FENBETECUserListDictionary.ColumnPlayRec;
            lvFENBETECUsers.Columns[4].Text = FENBETECUserListDictionary.ColumnDragonAbo;
            lvFENBETECUsers.Columns[5].Text = "";
            lvFENBETECUsers.Columns[6].Text = FENBETECUserListDictionary.ColumnAdd;

            XmlNodeList nodelistUserWebServiceBaseUrl = xmlUserList.GetElementsByTagName("IMAGE_PATH");
            if (nodelistUserWebServiceBaseUrl.Count > 0)
            {
                // Only the first IMAGE_PATH is used. Without one, the base stays null, which
                // concatenates as empty, so the URL is just the picture name.
                thisRelativBasePath = nodelistUserWebServiceBaseUrl[0].InnerText.Trim();
            }
            XmlNodeList nodelistUserCustomer = xmlUserList.GetElementsByTagName("KUNDE");
            if (nodelistUserCustomer.Count > 0)
            {
                XmlNode thisCustomerNode = nodelistUserCustomer[0];
                XmlElement thisCustomerKDNRNode = thisCustomerNode["KDNR"] as XmlElement;
                if (thisCustomerKDNRNode != null)
                {
                    // The customer number is also appended to the control's Text.
                    _FENBETECCustomerNumber = thisCustomerKDNRNode.InnerText.Trim();
                    this.Text += " " + _FENBETECCustomerNumber;
                }
            }
            XmlNodeList nodeList = xmlUserList.GetElementsByTagName("BENUTZER");


            List<ListViewItem> AllItems = new List<ListViewItem>(nodeList.Count + 1);
            // GoBack placeholder row. CheckSelectedUsers and CreateAllSelectedUsers both test its
            // ShortName.
            ListViewItem item = new ListViewItem(" _GoBack", GoBackPicture);
            item.SubItems.Add("");
            item.SubItems.Add("");
            item.SubItems.Add("");
            item.SubItems.Add("");
            item.SubItems[4].Tag = "dragonabo:0";
            item.SubItems.Add("");
            item.SubItems[5].Tag = "";
            item.SubItems.Add("");
            item.SubItems[6].Tag = "";
            item.Tag = new Contact() { ShortName = "GoBack", FENBETECUserNumber = 0, FENBETECCustomerNumber = "", FENBETECImageURL = "", EMailAddress = "", RMOEMailAddress = "", FavCount = -1 };
            AllItems.Add(item);

            foreach (XmlElement nodeUser in nodeList)
            {
                thisProducts = 0;
                XmlElement nodeUserName = nodeUser["BENUTZERNAME"];
                XmlElement nodeUserNumber = nodeUser["BENUTZERNR"];
                XmlElement nodeEMail = nodeUser["EMAIL"];
                XmlElement nodeUserRMOEMail = nodeUser["EMAILDESYNC"];
                XmlElement nodeUserDESYNC = nodeUser["DESYNC"];
                XmlElement nodeUserPicutre = nodeUser["IMAGE"];
                XmlElement nodeUserPictureName = nodeUser["IMAGENAME"];

                XmlElement nodeUserAbo = nodeUser["AKTIVEPRODUKTE"];
                string thisAboProducts = nodeUserAbo != null ? nodeUserAbo.InnerText.Trim() : string.Empty;
                if (thisAboProducts != "")
                {
                    // AKTIVEPRODUKTE holds a semicolon-separated product list, matched ignoring
                    // case, with each code OR-ed into one bit. Example: "DMU;DNDRAGON" gives 0x5,
                    // shown as "Player" with the speech column checked and stored as
                    // FENBETECAboSubscription 5. Unknown codes are ignored.
                    string[] thisProductList = nodeUserAbo.InnerText.Trim().Split(';');
                    foreach (string thisProduct in thisProductList)
                    {
                        if ("DMU".Equals(thisProduct, StringComparison.CurrentCultureIgnoreCase))
                        {
                            thisProducts |= eStoreProducts.Player;
                        }
                        else if ("DNRECORDER".Equals(thisProduct, StringComparison.CurrentCultureIgnoreCase))
                        {
                            thisProducts |= eStoreProducts.Recorder;
                        }
                        else if ("DNDRAGON".Equals(thisProduct, StringComparison.CurrentCultureIgnoreCase))
                        {
                            thisProducts |= eStoreProducts.RecorderWithDragon;
                        }
                        else if ("DNRECORDERHAENDLER".Equals(thisProduct, StringComparison.CurrentCultureIgnoreCase))
                        {
                            thisProducts |= eStoreProducts.RecorderWF;
                        }
                        else if ("DMUHAENDLER".Equals(thisProduct, StringComparison.CurrentCultureIgnoreCase))
                        {
                            thisProducts |= eStoreProducts.PlayerWF;
                        }
                        else if ("DNGOUPGRADE".Equals(thisProduct, StringComparison.CurrentCultureIgnoreCase))
                        {
                            thisProducts |= eStoreProducts.DNGOUPGRADE;
                        }
                    }
                }
                // Same text rule as key 49 in the local list: Player, Recorder or Player/Recorder.
                // The PlayerWF, RecorderWF and DNGOUPGRADE bits do not show in this text.
                string thisPlayRec = "";
                if ((thisProducts & eStoreProducts.Player) == eStoreProducts.Player)
                {
                    thisPlayRec = "Player";
                }
                if ((thisProducts & eStoreProducts.Recorder) == eStoreProducts.Recorder)
                {
                    thisPlayRec += "/Recorder";
                }

                if (thisPlayRec.StartsWith("/"))
                {
                    thisPlayRec = thisPlayRec.Substring(1);
                }

                bool IsDragonAbo = false;
                if ((thisProducts & eStoreProducts.RecorderWithDragon )== eStoreProducts.RecorderWithDragon)
                {
                    IsDragonAbo = true;
                }

                bool CtqActivated = false;

                string thisUserName = nodeUserName != null ? nodeUserName.InnerText.Trim() : string.Empty;
                string thisFENBETECUserNumber = nodeUserNumber != null ? nodeUserNumber.InnerText.Trim() : string.Empty;
                int thisNumber = 0;
                if (!string.IsNullOrEmpty(thisFENBETECUserNumber))
                {
                    int.TryParse(thisFENBETECUserNumber, out thisNumber);
                }
                string thisEMailAdress = nodeEMail != null ? nodeEMail.InnerText.Trim() : string.Empty;
                string thisRMOEMailAdress = nodeUserRMOEMail != null ? nodeUserRMOEMail.InnerText.Trim() : string.Empty;
                string thisPictureName = nodeUserPictureName != null ? nodeUserPictureName.InnerText.Trim() : string.Empty;
                bool isDESYNC = false;
                if (nodeUserDESYNC != null)
                {
                    bool.TryParse(nodeUserDESYNC.InnerText.Trim(), out isDESYNC);
                }

                // An unparsable BENUTZERNR counts as 0 and drops the row. A user whose only
                // product is DNRECORDERHAENDLER (0x10) has empty text and no RecorderWithDragon
                // bit, so that user is left out as well.
                if (!string.IsNullOrEmpty(thisUserName) && thisNumber != 0)
                {
                    if (thisPlayRec != "" || IsDragonAbo)
                    {
                        bool bUserExists = false;
                        if (UsersExists.Count > 0)
                        {
                            // Exact, case-sensitive match against the local names.
                            IEnumerable<string> thisUserExists = UsersExists.Where(s => s == thisUserName);

                            if (thisUserExists.ToList().Count > 0)
                                bUserExists = true;
                        }
                        if (!bUserExists)
                        {
                            item = new ListViewItem(thisUserName, NoUserPicture);
                            item.SubItems.Add(thisUserName);
                            item.SubItems.Add(thisEMailAdress);
                            item.SubItems.Add(thisPlayRec);
                            item.SubItems.Add("");
                            item.SubItems[4].Tag = "dragonabo:" + (IsDragonAbo ? 1 : 0);
                            item.SubItems.Add("");
                            item.SubItems[5].Tag = "";
                            item.SubItems.Add("");
                            item.SubItems[6].Tag = "adduser";
                            // User-Objekt anlegen
                            item.Tag = new Contact() { ShortName = thisUserName, FENBETECUserNumber = thisNumber, 
                                                       FENBETECCustomerNumber = _FENBETECCustomerNumber, 
                                                       FENBETECImageURL = string.IsNullOrEmpty(thisPictureName) ? string.Empty : thisRelativBasePath + thisPictureName, 
                                                       EMailAddress = thisEMailAdress, RMOEMailAddress=thisRMOEMailAdress, FavCount = -1
                                                       , FENBETECAboSubscription = (int)thisProducts
                            };
                            AllItems.Add(item);
                            // FENBETEC-User-Image holen
                            Byte[] thisImage = null;
                            if (nodeUserPicutre != null)
                            {
                                try
                                {
                                    // Invalid base64 throws and is caught, which leaves the row
                                    // with NoUserPicture. A valid picture is keyed by the
                                    // user-number string.
                                    thisImage = Convert.FromBase64String(nodeUserPicutre.InnerText.Trim());
                                    if (thisImage.Length > 0)
                                    {
                                        ilDeSyncUsers.Images.Add(thisFENBETECUserNumber, BitmapFromByteArray(thisImage));
                                        item.ImageKey = thisFENBETECUserNumber;
                                    }
                                }
                                catch (Exception)
                                {
                                    // ignored
                                }
                            }
                        }
                    }
                }
            }
            lvFENBETECUsers.ListViewItemSorter = new ListViewItemComparer();
            lvFENBETECUsers.Sort();

            lvFENBETECUsers.Items.AddRange(AllItems.ToArray());
            ResizeColumns(lvFENBETECUsers);
            
            pnLoadUserInfo.Visible = false;
            lvFENBETECUsers.Refresh();
            lvFENBETECUsers.Focus();
        }

        /// <summary>
        /// Completion handler for the web call. On an error or cancellation it only hides the panel
        /// and leaves the list as it was. Otherwise it passes e.Result, the XML text, to
        /// FillFENBETECUserListWithXML, which also writes the cache file.
        /// </summary>
        private void Client_AlleNutzerInfosErweitertCompleted(object sender, RalviDor.raeWebService.AlleNutzerInfosErweitertCompletedEventArgs e)
        {
            if (e.Error != null || e.Cancelled)
            {
                pnLoadUserInfo.Visible = false;
                return;
            }
            FillFENBETECUserListWithXML(e.Result);
        }

        /// <summary>
        /// Resolves both paths with Path.GetFullPath, which applies any .. segments, then checks
        /// that the file path starts with the folder plus a backslash, ignoring case. Example:
        /// C:\b\_sclipmail\Anna passes, while C:\b\_sclipmail\..\x resolves to C:\b\x and fails.
        /// The added backslash stops C:\b\_sclipmail2\x from passing. An invalid path throws, and
        /// the method returns false.
        /// </summary>
        private static bool IsInsideFolder(string folder, string fileName)
        {
            try
            {
                string fullFolder = Path.GetFullPath(folder).TrimEnd('\\') + "\\";
                string fullFile = Path.GetFullPath(fileName);
                return fullFile.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null for empty data or for data that cannot be read as an image. A non-byte[]
        /// argument makes the cast yield null, and the Length access then throws inside the try, so
        /// that case also returns null. The stream is left open because Bitmap reads from it for
        /// the lifetime of the image.
        /// </summary>
        private Bitmap BitmapFromByteArray(object value)
        {
            Bitmap bmRetImage = null;
            try
            {
                byte[] rawData = value as byte[];
                if (rawData.Length > 0)
                {
                    MemoryStream stream = new MemoryStream(rawData, 0, rawData.Length);
                    bmRetImage = new Bitmap(stream);
                }
            }
            catch (Exception)
            {
            }
            return bmRetImage;
        }
        /// <summary>
        /// Sets the widths of columns 0, 1, 3, 4, 5 and 6, stores every width in thisColumnWidth,
        /// then widens or narrows column 2 so the total equals the client width. Example: a client
        /// width of 461 and a total of 442 widen column 2 by 19; a total of 500 narrows it by 39.
        /// The final width of column 2 is stored last.
        /// </summary>
        private void ResizeColumns(object sender)
        {
            if (!Resizing)
            {
                Resizing = true;
                ListView MyListView = sender as ListView;
                if (MyListView != null)
                {
                    float fColWidth = 0;
                    fColWidth += 4;

                    for (int i = 0; i < MyListView.Columns.Count; i++)
                    {
                        switch (i)
                        {
                            case 0:
                                // Fixed width for the picture column.
                                MyListView.Columns[0].Width = 42;
                                break;
                            case 1:
                                MyListView.Columns[1].AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
                                break;
                            case 3:
                                MyListView.Columns[3].AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
                                break;
                            case 4:
                                MyListView.Columns[4].AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
                                break;
                            case 5:
                                // The action column that does not belong to the current mode is
                                // collapsed to 0; the other one is sized to its header.
                                if (viewMode != eViewMode.LocalUserList)
                                    MyListView.Columns[5].Width = 0;
                                else
                                    MyListView.Columns[5].AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
                                break;
                            case 6:
                                if (viewMode != eViewMode.FENBETECWebServiceUserList)
                                    MyListView.Columns[6].Width = 0;
                                else
                                    MyListView.Columns[6].AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
                                break;
                        }
                    }
                    int thisTotalColumnWidth = 0;
                    thisColumnWidth = new int[MyListView.Columns.Count];
                    for (int i = 0; i < MyListView.Columns.Count; i++)
                    {
                        thisColumnWidth[i] = MyListView.Columns[i].Width;
                        thisTotalColumnWidth += MyListView.Columns[i].Width;
                    }

                    MyListView.Columns[2].AutoResize(ColumnHeaderAutoResizeStyle.None);
                    if (thisTotalColumnWidth > MyListView.ClientRectangle.Width)
                    {
                        MyListView.Columns[2].Width = MyListView.Columns[2].Width - (thisTotalColumnWidth - MyListView.ClientRectangle.Width);
                    }
                    else
                    {
                        MyListView.Columns[2].Width = MyListView.Columns[2].Width + (MyListView.ClientRectangle.Width - thisTotalColumnWidth);
                    }
                    thisColumnWidth[2] = MyListView.Columns[2].Width;
                }
            }
            Resizing = false;
        }
        /// <summary>
        /// Keeps the loading panel covering the list with its label centred, then fits the columns
        /// again.
        /// </summary>
        private void lvFENBETECUsers_Resize(object sender, EventArgs e)
        {
            pnLoadUserInfo.Top = 0;
            pnLoadUserInfo.Left = 0;
            pnLoadUserInfo.Width = lvFENBETECUsers.Width;
            pnLoadUserInfo.Height = lvFENBETECUsers.Height;
            lblLoadUser.Top = pnLoadUserInfo.Height / 2 - lblLoadUser.Height / 2;
            lblLoadUser.Left = pnLoadUserInfo.Width / 2 - lblLoadUser.Width / 2;
            ResizeColumns(sender);
        }
        public string FENBETECCustomerNumber { get; set; }
        /// <summary>
        /// Set by the host before loading. Both Open methods parse FENBETECUserNumber and copy
        /// FENBETECPwd.
        /// </summary>
        public string FENBETECUserNumber { get; set; }
        public string FENBETECPwd { get; set; }
        public int ViewModeInfo { get; set; }


        /// <summary>
        /// Works only in web mode. It builds one record per selected row, skipping the GoBack row
        /// and names that resolve outside _sclipmail, and downloads each picture into _sclipmail
        /// under the user name. All records go to the host in one AddAllNewUserToList event.
        /// Returns true when at least one record was built; in local mode it does nothing and
        /// returns false.
        /// </summary>
        public bool CreateAllSelectedUsers()
        {
            this.Refresh();
            bool ret = false;
            if(viewMode == eViewMode.FENBETECWebServiceUserList)
            {
                string thisLocalPath = ValreRiaIni.LocalBasePath;

                if (!thisLocalPath.EndsWith("\\"))
                    thisLocalPath = thisLocalPath + "\\";

                string allSelectedUsers = "";
                Contact thisContact = new Contact();
                string thisRMOEMailFullfilename = "";
                // The list is hidden while the users are processed so that only the panel shows
                // progress. It is made visible again at the end.
                lvFENBETECUsers.Visible = false;
                if (lvFENBETECUsers.SelectedItems.Count > 0)
                {
                    lblLoadUser.Text = FENBETECUserListDictionary.ActionCreateSelectedUser;
                    lblLoadUser.Left = pnLoadUserInfo.Width / 2 - lblLoadUser.Width / 2;
                    pnLoadUserInfo.Visible = true;
                    pnLoadUserInfo.Refresh();
                    lblLoadUser.Refresh();
                    this.Refresh();
                    foreach (ListViewItem item in lvFENBETECUsers.SelectedItems)
                    {
                        thisContact = (Contact)item.Tag;
                        if (thisContact.ShortName == "GoBack")
                        {
                            continue;
                        }
                        // Path.Combine returns the name alone when the name is rooted, and
                        // IsInsideFolder then rejects it.
                        thisRMOEMailFullfilename = System.IO.Path.Combine(thisLocalPath, "_sclipmail", thisContact.ShortName);
                        if (!IsInsideFolder(System.IO.Path.Combine(thisLocalPath, "_sclipmail"), thisRMOEMailFullfilename))
                        {
                            continue;
                        }
                        if (File.Exists(thisRMOEMailFullfilename))
                        {
                            FileSystemHelper.LoggedFileDelete(thisRMOEMailFullfilename, "DTSL.FENBETECUserList.CreateAllSelectedUsers", "");
                        }
                        lblLoadUser.Text = FENBETECUserListDictionary.ActionAddUser.Replace("##", thisContact.ShortName);
                        lblLoadUser.Left = pnLoadUserInfo.Width / 2 - lblLoadUser.Width / 2;
                        pnLoadUserInfo.Refresh();
                        lblLoadUser.Refresh();
                        thisRMOEMailFullfilename = new FENBETECUsers().DownloadImage(thisContact.FENBETECImageURL, thisRMOEMailFullfilename);
                        // Each record is six fields joined by #+# and closed by #@#: e-mail, name,
                        // picture path, customer number, user number and product bits, in the form
                        // E#+#N#+#P#+#C#+#7#+#5#@#. Two users give two such records back to back.
                        allSelectedUsers += thisContact.EMailAddress + "#+#" + thisContact.ShortName + "#+#" + thisRMOEMailFullfilename + "#+#" + thisContact.FENBETECCustomerNumber + "#+#" + thisContact.FENBETECUserNumber.ToString()
                                 + "#+#" + thisContact.FENBETECAboSubscription.ToString() + "#@#";
                    }
                }
                pnLoadUserInfo.Refresh();
                lblLoadUser.Refresh();
                this.Refresh();
                // ToList counts characters, so this is true whenever any record was appended.
                if (allSelectedUsers.ToList().Count > 0)
                {
                    ret = true;
                    AddAllNewFENBETECUser(allSelectedUsers);
                }
                pnLoadUserInfo.Visible = false;
                lvFENBETECUsers.Visible = true;
            }
            lvFENBETECUsers.Refresh();
            this.Refresh();
            return ret;
        }
        public void LoadLocalUserList()
        {
            OpenLocalUserList();
        }
        /// <summary>
        /// Shows the panel, then reads the list from the cached rmouserlist.xml when that file
        /// exists, and starts the web call otherwise. While the cache file exists no service call
        /// is made, so the list shown is the cached one.
        /// </summary>
        public void LoadFENBETECWebServiceUserList()
        {
            lblLoadUser.Text = FENBETECUserListDictionary.ActionReadUserList;
            lblLoadUser.Left = pnLoadUserInfo.Width / 2 - lblLoadUser.Width / 2;
            pnLoadUserInfo.Visible = true;
            pnLoadUserInfo.Refresh();
            lblLoadUser.Refresh();
            string thisLocalPath = ValreRiaIni.LocalBasePath;
            if (thisLocalPath != "" && !thisLocalPath.EndsWith("\\"))
                thisLocalPath = thisLocalPath + "\\";
            if (!File.Exists(thisLocalPath + "rmouserlist.xml"))
            {
                FillWithFENBETECUsers();
            }
            else
            {
                FillFENBETECUserListWithXML(thisLocalPath + "rmouserlist.xml");
            }
            pnLoadUserInfo.Visible = false;
        }

        
        /// <summary>
        /// Raised from the trash column. PicturePath is the local picture file of that row. Like
        /// the three methods below, it does nothing when no handler is attached.
        /// </summary>
        public void DeleteUser(string Username, string PicturePath)
        {
            DeleteThisUser?.Invoke(Username, PicturePath);
        }
        /// <summary>
        /// Raised from the add column of the web list. It passes the downloaded picture path and
        /// the numbers as strings.
        /// </summary>
        public void AddNewFENBETECUser(string Username, string EMail, string PicturePath, string CustomerNumber, string UserNumber, string AboType)
        {
            AddNewUserToList?.Invoke(Username, EMail, PicturePath, CustomerNumber, UserNumber, AboType);
        }
        /// <summary>
        /// Users is the #@#-terminated record string built by CreateAllSelectedUsers.
        /// </summary>
        public void AddAllNewFENBETECUser(string Users)
        {
            AddAllNewUserToList?.Invoke(Users);
        }
        /// <summary>
        /// Raised for a click on a local user row anywhere outside the trash column.
        /// </summary>
        public void EditUser(string Username)
        {
            EditThisUser?.Invoke(Username);
        }

        /// <summary>
        /// The delegate types are hidden from COM, while the events declared with them remain
        /// public members.
        /// </summary>
        [ComVisible(false)]
        public delegate void AddNewUserToListDel(string Username, string EMail, string PicturePath, string CustomerNumber, string UserNumber, string AboType);
        public event AddNewUserToListDel AddNewUserToList;


        [ComVisible(false)]
        public delegate void AddAllNewUserToListDel(string Users);
        public event AddAllNewUserToListDel AddAllNewUserToList;

        [ComVisible(false)]
        public delegate void DeleteThisUserDel(string Username, string PicturePath);
        public event DeleteThisUserDel DeleteThisUser;

        [ComVisible(false)]
        public delegate void EditThisUserDel(string Username);
        public event EditThisUserDel EditThisUser;
        private System.Windows.Forms.ColumnHeader columnAdd;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListView lvFENBETECUsers;
        private System.Windows.Forms.ColumnHeader columnPicture;
        private System.Windows.Forms.ColumnHeader columnName;
        private System.Windows.Forms.ColumnHeader columnEMail;
        private System.Windows.Forms.ColumnHeader columnAboType;
        private System.Windows.Forms.ColumnHeader columnDragonAbo;
        private System.Windows.Forms.ColumnHeader columnDelete;
        private System.Windows.Forms.Panel pnLoadUserInfo;
        private System.Windows.Forms.Label lblLoadUser;

        private void lvFENBETECUsers_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// These values are also what ViewModeInfo exposes as an int.
        /// </summary>
        public enum eViewMode
        {
            LocalUserList = 0,
            FENBETECWebServiceUserList = 1
        }

        /// <summary>
        /// Each product is a separate bit, so several products combine with | into one value that
        /// is stored as FENBETECAboSubscription.
        /// </summary>
        enum eStoreProducts
        {
            Player = 0x1,
            Recorder = 0x2,
            /// <summary>
            /// This is the only bit that sets the column 4 check in the web list. The 0x8, 0x10 and
            /// 0x20 bits are only carried in FENBETECAboSubscription.
            /// </summary>
            RecorderWithDragon = 0x4,
            PlayerWF = 0x8,
            RecorderWF = 0x10,
            DNGOUPGRADE = 0x20,
        }
        
        /// <summary>
        /// Disposes the designer's components container when disposing, then the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Designer layout. The seven columns, columnPicture through columnAdd in the order added
        /// here, are the indexes 0 to 6 that every other method uses. The panel starts hidden, and
        /// its label text is replaced before the panel is shown.
        /// </summary>
        private void InitializeComponent()
        {
            this.lvFENBETECUsers = new System.Windows.Forms.ListView();
            this.columnPicture = new System.Windows.Forms.ColumnHeader();
            this.columnName = new System.Windows.Forms.ColumnHeader();
            this.columnEMail = new System.Windows.Forms.ColumnHeader();
            this.columnAboType = new System.Windows.Forms.ColumnHeader();
            this.columnDragonAbo = new System.Windows.Forms.ColumnHeader();
            this.columnDelete = new System.Windows.Forms.ColumnHeader();
            this.columnAdd = new System.Windows.Forms.ColumnHeader();
            this.pnLoadUserInfo = new System.Windows.Forms.Panel();
            this.lblLoadUser = new System.Windows.Forms.Label();
            this.pnLoadUserInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // lvFENBETECUsers
            // 
            this.lvFENBETECUsers.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.lvFENBETECUsers.CausesValidation = false;
            this.lvFENBETECUsers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnPicture,
            this.columnName,
            this.columnEMail,
            this.columnAboType,
            this.columnDragonAbo,
            this.columnDelete,
            this.columnAdd});
            this.lvFENBETECUsers.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lvFENBETECUsers.FullRowSelect = true;
            this.lvFENBETECUsers.Location = new System.Drawing.Point(0, 0);
            this.lvFENBETECUsers.Name = "lvFENBETECUsers";
            this.lvFENBETECUsers.Size = new System.Drawing.Size(461, 150);
            this.lvFENBETECUsers.TabIndex = 0;
            this.lvFENBETECUsers.UseCompatibleStateImageBehavior = false;
            this.lvFENBETECUsers.View = System.Windows.Forms.View.Details;
            this.lvFENBETECUsers.SelectedIndexChanged += new System.EventHandler(this.lvFENBETECUsers_SelectedIndexChanged);
            this.lvFENBETECUsers.Resize += new System.EventHandler(this.lvFENBETECUsers_Resize);
            // 
            // pnLoadUserInfo
            // 
            this.pnLoadUserInfo.BackColor = System.Drawing.Color.Silver;
            this.pnLoadUserInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnLoadUserInfo.Controls.Add(this.lblLoadUser);
            this.pnLoadUserInfo.Location = new System.Drawing.Point(48, 56);
            this.pnLoadUserInfo.Name = "pnLoadUserInfo";
            this.pnLoadUserInfo.Size = new System.Drawing.Size(352, 64);
            this.pnLoadUserInfo.TabIndex = 1;
            this.pnLoadUserInfo.Visible = false;
            // 
            // lblLoadUser
            // 
            this.lblLoadUser.AutoSize = true;
            this.lblLoadUser.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLoadUser.Location = new System.Drawing.Point(3, 23);
            this.lblLoadUser.Name = "lblLoadUser";
            this.lblLoadUser.Size = new System.Drawing.Size(252, 18);
            this.lblLoadUser.TabIndex = 0;
            this.lblLoadUser.Text = "Benutzer Liste wird vorbereitet...";
            this.lblLoadUser.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // FENBETECUserList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.pnLoadUserInfo);
            this.Controls.Add(this.lvFENBETECUsers);
            this.Name = "FENBETECUserList";
            this.Size = new System.Drawing.Size(463, 150);
            this.Load += new System.EventHandler(this.ucUserList_Load);
            this.pnLoadUserInfo.ResumeLayout(false);
            this.pnLoadUserInfo.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
