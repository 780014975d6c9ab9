/*
 * Shows the frmDeSyncUsers dialog modally to COM clients and returns the contact chosen in it.
 * HideUsers and ShowFavorites only store settings, which Show hands to a new form on each call, so
 * they must be set before Show to have any effect.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace RalviDor
{
    [Guid("9E191E4B-ED32-46E7-9E01-49A331B95005")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class DeSyncUsers : IDESyncUsers
    {
        /// <summary>
        /// Null until HideUsers is called, and passed to the form as it stands.
        /// </summary>
        string[] Users2Hide;
        bool _ShowFavorites = false;
        #region IDESyncUsers Members

        /// <summary>
        /// Dialogbox and return value of selected contact.
        /// </summary>
        /// <param name="UserId"></param>
        /// <param name="UserPwd"></param>
        /// <returns></returns>
        public Contact Show(int UserId, string UserPwd)
        {
            frmDeSyncUsers f = new frmDeSyncUsers();
            f.FENBETECUserId = UserId;
            f.FENBETECUserPwd = UserPwd;
            f.StartPosition = FormStartPosition.CenterScreen;
            f.Users2Hide = this.Users2Hide;
            f.ShowFavorites = this._ShowFavorites;
            DialogResult result = f.ShowDialog();
            Contact returnViewCom;
            // Any result other than OK, such as cancelling or closing the dialog, yields null
            // instead of a contact.
            if (result == DialogResult.OK)
            { 
                returnViewCom = f.DeSyncUser;
                return returnViewCom;
            }
            return null;
            
        }

        public void HideUsers(ref string[] UserList)
        {
            Users2Hide = UserList;
        }

        public bool ShowFavorites
        {
            get
            {
                return _ShowFavorites;
            }
            set
            {
                _ShowFavorites = value;
            }
        }
        #endregion
    }
}
