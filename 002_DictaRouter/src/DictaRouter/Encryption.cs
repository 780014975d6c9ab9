using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System;
using System.Text;
using System.IO;

namespace DictaRouter
{
    /// <summary>
    /// Password-based Rijndael with a 32-byte key and a 16-byte IV, both derived from the password
    /// and salt. The same password, salt and text encoding are required to decrypt.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class Encryption : IEncryption
    {
        private SymmetricAlgorithm algorithm = null;

        private const byte[] defaultSalt = null;

        private const byte[] previousSalt = null;

        /// <summary>
        /// Encoding used for string encryption. Passed into constructor.
        /// Default is Unicode.
        /// </summary>
        public Encoding TextEncoding
        {
            get { return _textEncoding; }
            // Assigning null falls back to Unicode, so TextEncoding is never null.
            set { _textEncoding = value ?? Encoding.Unicode; }
        }
        private const string sUnicode = null;
        private const System.Text.Encoding Unicode = null;

        private Encoding _textEncoding = Encoding.Unicode;

        /// <summary>
        /// Allow access to the pre-configured default Rijndael crypto provider.
        /// 
        /// Note it's recommended that you set a password first before using again.
        /// </summary>
        /// <returns></returns>
        public static Encryption ValreRiaIniEncryption
        {
            get
            {
                // Created on first access. The setter can replace the shared instance for every
                // later caller.
                return _valreRiaIniEncryption ??
                       (_valreRiaIniEncryption =
                        new Encryption("<ini-encryption-password>", null, null));
            }
            set { _valreRiaIniEncryption = value; }
        }
        static Encryption _valreRiaIniEncryption = null;



        /// <summary>
        /// Until a salt is passed in, every instance uses the default salt value.
        /// </summary>
        byte[] salt = defaultSaltValue;

        /// <summary>
        /// algorithm stays null here. Initialize or SetPassword must run before any Encrypt or
        /// Decrypt.
        /// </summary>
        public Encryption()
        { }

        /// <summary>
        /// Initializes an encryption instance with a password and
        /// an optional salt. 
        /// </summary>
        /// <param name="password">Password used in encryption and decryption.</param>
        /// <param name="salt">
        /// Salt, if any, used with adding entropy to the encryption process.
        /// Salt strings should not be reused across encryption scenarios.
        /// </param>        
        /// <param name="textEncoding">Encoding used when encrypting or decrypting string values</param>
        public Encryption(string password, byte[] salt = null, Encoding textEncoding = null)
        {
            if (textEncoding != null)
                TextEncoding = textEncoding;

            SetPassword(password, salt);
        }



        /// <summary>
        /// Initialize an encryption instance with a password and text encoding.
        /// This version of the method works better for Web Service scenarios
        /// where classes have a hard time handling encodings.
        /// </summary>
        /// <param name="password">Password to be used for encryption/decryption</param>
        /// <param name="textEncoding">
        /// Text Encoding. Options are:
        /// Unicode
        /// ASCII
        /// Utf7
        /// Utf8
        /// </param>
        /// <returns></returns>
        public bool Initialize(string password, string textEncoding = null)
        {
            if (!string.IsNullOrEmpty(textEncoding))
            {
                try
                {
                    TextEncoding = Encoding.GetEncoding(textEncoding);
                }
                catch
                {
                    // An unknown encoding name returns false before SetPassword, so the previous
                    // key and encoding remain in effect.
                    return false;
                }
            }

            SetPassword(password);

            return true;
        }

        /// <summary>
        /// Returns an encryptionInstance that is configured with the default
        /// password and encoding    used for ValreRia.ini encryption.
        /// </summary>
        /// <returns>Encryption instance ready to encrypt and decrypt strings</returns>
        public Encryption GetValreRiaIniEncryption()
        {
            return ValreRiaIniEncryption;
        }

        /// <summary>
        /// Sets the encryption  password and key. if you don't specify a salt the 
        /// default salt is used. If you  use encryption outside of this class
        /// which is recommended, you'll need to use the same salt to decrypt.
        /// </summary>
        /// <param name="password">Password used for encryption.</param>
        /// <param name="salt">Any arbitrary number of characters used as salt - cannot be 0 length</param>
        public void SetPassword(string password, byte[] salt = null)
        {
            // A null salt keeps the current one rather than resetting it. A supplied salt is
            // cloned, so later changes by the caller do not alter the key.
            if (salt != null)
                this.salt = (byte[])salt.Clone();

            // Create a PasswordDeriveBytes object
            DeriveBytes pdb =
                    new PasswordDeriveBytes(password, this.salt);

            // Create a new instance of the Rijndael class.
            algorithm = Rijndael.Create();
            // literal cast keysize in BITS - convert to bytes by dividing by 8
            algorithm.Key = pdb.GetBytes(256 / 8);
            algorithm.IV = pdb.GetBytes(128 / 8);
        }

        /// <summary>
        /// Encrypts a byte array and returns an encrypted byte array.
        /// </summary>
        /// <param name="clearData"></param>
        /// <returns></returns>
        public byte[] Encrypt(byte[] clearData)
        {
            MemoryStream ms = new MemoryStream();

            CryptoStream cs = new CryptoStream(ms, algorithm.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(clearData, 0, clearData.Length);
            // Close writes the final padded block; ToArray still works on the closed MemoryStream.
            cs.Close();

            return ms.ToArray();
        }

        /// <summary>
        /// Encrypts a string and returns a base64 encoded encrypted string.
        /// </summary>
        /// <returns></returns>
        public string Encrypt(string clearText)
        {
            // Decrypt(string) must use the same TextEncoding, or the decoded text differs.
            return Convert.ToBase64String(Encrypt(TextEncoding.GetBytes(clearText)));
        }

        /// <summary>
        /// Decrypts an encrypted byte array and returns a decrypted byte  array
        /// </summary>
        /// <param name="cipherData"></param>
        /// <returns></returns>
        public byte[] Decrypt(byte[] cipherData)
        {
            MemoryStream ms = new MemoryStream();

            CryptoStream cs = new CryptoStream(ms, algorithm.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(cipherData, 0, cipherData.Length);
            // With a wrong key, the padding check at Close usually throws a
            // CryptographicException.
            cs.Close();

            return ms.ToArray();
        }

        /// <summary>
        /// Decrypts an encrypted string and returns a string
        /// </summary>
        /// <param name="cipherText"></param>
        /// <returns></returns>
        public string Decrypt(string cipherText)
        {
            return TextEncoding.GetString(Decrypt(Convert.FromBase64String(cipherText)));
        }

        /// <summary>
        /// Encrypts a byte array using a base password and a unique salt string.
        /// </summary>
        /// <param name="clearData"></param>
        /// <returns></returns>
        public static byte[] Encrypt(byte[] clearData, string password, byte[] salt = null,
                     Encoding textEncoding = null)
        {
            // Each static call builds a fresh instance. A null salt falls back to the same default
            // as the instance path, so the static and instance forms interoperate.
            if (salt == null)
                salt = defaultSaltValue;

            var encr2 = new Encryption(password, salt, textEncoding);

            return encr2.Encrypt(clearData);
        }

        /// <summary>
        /// Encrypts a string using a base password and a unique 
        /// salt string.
        /// 
        /// Inside the method the textEncoding is used to encode/decode
        /// the string that is being passed.
        /// </summary>
        /// <param name="clearText"></param>
        /// <param name="password"></param>
        /// <param name="salt"></param>
        /// <param name="textEncoding"></param>
        /// <returns></returns>
        public static string Encrypt(string clearText, string password, byte[] salt = null,
                                      Encoding textEncoding = null)
        {
            if (salt == null)
                salt = defaultSaltValue;

            var encr = new Encryption(password, salt, textEncoding);

            return encr.Encrypt(clearText);
        }

        public static byte[] Decrypt(byte[] cipherData, string password, byte[] salt = null,
                                      Encoding textEncoding = null)
        {
            if (salt == null)
                salt = defaultSaltValue;

            var encr2 = new Encryption(password, salt, textEncoding);

            return encr2.Decrypt(cipherData);
        }

        public static string Decrypt(string cipherText, string password, byte[] salt = null,
                                     Encoding textEncoding = null)
        {
            if (salt == null)
                salt = defaultSaltValue;

            var encr = new Encryption(password, salt, textEncoding);

            return encr.Decrypt(cipherText);
        }

        /// <summary>
        /// Builds a 32-character string from the password. Lengths 4 to 7 are widened to 8 by
        /// joining the first four and last four characters, which overlap. A password shorter than
        /// 4 makes Substring throw. Only the first 8 characters and the reversed last 8 are used.
        /// </summary>
        public static string Create32ByteKey(string password)
        {
            string nwkey = "";
            string newkey = "";

            if (password.Length < 8)
            {
                string begin = password.Substring(0, 4);
                string end = password.Substring(password.Length - 4);
                password = begin + end;
            }
            char[] charArray = password.ToCharArray();
            Array.Reverse(charArray);
            nwkey = new string(charArray);
            // Interleaves reversed and original characters. Example: "abcdefgh" gives
            // "hagbfceddecfbgah".
            for (int i = 0; i < 8; i++)
            {
                newkey = newkey + nwkey.Substring(i, 1) + password.Substring(i, 1);
            }

            string newPW = "";

            char[] charArray1 = newkey.ToCharArray();
            int n = 0;

            foreach (char c in charArray1)
            {

                newPW += c.ToString();
                string add = "";
                int i = c;
                int next = 0;

                // The last of the 16 characters pairs with the first, so the computation wraps
                // around.
                if (n == 15)
                {

                    next = charArray1[0];

                }
                else
                {
                    next = charArray1[n + 1];

                }
                if (n % 2 == 0)
                {
                    // * binds tighter than &. Example: 'h' (104) and 'a' (97) give |7|*5 = 35,
                    // which is '#'.
                    i = Math.Abs(i - next) * 5 & 0xff;
                    char ch = (char)i;
                    add = ch.ToString();


                }
                else
                {
                    // + binds tighter than &. Example: 'a' (97) and 'g' (103) give 200. Every
                    // added character stays within 0 to 255.
                    i = i + next & 0xff;
                    add = ((char)i).ToString();


                }

                newPW += add;
                n++;

            }
            return newPW;
        }
        static byte[] defaultSaltValue = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13 };

    }
}
