using System;
using System.Runtime.InteropServices;

using CBool = System.Boolean;
using CByte = System.Byte;
using CDateTime = System.Double;
using CDouble = System.Double;
using CHResult = System.UInt32;
using CInt16 = System.Int16;
using CInt32 = System.Int32;
using CUInt32 = System.UInt32;
using CNumber12 = System.UInt16;
using CNumber16 = System.UInt16;
using CULong = System.UInt64;
using CString = System.String;
using CWord = System.UInt16;

namespace DradaFen
{
	/// <summary>
	/// Field order, the alias types and 4-byte packing fix the layout when this struct is
	/// marshalled, so fields must not be reordered or retyped. CreationDateTime is a double through
	/// the CDateTime alias, and the bool Ethernet marshals as a 4-byte BOOL by default.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct ConnectInfo
	{
		/// <summary>
		/// Last selected COM port (e.g. "COM1")
		/// </summary>
		public CString ComPort;

		/// <summary>
		/// Last selected baud rate
		/// </summary>
		public CUInt32 BaudRate;

		/// <summary>
		/// Last selected address
		/// </summary>
		public CWord Address;

		/// <summary>
		/// Last selected creation date and time
		/// </summary>
		public CDateTime CreationDateTime;

		/// <summary>
		/// Last selected device type
		/// </summary>
		public CString DeviceType;

		/// <summary>
		/// Last selected device number
		/// </summary>
		public CNumber12 Number;

		/// <summary>
		/// Last selected device version
		/// </summary>
		public CString Version;

		/// <summary>
		/// <para>Last 'Ethernet' flag:</para>
		/// <para>FALSE = serial communication,</para>
		/// <para>TRUE = Ethernet communication.</para>
		/// </summary>
		public CBool Ethernet;

		/// <summary>
		/// Last IP address
		/// </summary>
		public CString IP;

		/// <summary>
		/// Last IP port
		/// </summary>
		public CInt32 Port;
	}
}
