namespace DictaRouter
{
    /// <summary>
    /// Call Initialize with the password before Encrypt or Decrypt.
    /// </summary>
    public interface IEncryption
    {
        /// <summary>
        /// textEncoding may be left out, and the call then passes null.
        /// </summary>
        bool Initialize(string password, string textEncoding = null);
        string Encrypt(string clearText);
        string Decrypt(string cipherText);
        Encryption GetValreRiaIniEncryption();
    }
}
