/*
 * Holds the crash-report mail settings (sender, user name, SMTP host, port, password and
 * screenshot flags) as one node in the shared settings provider. The provider reads and writes the
 * GlobalSettings properties under a "CrashReport" element. Only the password gets its own handling
 * here. On write it is emitted only when SavePassword is set, and it is transformed by
 * CryptoSupport.Salt with a key built from the current Windows user's SID. On read, the same key
 * is rebuilt and CryptoSupport.Unsalt turns the text back into a read-only SecureString.
 */
using CalvaZa.Tools.SettingsProvider;

using System;
using System.Security;
using System.Xml;
using System.Security.Principal;
using System.Reflection;
using CalvaZa.Tools;

namespace DranoVan.Tools
{
    /// <summary> Class for crash report settings </summary>
    public sealed class CrashReportSettingsProviderNode : SettingsProviderNode
    {
        #region Fields

        private static CrashReportSettingsProviderNode _instance = null;

        /// <summary>
        /// Stays at 25 until the settings file supplies a Port value.
        /// </summary>
        private int _port = 25;
        private bool _include_screenshot = true;

        #endregion

        #region Properties

        /// <summary>
        /// The first access creates the node and registers it. Objects made with the public
        /// constructor are not registered.
        /// </summary>
        public static CrashReportSettingsProviderNode Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CrashReportSettingsProviderNode();
                    // Registered so that the settings file fills it and keeps its changes.
                    SettingsProvider.Instance.AddSettingsNode(_instance);
                }
                return _instance;
            }
        }

        [GlobalSettings]
        public string FromEmail { get; set; }

        [GlobalSettings]
        public string UserName { get; set; }

        [GlobalSettings]
        public string SmtpHost { get; set; }

        [GlobalSettings]
        public int Port { get { return _port; } set { _port = value; } }

        [GlobalSettings]
        public SecureString Password { get; set; }

        [GlobalSettings]
        public bool SavePassword { get; set; }

        [GlobalSettings]
        public bool IncludeScreenshot { get { return _include_screenshot; } set { _include_screenshot = value; } }

        [GlobalSettings]
        public bool IncludeViseoScreenshot { get; set; }

        #endregion

        #region Methods

        #region base

        public CrashReportSettingsProviderNode()
            : base() { }

        public override string GetTagName()
        {
            return "CrashReport";
        }

        #endregion

        protected override void ParseXmlElement(XmlReader reader)
        {
            // Names are lowered before matching, so the "Password" element written by
            // WriteProperty reaches the "password" case.
            switch (reader.Name.ToLower())
            {
                case "password":
                {
                    // An empty Password element, written when SavePassword is on but Password was
                    // null, clears the value. Read moves past it, as ReadElementContentAsString
                    // does in the other branch.
                    if (reader.IsEmptyElement)
                    {
                        Password = null;
                        reader.Read();
                    }
                    else
                    {
                        try
                        {
                            string passw = reader.ReadElementContentAsString();
                            if (!string.IsNullOrEmpty(passw))
                            {
                                string username = null;
                                // The key must be built exactly as in WriteProperty: the SID
                                // string salted with the same constant, or the constant alone when
                                // there is no SID.
                                using (WindowsIdentity ntuser = WindowsIdentity.GetCurrent())
                                {
                                    username = ntuser.User.Value;
                                }
                                if (string.IsNullOrEmpty(username))
                                    Password = ConvertToSecureString(CryptoSupport.Unsalt(passw, "1.z8Iz9{-0"));
                                else
                                    Password = ConvertToSecureString(CryptoSupport.Unsalt(passw, CryptoSupport.Salt(username, "1.z8Iz9{-0")));
                            }
                            else
                            {
                                Password = null;
                            }
                        }
                        catch
                        {
                            // Any failure in reading or unsalting leaves Password null instead of
                            // stopping the rest of the load.
                            Password = null;
                        }
                    }
                }
                break;
                default:
                {
                    base.ParseXmlElement(reader);
                }
                break;
            }
        }

        protected override void WriteProperty(XmlWriter writer, PropertyInfo prop)
        {
            if (prop.Name == "Password")
            {
                // With SavePassword off, no Password element is written at all, so a later load
                // finds nothing and leaves Password unset.
                if (SavePassword)
                {
                    writer.WriteStartElement(prop.Name);
                    object obj = prop.GetValue(this, null);
                    if (obj != null)
                    {
                        string username = null;
                        using (WindowsIdentity ntuser = WindowsIdentity.GetCurrent())
                        {
                            username = ntuser.User.Value;
                        }
                        if (string.IsNullOrEmpty(username))
                            writer.WriteValue(CryptoSupport.Salt(new System.Net.NetworkCredential("", (SecureString)obj).Password, "1.z8Iz9{-0"));
                        else
                            writer.WriteValue(CryptoSupport.Salt(new System.Net.NetworkCredential("", (SecureString)obj).Password, CryptoSupport.Salt(username, "1.z8Iz9{-0")));
                    }
                    writer.WriteEndElement();
                }
            }
            else
                base.WriteProperty(writer, prop);
        }

        #region private

        /// <summary>
        /// Copies the characters one by one, then makes the result read-only, so any later
        /// AppendChar throws InvalidOperationException.
        /// </summary>
        private static SecureString ConvertToSecureString(string password)
        {
            if (password == null)
                throw new ArgumentNullException("password");

            var securePassword = new SecureString();

            foreach (char c in password)
                securePassword.AppendChar(c);

            securePassword.MakeReadOnly();
            return securePassword;
        }

        #endregion

        #endregion
    }
}
