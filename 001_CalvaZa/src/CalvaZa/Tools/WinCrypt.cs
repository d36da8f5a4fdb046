using System;
using System.Runtime.InteropServices;

namespace CalvaZa.Tools
{
    /// <summary>
    /// The crypt32 functions that read the signature of a signed file.
    /// </summary>
    internal static class WinCrypt
    {
        public const int CERT_QUERY_OBJECT_FILE = 0x1;
        public const int CERT_QUERY_CONTENT_FLAG_ALL = 0x3ffe;
        public const string szOID_RSA_counterSign = "1.2.840.113549.1.9.6";

        [DllImport("crypt32.dll", SetLastError = true)]
        public static extern bool CryptQueryObject(int dwObjectType, IntPtr pvObject, int dwExpectedContentTypeFlags,
            int dwExpectedFormatTypeFlags, int dwFlags, out int pdwMsgAndCertEncodingType, out int pdwContentType,
            out int pdwFormatType, ref IntPtr phCertStore, ref IntPtr phMsg, ref IntPtr ppvContext);

        [DllImport("crypt32.dll", SetLastError = true)]
        public static extern bool CryptMsgGetParam(IntPtr hCryptMsg, int dwParamType, int dwIndex, IntPtr pvData, ref int pcbData);

        [DllImport("crypt32.dll", SetLastError = true)]
        public static extern bool CryptMsgGetParam(IntPtr hCryptMsg, int dwParamType, int dwIndex, [In, Out] byte[] pvData, ref int pcbData);
    }
}
