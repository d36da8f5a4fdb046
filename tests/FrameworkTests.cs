using System;
using CalvaZa.Tools;
using Xunit;

namespace Tests
{
    public class FrameworkTests
    {
        // CrashReportSettingsProviderNode keys the stored SMTP password by the Windows user's SID,
        // or by the fixed key when the SID is empty. Mono has no WindowsIdentity.User, so the
        // node itself cannot run here; this follows its two key forms through CryptoSupport.
        [Fact]
        public void CrashReportPasswordIsUnsaltedOnlyWithTheKeyItWasSaltedWith()
        {
            const string fixedKey = "1.z8Iz9{-0";
            string userKey = CryptoSupport.Salt("S-1-5-21-1004336348-1177238915-682003330-512", fixedKey);

            foreach (string key in new[] { userKey, fixedKey })
            {
                string stored = CryptoSupport.Salt("smtp pass 1", key);
                Assert.NotEqual("smtp pass 1", stored);
                Assert.Equal("smtp pass 1", CryptoSupport.Unsalt(stored, key));
            }

            // Salted with another key, the text does not come back.
            string written = CryptoSupport.Salt("smtp pass 1", "<ENCRYPTION_KEY>");
            string read;
            try { read = CryptoSupport.Unsalt(written, fixedKey); }
            catch (System.Security.Cryptography.CryptographicException) { read = null; }
            Assert.NotEqual("smtp pass 1", read);
        }
    }
}
