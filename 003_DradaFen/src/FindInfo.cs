using System;
using System.Linq;
using System.Runtime.InteropServices;

using CBool = System.Boolean;
using CInt32 = System.Int32;
using CUInt32 = System.UInt32;
using CString = System.String;
using CWord = System.UInt16;

namespace DradaFen
{
	/// <summary>
	/// Information for the first search of device
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct FindInfo
	{
		/// <summary>
		/// COM port to search on (e.g. "COM1")
		/// </summary>
		public CString ComPort;

		/// <summary>
		/// Last selected baud rate.
		/// </summary>
		public CUInt32 BaudRate;

		/// <summary>
		/// <para>
		/// The lower bound of address range.
		/// </para>
		/// <para>
		/// Address number must be from 0 to 65535. The first found device is returned.
		/// </para>
		/// </summary>
		public CWord BeginAddress;

		/// <summary>
		/// The upper bound of address range.
		/// </summary>
		public CWord EndAddress;

		/// <summary>
		/// <para>
		/// 'Ethernet' flag.
		/// </para>
		/// FALSE (or non-TRUE) = serial
		/// communication.
		/// <para>
		/// TRUE = Ethernet communication.
		/// </para>
		/// </summary>
		public CBool Ethernet;

		/// <summary>
		/// <para>
		/// Last selected IP address.
		/// </para>
		/// <para>
		/// The first found device is returned.
		/// </para>
		/// </summary>
		public CString IP;

		/// <summary>
		/// Last selected IP port
		/// </summary>
		public CInt32 Port;
	}
}
