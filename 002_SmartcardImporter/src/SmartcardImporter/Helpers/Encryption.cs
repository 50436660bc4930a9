/*
 * Encrypts and decrypts strings as Base64 text with AES. Both the key and the IV are derived from
 * one fixed password and salt, held in static fields that the static constructor sets once.
 * Because the key and IV never change, the same input always gives the same Base64 output, and
 * Decrypt reverses only what Encrypt produced. EncryptValue and DecryptValue are the public entry
 * points, and they turn null input, empty input and any exception into an empty string.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SmartcardImporter.Helpers
{
    /// <summary>
    /// Encrpyt data, by wrapping the available encyption classes
    /// configuring some of the methods.
    /// </summary>
    internal class Encryption
    {
        #region Variables

        private static string _encryptionKey;
        private static byte[] _salt;

        #endregion

        #region Constructor

        /// <summary>
        /// Runs once before the class is first used, so every Encrypt and Decrypt call derives from
        /// the same password and salt. Changing either value leaves earlier stored values
        /// undecryptable, and DecryptValue then returns an empty string for them.
        /// </summary>
        static Encryption()
        {
            _encryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
            _salt = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        }

        #endregion

        #region Methods.
        /* Encrpytion Owned Methods */
        private static string Encrypt(string clearText)
        {
            byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);
            using (Aes encryptor = Aes.Create())
            {
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(_encryptionKey, _salt);
                // The key takes the first 32 derived bytes, which makes it a 256-bit AES key, and
                // the IV takes the next 16 bytes from the same generator. Decrypt must draw the
                // bytes in this same order to rebuild the same key and IV.
                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(16);

                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(clearBytes, 0, clearBytes.Length);
                        // Closing the CryptoStream writes the final padded block into ms, so ms
                        // must not be read before this point or the tail of the ciphertext is
                        // lost.
                        cs.Close();
                    }
                    clearText = System.Convert.ToBase64String(ms.ToArray());
                }
            }
            return clearText;
        }

        private static string Decrypt(string cipherText)
        {
            // Puts back '+' characters that arrived as spaces, then pads with '=' to a multiple of
            // 4. For example, a 10-character input gets two '=' and becomes 12 characters.
            cipherText = cipherText.Replace(" ", "+");
            if (cipherText.Length % 4 > 0) cipherText = cipherText.PadRight(cipherText.Length + 4 - cipherText.Length % 4, '=');
            byte[] cipherBytes = System.Convert.FromBase64String(cipherText);
            using (Aes encryptor = Aes.Create())
            {
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(_encryptionKey, _salt);
                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(16);

                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(cipherBytes, 0, cipherBytes.Length);
                        cs.Close();
                    }
                    // The decrypted bytes are read as UTF-16 because Encrypt encoded the clear
                    // text with Encoding.Unicode. Any other encoding would garble the result.
                    cipherText = Encoding.Unicode.GetString(ms.ToArray());
                }
            }
            return cipherText;
        }

        public static string EncryptValue(string value)
        {
            try
            {
                // Null and empty input return an empty string without encrypting, so an empty
                // value is stored as empty rather than as ciphertext.
                if (value == null || value == string.Empty)
                    return string.Empty;
                return Encrypt(value);
            }
            catch
            {
                return string.Empty;
            }
        }

        public static string DecryptValue(string value)
        {
            try
            {
                if (value == null || value == string.Empty)
                    return string.Empty;
                return Decrypt(value);
            }
            catch
            {
                // A wrong key, text that is not Base64, or bad padding all come back as an empty
                // string. That result cannot be told apart from an empty stored value.
                return string.Empty;
            }
        }

        #endregion
    }
}
