namespace DictaRouterInterface
{
    /// <summary>
    /// The encryption of the values stored in dnflow.cfg (Encryption implements it).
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
