/*
 * Verifies module signatures by reading the signed message embedded in a file through
 * CryptQueryObject, decoding it into SignerInfo objects and requiring a counter-signature
 * timestamp. A module passes when it, CalvaZa.dll and RetDriver.dll from the application base
 * directory all carry such a timestamp, both DLLs have a signer whose serial number is in the
 * hardcoded list, and the module shares a signer serial with CalvaZa.dll. The assembly overload
 * runs that check on RetMainProject.exe, then stores a plugin UID in static state.
 */
using System;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using CalvaZa.Log;
using System.Security;
using System.ComponentModel;
using System.Linq;
using CalvaZa.Programms;
using System.ComponentModel.Composition;
using System.Reflection;
using System.IO;

namespace CalvaZa.Tools
{
	internal static class SignTool
	{
		/// <summary>
		/// Holds one accepted certificate identity as read-only secure strings; the checks below
		/// compare only SerialNumber.
		/// </summary>
		private class SetificateID
		{
			internal SecureString SerialNumber { get; private set; }
			internal SecureString Issuer { get; private set; }
			internal SecureString Subject { get; private set; }

			internal SetificateID(SecureString serialNumber, SecureString issuer, SecureString subject)
			{
				SerialNumber = serialNumber;
				Issuer = issuer;
				Subject = subject;
			}
		}

		/// <summary>
		/// Set by IsSignModule(Assembly); each plugin type with exactly one ProgrammUID entry
		/// overwrites it, so the last such type wins.
		/// </summary>
		private static SecureString _programm_uid = null;
		/// <summary>
		/// Built during static initialization through ConvertToSecureString, which throws on null,
		/// so every entry here must be a non-null literal.
		/// </summary>
		private static readonly SetificateID[] _valid_certificates = new SetificateID[] {
			new SetificateID(ConvertToSecureString("5F5A06A7374A1B0B8DD3B08620FB7E8F"),
				   ConvertToSecureString("CN=Symantec Class 3 SHA256 Code Signing CA, OU=Symantec Trust Network, O=Symantec Corporation, C=US"),
				   ConvertToSecureString("CN=\"OOO \"\"NPP \"\"NORVADEX\"\"\", O=\"OOO \"\"NPP \"\"NORVADEX\"\"\", L=Cheboksary, S=Cheboksary, C=RU"))
		};

		/// <summary>
		/// Получения списка сигнитур для модуля из подписи цифрового документа
		/// </summary>
		/// <param name="fileName">Полный путь к модулю</param>
		internal static SignerInfoCollection GetSignerInfoCollectionOnModule(string fileName)
		{
			// Any failure, including an unsigned or unreadable file, is logged and turned into a
			// null result instead of an exception.
			try
			{
                IntPtr cert_store = IntPtr.Zero;
				IntPtr http_inet_object = IntPtr.Zero;
				IntPtr msg = IntPtr.Zero;

				if (!WinCrypt.CryptQueryObject(WinCrypt.CERT_QUERY_OBJECT_FILE, Marshal.StringToHGlobalUni(fileName),
					WinCrypt.CERT_QUERY_CONTENT_FLAG_ALL, 14, 0, out int msg_type,
					out int cert_encoding_type, out int content_type, ref cert_store, ref http_inet_object, ref msg))
					throw new Win32Exception(Marshal.GetLastWin32Error());

				// The first call passes no buffer to learn the required size; the second call
				// fills a buffer of exactly that size.
				int signer_info_size = 0;
				if (!WinCrypt.CryptMsgGetParam(http_inet_object, 29, 0, IntPtr.Zero, ref signer_info_size))
					throw new Win32Exception(Marshal.GetLastWin32Error());

				byte[] signer_info = new byte[signer_info_size];
				if (!WinCrypt.CryptMsgGetParam(http_inet_object, 29, 0, signer_info, ref signer_info_size))
					throw new Win32Exception(Marshal.GetLastWin32Error());

				// The raw bytes are decoded as PKCS#7 SignedCms so the managed SignerInfo API can
				// inspect signers and attributes.
				var sd = new SignedCms();
				sd.Decode(signer_info);

				return sd.SignerInfos;
			}
			catch (Exception ex)
			{
				Logging.LogWriteException(ex);
				return null;
			}
		}

		/// <summary>
		/// Данные передоставлены из службы TimeStamp
		/// </summary>
		internal static bool IsTimestamped(SignerInfoCollection signerInfos)
		{
			// Null, as returned on read failure, counts as not timestamped.
			if (signerInfos == null) return false;

			// Returns true as soon as any signer has an unsigned counter-signature attribute.
			foreach (SignerInfo signerInfo in signerInfos)
				foreach (CryptographicAttributeObject cao in signerInfo.UnsignedAttributes)
					if (cao.Oid.Value == WinCrypt.szOID_RSA_counterSign)
						return true;
			return false;
		}

