using System;
using System.Collections;
using System.Windows.Forms;

namespace RalviDor
{
    /// <summary>
    /// Sort order of the user lists (frmDeSyncUsers, FENBETECUserList): favourites first, the most
    /// picked first (Contact.FavCount, -1 = no favourite), then by item text, ordinal and ignoring
    /// case, so that texts starting with a blank or a digit come before names.
    /// </summary>
    internal class ListViewItemComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            var itemX = (ListViewItem)x;
            var itemY = (ListViewItem)y;
            var contactX = itemX.Tag as Contact;
            var contactY = itemY.Tag as Contact;
            // Favourite counts decide only when both items carry a Contact. The comparison is
            // reversed, giving descending order: 5, then 2, then -1.
            if (contactX != null && contactY != null && contactX.FavCount != contactY.FavCount)
                return contactY.FavCount.CompareTo(contactX.FavCount);
            // Otherwise, or on equal counts, the order is by text, ordinal and ignoring case.
            return string.Compare(itemX.Text, itemY.Text, StringComparison.OrdinalIgnoreCase);
        }
    }
}
