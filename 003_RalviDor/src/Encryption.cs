/*
 * Encrypts and decrypts bytes and Base64 text with a Rijndael cipher whose key and IV are derived
 * from a password and salt. An instance must get its key from the password constructor, Initialize
 * or SetPassword before Encrypt or Decrypt runs, because the parameterless constructor leaves the
 * cipher unset. The static overloads build a new instance on each call, and one shared instance is
 * created lazily for INI values. Create32ByteKey stands apart and turns a password into a
 * 32-character string by fixed character mixing.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.IO.Compression;
using System.Runtime.InteropServices;

namespace RalviDor
{
    /// <summary>
    /// No class interface is generated, so COM clients reach this class only through IEncryption.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class Encryption : IEncryption
    {
        /// <summary>
        /// Backing field for ValreRiaIniEncryption; null means the next read creates the instance.
        /// </summary>
        private static Encryption _valreRiaIniEncryption = null;

        #region Symmetric Key Algorithm

        private SymmetricAlgorithm algorithm;
        /// <summary>
        /// Salt used by each instance until SetPassword receives a non-null salt, and by the static
        /// helpers when the caller passes none.
        /// </summary>
        private static byte[] defaultSaltValue = new byte[] { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C };
        private const byte[] defaultSalt = null;
        private const byte[] previousSalt = null;

        #endregion

        #region Textencoding

        public System.Text.Encoding TextEncoding
        {
            get
            {
                return _textEncoding;
            }
            set
            {
                // Null falls back to UTF-16 (Encoding.Unicode), so the property never returns
                // null.
                if (value == null) _textEncoding = Encoding.Unicode;
                else _textEncoding = value;
            }
        }
        private const string sUnicode = null;

        private const Encoding Unicode = null;

        #endregion

        byte[] salt = defaultSaltValue;
        System.Text.Encoding _textEncoding = Encoding.Unicode;


        public Encryption()
        {

        }

        public Encryption(string password, byte[] salt = defaultSalt, System.Text.Encoding textEncoding = null)
        {
            if (textEncoding != null) TextEncoding = textEncoding;
            this.SetPassword(password, salt);
        }

        public bool Initialize(string password, string textEncoding = null)
        {
            if (!String.IsNullOrEmpty(textEncoding))
            {
                try
                {
                    TextEncoding = Encoding.GetEncoding(textEncoding);
                }
                catch
                {
                    // An unknown encoding name makes GetEncoding throw. The method then returns
                    // false without deriving a key, so any earlier key stays in place.
                    return false;
                }
            }

            this.SetPassword(password, null);
            return true;
        }

        public static Encryption ValreRiaIniEncryption
        {
            get
            {
                // Created on first read and reused after that. Assigning a value replaces it, and
                // assigning null makes the next read create a new one.
                return _valreRiaIniEncryption ?? (_valreRiaIniEncryption = new Encryption("INI_ENCRYPTION_PASSWORD_PLACEHOLDER"));
            }
            set
            {
                _valreRiaIniEncryption = value;
            }
        }

        /// <summary>
        /// Gets the valreria ini encryption.
        /// Only for VB6 compability
        /// </summary>
        /// <returns></returns>
        public Encryption GetValreRiaIniEncryption()
        {
            return ValreRiaIniEncryption;
        }

        public void SetPassword(string password, byte[] salt = defaultSalt)
        {
            // The salt is cloned so later changes to the caller's array cannot alter this
            // instance. A null salt keeps the salt the instance already holds.
            if (salt != null) this.salt = (byte[])salt.Clone();
            DeriveBytes rgb = new PasswordDeriveBytes(password, this.salt);
            algorithm = Rijndael.Create();
            // Consecutive GetBytes calls continue one derived stream, so the IV is the 16 bytes
            // that follow the 32 key bytes. Swapping the two calls would change both values, and
            // existing ciphertext would no longer decrypt.
            algorithm.Key = rgb.GetBytes(32);
            algorithm.IV = rgb.GetBytes(16);
        }

        public byte[] Encrypt(byte[] clearData)
        {
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, algorithm.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(clearData, 0, clearData.Length);
            // Closing flushes the final padded block into ms, which is why ToArray comes only
            // after Close.
            cs.Close();
            return ms.ToArray();
        }

        public string Encrypt(string clearText)
        {
            // Text is encoded with TextEncoding and the ciphertext is returned as Base64.
            // Decrypt(string) reverses both steps and needs the same encoding and key.
            byte[] bytes = this.TextEncoding.GetBytes(clearText);
            return Convert.ToBase64String(this.Encrypt(bytes));
        }

        public byte[] Decrypt(byte[] cipherData)
        {
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, algorithm.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(cipherData, 0, cipherData.Length);
            cs.Close();
            return ms.ToArray();
        }

        public string Decrypt(string cipherText)
        {
            byte[] bytes = Convert.FromBase64String(cipherText);
            return this.TextEncoding.GetString(this.Decrypt(bytes));
        }

        public static byte[] Encrypt(byte[] clearData, string password, byte[] salt = defaultSalt, System.Text.Encoding textEncoding = null)
        {
            // Each static call derives a fresh key, so only the same password, salt and encoding
            // will decrypt what these helpers produced.
            if (salt == null) salt = defaultSaltValue;
            Encryption e = new Encryption(password, salt, textEncoding);
            return e.Encrypt(clearData);
        }

        public static string Encrypt(string clearText, string password, byte[] salt = defaultSalt, System.Text.Encoding textEncoding = null)
        {
            if (salt == null) salt = defaultSaltValue;
            Encryption e = new Encryption(password, salt, textEncoding);
            return e.Encrypt(clearText);
        }

        public static byte[] Decrypt(byte[] cipherData, string password, byte[] salt = defaultSalt, System.Text.Encoding textEncoding = null)
        {
            if (salt == null) salt = defaultSaltValue;
            Encryption e = new Encryption(password, salt, textEncoding);
            return e.Decrypt(cipherData);
        }

        public static string Decrypt(string cipherText, string password, byte[] salt = defaultSalt, System.Text.Encoding textEncoding = null)
        {
            if (salt == null) salt = defaultSaltValue;
            Encryption e = new Encryption(password, salt, textEncoding);
            return e.Decrypt(cipherText);
        }

        /// <summary>
        /// Create32s the byte key.
        /// </summary>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        public static string Create32ByteKey(string password)
        {
            // Muss 32-stellig sein

            // 1. Schritt
            // ----------
            // das Passwort rückwärts
            // z.B. "Blubb" wird zu "bbulB"

            string strPassw1 = "";
            string cMod = "";

            // Passwords of 4 to 7 characters become 8 characters long by joining their first four
            // and last four characters, which overlap, so "Blubb" becomes "Blublubb". A password
            // shorter than 4 characters makes Substring throw.
            if (password.Length < 8)
            {
                string pre = password.Substring(0, 4);
                string post = password.Substring(password.Length - 4);
                password = pre + post;
            }

            char[] charArray = password.ToCharArray();
            Array.Reverse(charArray);
            strPassw1 = new string(charArray);

            // 2. Schritt
            // ----------
            // immer abwechselnd 1 Zeichen aus dem umgedrehten und
            // dem Original-Passwort nehmen

            for (int i = 0; i < 8; i++)
            {
                // Only the first eight characters of the reversed and the original password are
                // used, which gives 16 characters; "Blublubb" yields "bBbluulbbluulbBb". For
                // passwords longer than eight, the reversed part is the last eight characters in
                // reverse order.
                cMod = cMod + strPassw1.Substring(i, 1) + password.Substring(i, 1);
            }

            // 3. Schritt
            // ----------
            // die Zeichen auss dehnen indem man sie
            // mit spaeterer Position vergleicht

            string buffer = "";
            string retVal = "";
            char[] chars = cMod.ToCharArray();
            int c = 0;

            foreach (char Achar in chars)
            {
                retVal = retVal + Achar.ToString();
                buffer = "";
                int j = Achar;
                int k = 0;
                // Each character is paired with the next one, and position 15 wraps to position 0,
                // so the loop relies on cMod being exactly 16 characters. Every input character is
                // followed by one derived character, giving 32 in total.
                if (c == 15)
                {
                    k = chars[0];
                }
                else
                {
                    k = chars[c + 1];
                }
                if (c % 2 == 0)
                {

                    // Even positions take five times the absolute difference and odd positions
                    // take the sum, both masked to 0-255. For "bBbl..." position 0 gives |98-66|*5
                    // = 160, and position 1 gives (66+98)&255 = 164.
                    j = (int)(Math.Abs(j - k) * 5 & 255);
                    char ch = (char)j;
                    buffer = ch.ToString();
                }
                else
                {
                    j = (int)((j + k) & 255);
                    buffer = ((char)j).ToString();
                }
                retVal = retVal + buffer;
                c++;
            }

            return retVal;
        }
    }
}
