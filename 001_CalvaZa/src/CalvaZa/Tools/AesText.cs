/*
 * Converts text to Base64 AES ciphertext and back, using two separate pairs of methods. EncryptEcb
 * and DecryptEcb build a 24-byte key directly from the key string through BuildKeyBytes and run
 * ECB with PKCS7 padding, so no IV is involved. Encrypt and Decrypt derive the key with
 * PasswordDeriveBytes and run RijndaelManaged in CBC with the given IV. Each pair can only read
 * its own output, and only with the same key material and optional arguments. No state is kept
 * between calls.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace CalvaZa.Tools
{
    /// <summary>
    /// Class for AES encrypt and decrypt strings
    /// </summary>
    /// To use just:
    /// string encryptedString = AesText.Encrypt("my password", "my secret key");
    /// string dencryptedString = AesText.Decrypt(encryptedString, "my secret key");
    public static class AesText
    {
        /// <summary>
        /// Fits the key string to 24 characters. An ASCII key of 5 characters gets 19 spaces
        /// appended, and one of 30 keeps only its first 24. Either way the result is 24 bytes, a
        /// 192-bit AES key.
        /// </summary>
        static private byte[] BuildKeyBytes(string password)
        {
            string key = null;

            if (Encoding.UTF8.GetByteCount(password) < 24)
                key = password.PadRight(24, ' ');
            else
                key = password.Substring(0, 24);

            return Encoding.UTF8.GetBytes(key);
        }

        /// <summary>
        /// Encrypts the UTF-8 bytes of data in a single TransformFinalBlock call. PKCS7 always adds
        /// padding, so 5 bytes become one 16-byte block and exactly 16 bytes become 32. Sixteen
        /// cipher bytes give 24 Base64 characters.
        /// </summary>
        static public string EncryptEcb(string data, string key = "KEY_PLACEHOLDER")
        {
            AesCryptoServiceProvider cspr = new AesCryptoServiceProvider()
            {
                Mode = CipherMode.ECB,
                Key = BuildKeyBytes(key),
                Padding = PaddingMode.PKCS7
            };

            var eTr = cspr.CreateEncryptor();
            byte[] bt = Encoding.UTF8.GetBytes(data);
            
            return Convert.ToBase64String(eTr.TransformFinalBlock(bt, 0, bt.Length));
        }


        /// <summary>
        /// Reverses EncryptEcb and needs the same key string. TransformFinalBlock strips the
        /// padding, and a different key yields other text or fails the padding check.
        /// </summary>
        static public string DecryptEcb(string data, string key = "KEY_PLACEHOLDER")
        {
            AesCryptoServiceProvider cspr = new AesCryptoServiceProvider()
            {
                Mode = CipherMode.ECB,
                Key = BuildKeyBytes(key),
                Padding = PaddingMode.PKCS7
            };

            var deTr = cspr.CreateDecryptor();
            // Spaces are turned back into '+', the Base64 character that URL form decoding changes
            // into a space, so such text still decodes.
            byte[] btc = Convert.FromBase64String(data.Replace(" ", "+"));

            return Encoding.UTF8.GetString(deTr.TransformFinalBlock(btc, 0, btc.Length));
        }


        /// <summary>
        /// Encrypt string via AES algorithm
        /// </summary>
        /// <param name="plainText">Text for Encyption</param>
        /// <param name="password">Password for AES encryption</param>
        /// <param name="salt">Salt</param>
        /// <param name="hashAlgorithm">AES hash str algorithm</param>
        /// <param name="passwordIterations">Password Iterations</param>
        /// <param name="initialVector">Initial Vector</param>
        /// <param name="keySize">AES Key Size</param>
        /// <returns>Returns encrypted string</returns>

        static public string Encrypt(string plainText,
                                            string password,
                                            string salt = "SALT_PLACEHOLDER",
                                            string hashAlgorithm = "SHA1",
                                            int passwordIterations = 2,
                                            string initialVector = "IV_PLACEHOLDER16",
                                            int keySize = 256)
        {
            // Null or empty text gives an empty string instead of ciphertext, and Decrypt maps
            // empty input back to empty in the same way.
            if (string.IsNullOrEmpty(plainText))
                return "";

            // The IV must come out as 16 ASCII bytes to match the 128-bit block size
            // RijndaelManaged uses by default.
            byte[] initialVectorBytes = Encoding.ASCII.GetBytes(initialVector);

            byte[] saltValueBytes = Encoding.ASCII.GetBytes(salt);

            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            PasswordDeriveBytes derivedPassword =
            new PasswordDeriveBytes(password,
            saltValueBytes, hashAlgorithm, passwordIterations);

            // keySize counts bits, so the default 256 asks for 32 key bytes. The same password,
            // salt, hash name and iteration count give the same bytes, which is how Decrypt
            // rebuilds the key.
            byte[] keyBytes = derivedPassword.GetBytes(keySize / 8);

            RijndaelManaged symmetricKey = new RijndaelManaged();

            // Only the mode is set here. Padding stays at the class default, PKCS7, which the
            // reading side strips.
            symmetricKey.Mode = CipherMode.CBC;

            byte[] cipherTextBytes = null;

            using (ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, initialVectorBytes))
            {
                using (MemoryStream memStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memStream, encryptor, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                        // FlushFinalBlock writes the last, padded block into memStream, so it has
                        // to come before ToArray or that block is missing.
                        cryptoStream.FlushFinalBlock();
                        cipherTextBytes = memStream.ToArray();
                    }
                }
            }

            symmetricKey.Clear();

            return Convert.ToBase64String(cipherTextBytes);
        }

        /// <summary>
        /// Decrypt string via AES algorithm
        /// </summary>
        /// <param name="cipherText">Encrypted text</param>
        /// <param name="password">Password for AES decryption</param>
        /// <param name="salt">Salt from Encryption</param>
        /// <param name="hashAlgorithm">AES hash str algorithm</param>
        /// <param name="passwordIterations">Password Iterations</param>
        /// <param name="initialVector">Initial Vector</param>
        /// <param name="keySize">AES Key Size</param>
        /// <returns>Returns decrypted string</returns>

        static public string Decrypt(string cipherText,
                                            string password,
                                            string salt = "SALT_PLACEHOLDER",
                                            string hashAlgorithm = "SHA1",
                                            int passwordIterations = 2,
                                            string initialVector = "IV_PLACEHOLDER16",
                                            int keySize = 256)
        {
            if (string.IsNullOrEmpty(cipherText))
                return "";

            byte[] initialVectorBytes = Encoding.ASCII.GetBytes(initialVector);

            byte[] saltValueBytes = Encoding.ASCII.GetBytes(salt);

            // Unlike DecryptEcb, spaces are not mapped back to '+' here, so the Base64 must arrive
            // unchanged.
            byte[] cipherTextBytes = Convert.FromBase64String(cipherText);

            PasswordDeriveBytes derivedPassword =
            new PasswordDeriveBytes(password,
            saltValueBytes, hashAlgorithm, passwordIterations);

            // Every optional argument must match the Encrypt call, because any difference changes
            // keyBytes or the IV.
            byte[] keyBytes = derivedPassword.GetBytes(keySize / 8);

            RijndaelManaged symmetricKey = new RijndaelManaged();

            symmetricKey.Mode = CipherMode.CBC;

            // Padding only lengthens data, so a buffer the size of the ciphertext can hold the
            // plaintext. A 20-byte text gives 32 cipher bytes, and only the count Read reports
            // goes into the string.
            byte[] plainTextBytes = new byte[cipherTextBytes.Length];
            int decryptedByteCount = 0;

            using (ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, initialVectorBytes))
            {
                using (MemoryStream memStream = new MemoryStream(cipherTextBytes))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memStream, decryptor, CryptoStreamMode.Read))
                    {
                        decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
                    }
                }
            }

            symmetricKey.Clear();

            return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
        }


    }
}
