/*
 * Folder encryption contract. It checks, sets, reads, forgets and removes a folder's password by
 * folder path, and RemoveFolderEncryption forgets the password by default. NewFolderDialog opens
 * under an owner window, and its chosen name and password are read back through the two get-only
 * properties.
 */
using System.Runtime.InteropServices;
using System.Windows;
using DNSTools;
using System.Windows.Interop;
using System.Xml.Serialization;
using System.Linq.Expressions;
using System.Security.Policy;

namespace RalviDor
{
    [ComVisible(true)]
    public interface IFolderPasswordManager
    {
        string FolderEncryptionFileName { get; }
        bool IsFolderEncrypted(string folderPath);
        bool MakeFolderEncrypted(string folderPath, string password);
        string GetFolderPassword(string folderPath);
        bool FolderPasswordKnown(string folderPath);
        bool ForgetFolderPassword(string folderPath);
        bool RemoveFolderEncryption(string folderPath, bool forgetFolderPassword = true);
        bool NewFolderDialog(int ownerHwnd, string parentDirectoryPath);
        string NewFolderName { get; }
        string NewFolderPassword { get; }
    }
}
