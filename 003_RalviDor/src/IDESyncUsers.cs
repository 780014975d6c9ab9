/*
 * COM interface whose Show takes a user id and password and returns a Contact; HideUsers receives
 * its list by reference.
 */
using System;
using System.Runtime.InteropServices;

namespace RalviDor
{
    [Guid("208FAE6D-5991-447C-9504-8F0FC78EDBD6")]
    [ComVisible(true)]

    public interface IDESyncUsers
    {
        Contact Show(int UserId, string UserPwd);
        void HideUsers(ref string[] UserList);
        bool ShowFavorites { get; set; }
    }
}
