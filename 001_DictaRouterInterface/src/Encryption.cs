using System;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Text;

namespace DictaRouterInterface
{
    /// <summary>
    /// No class interface is generated, so COM clients reach this type only through IEncryption.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisibleAttribute(true)]
    public class Encryption : IEncryption
    {

        /// <summary>
        /// Leaves the algorithm unset, so Initialize or SetPassword must run before any Encrypt or
        /// Decrypt call.
        /// </summary>
        public Encryption()
        {

        }

        /// <summary>
        /// A null encoding keeps UTF-16. A null salt keeps the shared default salt.
        /// </summary>
        public Encryption(string password, byte[] salt = null, Encoding textEncoding = null)
        {
            if (textEncoding != null)
            {
                TextEncoding = textEncoding;
            }

            SetPassword(password, salt);
        }

        private SymmetricAlgorithm algorithm;

        private const byte[] defaultSalt= null;
        private const byte[] previousSalt = null;

        /// <summary>
        /// Every instance starts on the shared default salt array. SetPassword only swaps in a copy
        /// and never writes into this array.
        /// </summary>
        private byte[] salt = defaultSaltValue;

        private static byte[] defaultSaltValue = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");

        private const string sUnicode = null;
        private const Encoding Unicode = null;

        private Encoding _textEncoding = Encoding.Unicode;

        public Encoding TextEncoding
        {
            get
            {
                return _textEncoding;
            }

            set
            {
                // Null falls back to UTF-16, so GetBytes and GetString never run on a null
                // encoding.
                _textEncoding = value ?? Encoding.Unicode;
            }
        }

        private static Encryption _valreRiaIniEncryption = null;
        public static Encryption ValreRiaIniEncryption
        {
            get
            {
                // Built on first read and reused after that. Assigning null makes the next read
                // build a fresh one.
                return  _valreRiaIniEncryption ?? (_valreRiaIniEncryption = new Encryption("INI_ENCRYPTION_PASSWORD_PLACEHOLDER"));
            }

            set
            {
                _valreRiaIniEncryption = value;
            }
        }

        /// <summary>
        /// Returns false only for an unknown encoding name. The password is then not applied and
        /// the previous key stays. A null or empty name keeps the current encoding.
        /// </summary>
        public bool Initialize(string password, string textEncoding=null)
        {
            if (!string.IsNullOrEmpty(textEncoding))
            {
                try
                {
                    TextEncoding = Encoding.GetEncoding(textEncoding);
                }
                catch
                {
                    return false;
                }
            }

            SetPassword(password);

            return true;
        }

        public Encryption GetValreRiaIniEncryption()
        {
            return ValreRiaIniEncryption;
        }

        /// <summary>
        /// Set the password for subsuquent encryptionoperations
        /// </summary>
        /// <param name="password">The password to use for encryption/decryption</param>
        /// <param name="salt">An optional salt key to use as part of the encryption/decryption process</param>
        public void SetPassword(string password, byte[] salt = null)
        {
            if (salt != null)
            {
                // Copied so that later changes to the caller's array cannot alter the salt used by
                // later derivations.
                this.salt = (byte[])salt.Clone();
            }
            // Key and IV come from one derivation stream: the first 32 bytes are the key and the
            // next 16 the IV. Swapping the two GetBytes calls changes both, and existing
            // ciphertext no longer decrypts. The same password and salt always give the same key
            // and IV.
            var spec = new PasswordDeriveBytes(password, this.salt);

            algorithm = Rijndael.Create();

            // 32 bytes select a 256-bit key; the 16-byte IV matches the default 128-bit block.
            algorithm.Key = spec.GetBytes(32);
            algorithm.IV = spec.GetBytes(16);
        }

        public byte[] Encrypt(byte[] clearData)
        {
            MemoryStream ms = new MemoryStream();

            var encrypt = new CryptoStream(ms, algorithm.CreateEncryptor(), CryptoStreamMode.Write);

            encrypt.Write(clearData, 0, clearData.Length);

            // Close writes the final padded block into ms, so ms must be read only after this
            // call.
            encrypt.Close();

            return ms.ToArray();
        }

        /// <summary>
        /// Encrypt a string into an encypted sequence of characters
        /// </summary>
        /// <param name="clearText">The string to encrypt</param>
        /// <returns>The encrypted string</returns>
        public string Encrypt(string clearText)
        {
            // The result is Base64 of the cipher bytes. Decrypt(string) must use the same
            // TextEncoding to get the text back.
            return Convert.ToBase64String(Encrypt(TextEncoding.GetBytes(clearText)));
        }

        /// <summary>
        /// Decrypt a sequence of cipher bytes into plain bytes
        /// </summary>
        /// <param name="cipherData">The cipher bytes</param>
        /// <returns>THe decrypted plaintext bytes</returns>
        public byte[] Decrypt(byte[] cipherData)
        {
            MemoryStream ms = new MemoryStream();

            var encrypt = new CryptoStream(ms, algorithm.CreateDecryptor(), CryptoStreamMode.Write);

            encrypt.Write(cipherData, 0, cipherData.Length);

            // Padding is checked here, so a wrong password or damaged data usually fails on Close
            // with a CryptographicException rather than on Write.
            encrypt.Close();

            return ms.ToArray();
        }

