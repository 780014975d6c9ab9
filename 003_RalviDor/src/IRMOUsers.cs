using System.Runtime.InteropServices;

namespace RalviDor
{
    [ComVisible(true)]
    public interface IRMOUsers
    {
        /// <summary>
        /// Returns the contact list for the given FENBETEC user number and password.
        /// </summary>
        Contact[] GetCompleteUserList(int fenbetecUserNo, string fenbetecPassword);

        string DownloadImage(string imageURL, string targetFilePath);

    }
}
