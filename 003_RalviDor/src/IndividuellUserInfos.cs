/*
 * Plain data holders for per-user session details and for an encrypted folder record; they only
 * carry values and perform no checks.
 */
using System;

namespace RalviDor
{
    public class IndividuellUserInfos
    {
        public string UserID { get; set; }
        public string UserPassword { get; set; }
        public string ClearUserPassword { get; set; }
        public int UserInTree { get; set; }
        public string FolderID { get; set; }
        public int FENBETECUserNo { get; set; }
        public string ConnectDateTimeID { get; set; }

        public IndividuellUserInfos()
        {
            // UserID starts as an empty string, while the other strings start null and the numbers
            // start at 0.
            UserID = "";
        }
    }

    public class EncryptedFolder
    {
        public string FolderName {get; set;}
        public int Version { get; set; }
        public string FolderPassword { get; set; }
        public string ClearFolderPassword { get; set; }

    }
}
