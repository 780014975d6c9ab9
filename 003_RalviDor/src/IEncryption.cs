/*
 * Text encryption contract: Initialize takes a password and an optional encoding name, Encrypt and
 * Decrypt map strings to strings, and GetValreRiaIniEncryption returns an Encryption instance.
 */
using System.Runtime.InteropServices;
using System.Windows;

namespace RalviDor
{
    [ComVisible(true)]
    public interface IEncryption
    {
        bool Initialize(string password, string textEncoding = null);
        string Encrypt(string clearText);
        string Decrypt(string cipherText);
        Encryption GetValreRiaIniEncryption();
    }
}