        /// <summary>
        /// Decrypts a string into plain string
        /// </summary>
        /// <param name="cipherText">The cipher string</param>
        /// <returns>The decrypted string</returns>
        public string Decrypt(string cipherText)
        {
            return TextEncoding.GetString(Decrypt(Convert.FromBase64String(cipherText)));
        }

        /// <summary>
        /// Encrypt clear data into a cipher
        /// </summary>
        /// <param name="clearData">The clear text data</param>
        /// <param name="password">The password to encrypt with</param>
        /// <param name="salt">The salt to encrypt with</param>
        /// <returns>The encrypted cipher data</returns>
        public static byte[] Encrypt(byte[] clearData, string password, byte[] salt = null, Encoding textEncoding = null)
        {
            // The static helpers use the default salt for null, not the salt of any earlier
            // instance. Each call builds a new instance and derives the key again.
            if (salt == null)
            {
                salt = defaultSaltValue;
            }

            var s = new Encryption(password, salt, textEncoding);

            return s.Encrypt(clearData);
        }

        /// <summary>
        /// Encrypt a string into an encrypted cipher string
        /// </summary>
        /// <param name="clearText">The plain text string to encrypt</param>
        /// <param name="password">The password to encrypt with</param>
        /// <param name="salt">The salt to encrypt with</param>
        /// <returns>The encrypted cipher string data</returns>
        public static string Encrypt(string clearText, string password, byte[] salt = null, Encoding textEncoding = null)
        {
            if (salt == null)
            {
                salt = defaultSaltValue;
            }

            var s = new Encryption(password, salt, textEncoding);

            return s.Encrypt(clearText);
        }


        /// <summary>
        /// Decrypt cipher bytes into plain bytes
        /// </summary>
        /// <param name="cipherData">The cipher data to convert</param>
        /// <param name="password">The password to decrypt with</param>
        /// <param name="salt">The salt to decrypt with</param>
        /// <returns>The printable bytes</returns>
        public static byte[] Decrypt(byte[] cipherData, string password, byte[] salt = null, Encoding textEncoding = null)
        {
            if (salt == null)
            {
                salt = defaultSaltValue;
            }

            var s = new Encryption(password, salt, textEncoding);

            return s.Decrypt(cipherData);
        }

        /// <summary>
        /// Decrypt cipher string data back into a plain text string
        /// </summary>
        /// <param name="cipherText">The cipher text string</param>
        /// <param name="password">The password to decrypt with</param>
        /// <param name="salt">The salt to decrypt with</param>
        /// <returns>THe decrypted string</returns>
        public static string Decrypt(string cipherText, string password, byte[] salt = null, Encoding textEncoding = null)
        {
            if (salt == null)
            {
                salt = defaultSaltValue;
            }

            var s = new Encryption(password, salt, textEncoding);

            return s.Decrypt(cipherText);
        }

        /// <summary>
        /// Builds a 32-character string. The password must have at least 4 characters, or Substring
        /// throws. A 4 to 7 character password becomes its first 4 plus its last 4 characters.
        /// Beyond 8 characters, only the first 8 and the last 8 are used. Example: "abcdefgh"
        /// interleaves to "hagbfceddecfbgah". Then 'h'(104) with next 'a'(97) adds |7|*5 &amp; 255
        /// = 35 ('#'), and 'a' with 'g' adds 97+103 = 200, giving "h#aÈ...". Characters above 127
        /// can occur.
        /// </summary>
        public static string Create32ByteKey(string password)
        {
            string one = "";
            string two = "";
            string returnPassword;

            if (password.Length < 8)
            {
                string firstValue = password.Substring(0, 4);
                string lastValue = password.Substring(password.Length - 4);
                password = firstValue + lastValue;
            }

            char[] inverted = password.ToCharArray();
            Array.Reverse(inverted);
            one = new string(inverted);

            for (int i = 0; i < 8; i++)
            {
                two = two + one.Substring(i, 1) + password.Substring(i, 1);
            }

            returnPassword = "";
            char[] twoTokenized = two.ToCharArray();
            int count = 0;

            foreach (char charTwo in twoTokenized)
            {
                returnPassword = returnPassword + charTwo.ToString();
                string addedChar = "";
                int currentChar = charTwo;
                int nextChar = 0;

                // The last of the 16 characters pairs with the first, wrapping round.
                if (count == 15)
                {
                    nextChar = twoTokenized[0];
                }
                else
                {
                    nextChar = twoTokenized[count + 1];
                }

                if (count % 2 == 0)
                {
                    // Multiplication and addition bind before &, so the mask keeps each result in
                    // 0..255.
                    currentChar = Math.Abs(currentChar - nextChar) * 5 & 255;
                    char ch = (char)currentChar;
                    addedChar = ch.ToString();
                }
                else
                {
                    currentChar = currentChar + nextChar & 255;
                    addedChar = ((char)currentChar).ToString();
                }

                returnPassword = returnPassword + addedChar;
                count++;
            }

            return returnPassword;
        }
    }
}
