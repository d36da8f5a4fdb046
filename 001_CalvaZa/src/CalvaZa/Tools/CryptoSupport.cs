namespace CalvaZa.Tools
{
    /// <summary>
    /// Salts a text with a key for storing it in the settings, and takes the salt off again. The
    /// cipher is AesText's AES-ECB with the key padded to 24 bytes; the salted text is Base64.
    /// </summary>
    public static class CryptoSupport
    {
        public static string Salt(string text, string key)
        {
            return AesText.EncryptEcb(text, key);
        }

        /// <summary>
        /// Throws when the text was salted with another key.
        /// </summary>
        public static string Unsalt(string saltedText, string key)
        {
            return AesText.DecryptEcb(saltedText, key);
        }
    }
}