		internal static bool IsSignModule(string fileName)
		{
			var signerInfos = GetSignerInfoCollectionOnModule(fileName);
			if (signerInfos == null || !IsTimestamped(signerInfos)) return false;

			// CalvaZa.dll is the reference: its signers that match the hardcoded serials define
			// which certificates the checked module must share.
			var reference_signerInfos = GetSignerInfoCollectionOnModule(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CalvaZa.dll"));
			if (reference_signerInfos == null || !IsTimestamped(reference_signerInfos)) return false;

			// This query is lazy, so it is evaluated again when enumerated on the next line and in
			// the final check.
			var used_certificates = reference_signerInfos.Cast<SignerInfo>()
			.Where(x => Enumerable.Any(_valid_certificates, refeerence =>
				SecureStringEqual(ConvertToSecureString(x.Certificate.SerialNumber), refeerence.SerialNumber)));
			if (!used_certificates.Any()) return false;

			var reference_signerInfos1 = GetSignerInfoCollectionOnModule(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RetDriver.dll"));
			if (reference_signerInfos1 == null || !IsTimestamped(reference_signerInfos1)) return false;

			if (!reference_signerInfos1.Cast<SignerInfo>()
			.Any(x => _valid_certificates.Any(refeerence =>
			SecureStringEqual(ConvertToSecureString(x.Certificate.SerialNumber), refeerence.SerialNumber))))
				return false;

			// Serials are compared as plain strings here, because used_certificates already passed
			// the secure comparison.
			if (!signerInfos.Cast<SignerInfo>()
			.Any(x => used_certificates.Any(refeerence =>
			x.Certificate.SerialNumber.Equals(refeerence.Certificate.SerialNumber))))
				return false;

            return true;
		}

		internal static bool IsSignModule(Assembly assembly)
		{
			bool result = false;
            // The assembly is rejected when it is null or when RetMainProject.exe itself fails the
            // file signature check.
            if (assembly == null || !IsSignModule(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RetMainProject.exe"))) return result;

			var types = assembly.GetTypes()
				.Where(x => typeof(IApplicationPlugin).IsAssignableFrom(x));
			if (types != null && types.Any())
			{
				foreach (var type in types)
				{
					var importAttributes = type.GetCustomAttributes(true).OfType<ExportMetadataAttribute>();
					if (importAttributes.Any())
					{
						var uid = importAttributes.Where(x => x.Name.Equals("ProgrammUID"));

						// A UID is taken only when exactly one ProgrammUID metadata entry exists
						// on the type; zero or duplicates leave the field unchanged.
						if (uid.Any() && !uid.Skip(1).Any())
							_programm_uid = ConvertToSecureString(uid.First().Value.ToString());
					}
				}
			}

			// Once the executable check passes, the result is true whether or not any plugin type
			// or UID was found.
			return true;
		}


		private static SecureString ConvertToSecureString(string password)
		{
			if (password == null)
				throw new ArgumentNullException("password");

			var securePassword = new SecureString();

			foreach (char c in password)
				securePassword.AppendChar(c);

			// Making the string read-only lets the shared instances in _valid_certificates be
			// reused without being altered.
			securePassword.MakeReadOnly();
			return securePassword;
		}

		private static bool SecureStringEqual(SecureString secureString1, SecureString secureString2)
		{
			if (secureString1 == null)
			{
				throw new ArgumentNullException("secureString1");
			}

			if (secureString2 == null)
			{
				throw new ArgumentNullException("secureString2");
			}

			// Differing lengths return false at once, without copying either value out of the
			// secure string.
			if (secureString1.Length != secureString2.Length)
			{
				return false;
			}

			IntPtr bstr1 = IntPtr.Zero;
			IntPtr bstr2 = IntPtr.Zero;

			try
			{
				bstr1 = Marshal.SecureStringToBSTR(secureString1);
				bstr2 = Marshal.SecureStringToBSTR(secureString2);
				string str1 = Marshal.PtrToStringBSTR(bstr1);
				string str2 = Marshal.PtrToStringBSTR(bstr2);

				// The comparison is ordinal, so case differences in serial numbers count as a
				// mismatch.
				return str1.Equals(str2);
			}
			finally
			{
				// ZeroFreeBSTR clears the unmanaged copies before freeing them, even when the
				// comparison throws.
				if (bstr1 != IntPtr.Zero)
				{
					Marshal.ZeroFreeBSTR(bstr1);
				}

				if (bstr2 != IntPtr.Zero)
				{
					Marshal.ZeroFreeBSTR(bstr2);
				}
			}
		}
	}
}
