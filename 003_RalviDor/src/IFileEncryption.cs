/*
 * File encryption contract. EncryptFile and DecryptFile take a source path, a password and a
 * target path, and DeleteSourceFile defaults to true. Decryption adds contact, savePasswordAsKind
 * and folder-creation options. The PasswordKind properties expose integer codes for the kinds of
 * password.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using DNSTools;
using System.Windows.Interop;

namespace RalviDor
{
    [ComVisible(true)]
    public interface IFileEncryption
    {
        bool EncryptFile(string sourceFilePath, string password, string targetFilePath, bool DeleteSourceFile = true);
        bool DecryptFile(string sourceFilePath, string password, string targetFilePath, bool DeleteSourceFile = true);
        bool Decryption(string encryptedFilePath, string fromContact = null, string toContact = null, int savePasswordAsKind = 0, bool offerFolderCreation = false, int ownerHwnd = 0);

        int PasswordKindUnspecified { get; }
        int PasswordKindContact { get; }
        int PasswordKindEPKFolder { get; }
        int PasswordKindSClip { get; }
        bool IsProcessRunning(string processName, bool anySession = false);
    }
}
