using System;
using System.Linq;
using CByte = System.Byte;
using CHResult = System.UInt32;
using CString = System.String;
namespace DradaFen
{
	/// <summary>
	/// Special values used by several libraries
	/// </summary>
	public static class SybenorSystem
	{
		/// <summary>
		/// Special values used by several libraries
		/// </summary>
		public static class Priority
		{
			/// <summary>
			/// Priority 'time critical'
			/// </summary>
			public const CByte SYS_Priority_TimeCritical = 16;

			/// <summary>
			/// Priority 'highest'
			/// </summary>
			public const CByte SYS_Priority_Highest = 10;

			/// <summary>
			/// Priority 'above normal'
			/// </summary>
			public const CByte SYS_Priority_AboveNormal = 9;

			/// <summary>
			/// Priority 'normal'
			/// </summary>
			public const CByte SYS_Priority_Normal = 8;

			/// <summary>
			/// Priority 'below normal'
			/// </summary>
			public const CByte SYS_Priority_BelowNormal = 7;

			/// <summary>
			/// Priority 'lowest'
			/// </summary>
			public const CByte SYS_Priority_Lowest = 6;

			/// <summary>
			/// Priority 'idle'
			/// </summary>
			public const CByte SYS_Priority_Idle = 0;
		}

		/// <summary>
		/// Special values used by several libraries
		/// </summary>
		public static class Status
		{
			/// <summary>
			/// Status 'OK'
			/// </summary>
			public const CByte SYS_Status_OK = 0;

			/// <summary>
			/// Status 'not ready'
			/// </summary>
			public const CByte SYS_Status_NotReady = 1;

			/// <summary>
			/// Status 'failed'
			/// </summary>
			public const CByte SYS_Status_Error = 2;

			/// <summary>
			/// Status 'unknown'
			/// </summary>
			public const CByte SYS_Status_Unknown = 3;

			/// <summary>
			/// Status 'request was cancelled' (callback return type)
			/// </summary>
			public const CByte SYS_Status_Cancel = 4;

			/// <summary>
			/// Status 'operation was cancelled' (callback return type)
			/// </summary>
			public const CByte SYS_Status_Break = 5;
		}

		/// <summary>
		/// Special values used by several libraries
		/// </summary>
		public static class VoltageClass
		{
			/// <summary>
			/// Voltage type 'low' (less than 110 kV)
			/// </summary>
			public const CByte SYS_VoltageClass_LOW = 0;

			/// <summary>
			/// Voltage type '110 kV'
			/// </summary>
			public const CByte SYS_VoltageClass_110 = 1;

			/// <summary>
			/// Voltage type '220 kV'
			/// </summary>
			public const CByte SYS_VoltageClass_220 = 2;

			/// <summary>
			/// Voltage type '330 kV'
			/// </summary>
			public const CByte SYS_VoltageClass_330 = 3;

			/// <summary>
			/// Voltage type '500 kV'
			/// </summary>
			public const CByte SYS_VoltageClass_500 = 5;

			/// <summary>
			/// Voltage type '750 kV'
			/// </summary>
			public const CByte SYS_VoltageClass_750 = 7;
		}

		/// <summary>
		/// Special values used by DAS_AddEntryPoint()
		/// </summary>
		public const CByte SYS_ENTRYPOINT = 2;

		/// <summary>
		/// Special values used by DAS_AddEntryPoint()
		/// </summary>
		public const CByte SYS_CHECKCHANNEL = 3;

		/// <summary>
		/// Alarm class
		/// </summary>
		public static class AlarmClass
		{
			/// <summary>
			/// Alarm type 'information'
			/// </summary>
			public const CByte SYS_AC_Info = 1;

			/// <summary>
			/// Alarm type 'warning'
			/// </summary>
			public const CByte SYS_AC_Warning = 2;

			/// <summary>
			/// Alarm type 'error'
			/// </summary>
			public const CByte SYS_AC_Error = 3;
		}

		/// <summary>
		/// Event class
		/// </summary>
		public static class EventClass
		{
			/// <summary>
			/// Event type 'change of discrete input'
			/// </summary>
			public const CByte SYS_EC_Discrete = 1;

			/// <summary>
			/// Event type 'discrete input caused oscillographic recording'
			/// </summary>
			public const CByte SYS_EC_Discrete_StartOsc = 2;

			/// <summary>
			/// Event type 'device shutdown'
			/// </summary>
			public const CByte SYS_EC_Internal_Shutdown = 65;

			/// <summary>
			/// Event type 'critical error'
			/// </summary>
			public const CByte SYS_EC_Internal_Errors = 66;

			/// <summary>
			/// Event type 'overflow'
			/// </summary>
			public const CByte SYS_EC_Internal_Overflow = 67;

			/// <summary>
			/// Event type 'writing to non-volatile storage'
			/// </summary>
			public const CByte SYS_EC_Internal_Writing = 68;

			/// <summary>
			/// Event type 'communication block'
			/// </summary>
			public const CByte SYS_EC_Internal_CB = 69;

			/// <summary>
			/// Event type 'signalling'
			/// </summary>
			public const CByte SYS_EC_Internal_Signalling = 70;

			/// <summary>
			/// Event type 'resetting'
			/// </summary>
			public const CByte SYS_EC_Internal_Resetting = 71;

			/// <summary>
			/// Event type 'other reason'
			/// </summary>
			public const CByte SYS_EC_Internal_Other = 72;
		}

		/// <summary>
		/// Event type
		/// </summary>
		public static class EventType
		{
			/// <summary>
			/// Event type 'on'
			/// </summary>
			public const CByte SYS_ET_On = 1;

			/// <summary>
			/// Event type 'off'
			/// </summary>
			public const CByte SYS_ET_Off = 2;

			/// <summary>
			/// Event type 'single'
			/// </summary>
			public const CByte SYS_ET_Single = 3;
		}

		/// <summary>
		/// Values reserved for errors
		/// </summary>
		public static class ErrorCode
		{
			/// <summary>
			/// Error: the library was not loaded
			/// </summary>
			public const CHResult E_LIBRARY_NOT_LOADED = 0x8007007E;

			/// <summary>
			/// Error: can not open communication port
			/// </summary>
			public const CHResult E_COMM_OPEN = 0xC000A3F9;

			/// <summary>
			/// Error: port with such number does not exist
			/// </summary>
			public const CHResult E_COMM_NOTEXISTS = 0xC000A3FB;

			/// <summary>
			/// Communication port was opened by another application
			/// </summary>
			public const CHResult
				E_COMM_INUSE = 0x8000A3FC;

			/// <summary>
			/// Error: can not open network
			/// </summary>
			public const CHResult E_NETWORK_FAILED = 0xC000A3FD;

			/// <summary>
			/// Network was opened by another application
			/// </summary>
			public const CHResult
				E_NETWORK_INUSE = 0x8000A3FE;

			/// <summary>
			/// DAS is already in use
			/// </summary>
			public const CHResult
				E_DASYSTEM_ALREADYINUSE = 0x8000A400;

			/// <summary>
			/// Error: image was not loaded
			/// </summary>
			public const CHResult
				E_IMAGE_FAILEDTOLOAD = 0x8000A401;

			//
			// Disk configuration reading or creating error
			//

			/// <summary>
			/// Configuration not found on disk
			/// </summary>
			public const CHResult E_CFG_NOTFOUND = 0xC000A500;

			/// <summary>
			/// Configuration on disk has wrong type
			/// </summary>
			public const CHResult E_CFG_TYPEMISMATCH = 0xC000A501;

			/// <summary>
			/// Configuration on disk has wrong version
			/// </summary>
			public const CHResult E_CFG_VERSIONMISMATCH = 0xC000A502;

			/// <summary>
			/// Configuration on disk has wrong date of creation
			/// </summary>
			public const CHResult E_CFG_CREATEDATEMISMATCH = 0xC000A503;

			/// <summary>
			/// Configuration on disk has wrong number
			/// </summary>
			public const CHResult E_CFG_NUMBERMISMATCH = 0xC000A504;

			/// <summary>
			/// Configuration on disk is incorrect
			/// </summary>
			public const CHResult E_CFG_INCORRECT = 0xC000A505;

			/// <summary>
			/// Configuration file was not saved on disk
			/// </summary>
			public const CHResult E_CFG_FAILEDTOCREATE = 0xC000A506;

			/// <summary>
			/// Failed to read configuration file from disk
			/// </summary>
			public const CHResult E_CFG_FAILEDTOREAD = 0xC000A507;

			//
			// Device access errors
			//

			/// <summary>
			/// Configuration modification is possible
			/// </summary>
			public const CHResult
				E_CFG_MODIFICATIONPOSSIBLE = 0x4000A508;

			/// <summary>
			/// Device is uncertain
			/// </summary>
			public const CHResult E_DEVICE_UNCERTAIN = 0xC000A580;

			/// <summary>
			/// Periodical search for device is in progress
			/// </summary>
			public const CHResult E_DEVICE_FINDING = 0x8000A581;

			/// <summary>
			/// Device is occupied by another application
			/// </summary>
			public const CHResult E_DEVICE_INUSE = 0x8000A582;

			/// <summary>
			/// Timeout during current communication with device
			/// </summary>
			public const CHResult E_DEVICE_TIMEOUT = 0x8000A583;

			/// <summary>
			/// Device is busy
			/// </summary>
			public const CHResult E_DEVICE_BUSY = 0x8000A584;

			/// <summary>
			/// Device rejected command
			/// </summary>
			public const CHResult E_DEVICE_NACK = 0x8000A585;

			/// <summary>
			/// Device returned incorrect data
			/// </summary>
			public const CHResult
				E_DEVICE_WRONGANSWER = 0x8000A586;

			/// <summary>
			/// Device requires a password
			/// </summary>
			public const CHResult E_DEVICE_NOPASSWORD = 0x8000A587;

			/// <summary>
			/// Device does not accept the password
			/// </summary>
			public const CHResult
				E_DEVICE_WRONGPASSWORD = 0x8000A588;

			/// <summary>
			/// Device is not in testing mode
			/// </summary>
			public const CHResult
				E_DEVICE_NOTTESTINGMODE = 0x8000A589;

			/// <summary>
			/// Device rejected the value as incorrect
			/// </summary>
			public const CHResult
				E_DEVICE_INCORRECTVALUE = 0x8000A58A;

			/// <summary>
			/// Device check time expired
			/// </summary>
			public const CHResult E_DEVICE_CHECKTIMEEXPIRED = 0x4000A58B;

			/// <summary>
			/// Device is not registered
			/// </summary>
			public const CHResult
				E_DEVICE_NOTREGISTERED = 0x8000A58C;

			//
			// Custom
			//

			/// <summary>
			/// Request was cancelled
			/// </summary>
			public const CHResult E_REQUEST_CANCELLED = 0x4000A5E0;

			/// <summary>
			/// Some operation was cancelled by temporary callback procedure
			/// </summary>
			public const CHResult E_OPERATION_CANCELLED = 0x4000A5E1;
		}

		/// <summary>
		/// Special values for device event parameters
		/// </summary>
		public static class TagType
		{
			/// <summary>
			/// Native type '<c>CBool</c> = <c>Boolean</c>/'BYTE''
			/// </summary>
			public const CByte SYS_TT_Boolean = 1;

			/// <summary>
			/// Native type '<c>Int32</c> = <c>int</c>/'int''
			/// </summary>
			public const CByte SYS_TT_Integer = 2;

			/// <summary>
			/// Native type 'dword enumerated constant'
			/// </summary>
			public const CByte SYS_TT_Map = 3;

			/// <summary>
			/// Native type '<c>CDateTime</c> = <c>Double</c>/'double''
			/// </summary>
			public const CByte SYS_TT_DateTime = 4;

			/// <summary>
			/// Native type '<c>CDouble</c> = <c>Double</c>/'double''
			/// </summary>
			public const CByte SYS_TT_Real = 5;

			/// <summary>
			/// Native type 'double[2]'
			/// </summary>
			public const CByte SYS_TT_Real2 = 6;

			/// <summary>
			/// Native type 'complex number'
			/// </summary>
			public const CByte SYS_TT_Complex = 7;

			/// <summary>
			/// Native type 'array of complex numbers'
			/// </summary>
			public const CByte SYS_TT_Complex2 = 8;

			/// <summary>
			/// Native type '<c>CStringANSI</c> = <c>AnsiString</c> =
			/// <c>string</c>/'char_array*''
			/// </summary>
			public const CByte SYS_TT_AnsiString = 9;

			/// <summary>
			/// Native type '<c>CStringUNI</c> = <c>String</c> = <c>widechar
			/// array</c>/'wchar_t_array*''
			/// </summary>
			public const CByte SYS_TT_UnicodeString = 10;

			/// <summary>
			/// Native type 'user-defined set of BOOLEAN values' (according to
			/// the value mapping this type can be replaced with 'Map')
			/// </summary>
			public const CByte SYS_TT_Set = 11;
		}

		/// <summary>
		/// Special values for device event classification
		/// </summary>
		public static class TagClass
		{
			/// <summary>
			/// Undefined or special type
			/// </summary>
			public const CByte SYS_TC_Undefined = 0;

			/// <summary>
			/// Current date
			/// </summary>
			public const CByte SYS_TC_CurrentDate = 1;

			/// <summary>
			/// Current value, other or irregular type
			/// </summary>
			public const CByte
				SYS_TC_CurrentValue_Other = 0x4F /* 79 */;

			/// <summary>
			/// Current value, analog type
			/// </summary>
			public const CByte
				SYS_TC_CurrentValue_Analog = 0x50 /* 80 */;

			/// <summary>
			/// Current value, discrete type
			/// </summary>
			public const CByte
				SYS_TC_CurrentValue_Discr = 0x60 /* 96 */;

			/// <summary>
			/// Settings, other or irregular type
			/// </summary>
			public const CByte
				SYS_TC_Setting_Other = 0x80 /* 128 */;

			/// <summary>
			/// Settings, vector
			/// </summary>
			public const CByte
				SYS_TC_Setting_BasicVector = 0x81 /* 129 */;

			/// <summary>
			/// Settings, checkpoint
			/// </summary>
			public const CByte
				SYS_TC_Setting_CheckPoint = 0x82 /* 130 */;

			/// <summary>
			/// Settings, testing mode
			/// </summary>
			public const CByte
				SYS_TC_Setting_TestingMode = 0x83 /* 131 */;

			/// <summary>
			/// Settings, forced relay
			/// </summary>
			public const CByte
				SYS_TC_Setting_TestingRelay = 0x84 /* 132 */;

			/// <summary>
			/// Settings, active group
			/// </summary>
			public const CByte
				SYS_TC_Setting_ActiveGroup = 0x85 /* 133 */;

			/// <summary>
			/// Settings, current group
			/// </summary>
			public const CByte
				SYS_TC_Setting_CurrentGroup = 0x86 /* 134 */;

			/// <summary>
			/// Settings, control key
			/// </summary>
			public const CByte
				SYS_TC_Setting_ControlKey = 0x87 /* 135 */;

			/// <summary>
			/// Settings, oscillographic recorder, other or
			/// irregular type
			/// </summary>
			public const CByte SYS_TC_Setting_Osc = 0x90 /* 144 */;

			/// <summary>
			/// Settings, oscillographic recorder, sampling rate
			/// </summary>
			public const CByte
				SYS_TC_Setting_Osc_DS = 0x92 /* 146 */;

			/// <summary>
			/// Settings, oscillographic recorder, analog channel
			/// </summary>
			public const CByte
				SYS_TC_Setting_Osc_AC = 0x93 /* 147 */;

			/// <summary>
			/// Settings, register TTL input/relay
			/// </summary>
			public const CByte
				SYS_TC_Setting_Reg_TTL1 = 0x94 /* 148 */;

			/// <summary>
			/// Settings, register TTL output
			/// </summary>
			public const CByte
				SYS_TC_Setting_Reg_TTL2 = 0x95 /* 149 */;

			/// <summary>
			/// Settings, register indicator
			/// </summary>
			public const CByte
				SYS_TC_Setting_Reg_LCD = 0x96 /* 150 */;

			/// <summary>
			/// Settings, general interrogation
			/// </summary>
			public const CByte
				SYS_TC_Setting_GI = 0x97 /* 151 */;

			/// <summary>
			/// Settings, start of oscillographic recorder from
			/// discrete 0 to 1
			/// </summary>
			public const CByte
				SYS_TC_Setting_StartOsc_01 = 0x98 /* 152 */;

			/// <summary>
			/// Settings, start of oscillographic recorder from
			/// discrete 1 to 0
			/// </summary>
			public const CByte
				SYS_TC_Setting_StartOsc_10 = 0x99 /* 153 */;

			/// <summary>
			/// Settings, register COM1
			/// </summary>
			public const CByte
				SYS_TC_Setting_Reg_COM1 = 0x9A /* 154 */;

			/// <summary>
			/// Settings, register COM2
			/// </summary>
			public const CByte
				SYS_TC_Setting_Reg_COM2 = 0x9B /* 155 */;

			/// <summary>
			/// Settings, register COM3
			/// </summary>
			public const CByte
				SYS_TC_Setting_Reg_COM3 = 0x9C /* 156 */;

			/// <summary>
			/// Settings, register Ethernet
			/// </summary>
			public const CByte
				SYS_TC_Setting_Reg_Ethernet = 0x9D /* 157 */;

			/// <summary>
			/// Setting, digital protocol
			/// </summary>
			public const CByte
				SYS_TC_Setting_Pr = 0xA0 /* 160 */;

			/// <summary>
			/// Settings, digital protocol signaling delay
			/// </summary>
			public const CByte
				SYS_TC_Setting_KT = 0xA1 /* 161 */;

			/// <summary>
			/// Settings, assignment of relay outputs
			/// </summary>
			public const CByte
				SYS_TC_Setting_AssignmentRelay = 0xA2 /* 162 */;

			/// <summary>
			/// Settings, assignment of indicators
			/// </summary>
			public const CByte
				SYS_TC_Setting_AssignmentAlarm = 0xA3 /* 163 */;

			/// <summary>
			/// Settings, assignment of discrete inputs
			/// </summary>
			public const CByte
				SYS_TC_Setting_AssignmentInput = 0xA4 /* 164 */;

			/// <summary>
			/// Setting, measurements
			/// </summary>
			public const CByte
				SYS_TC_Setting_Measurement = 0xA5 /* 165 */;

			/// <summary>
			/// Settings, GOOSE receipt
			/// </summary>
			public const CByte
				SYS_TC_Setting_GOOSE_Input = 0xA6 /* 166 */;

			/// <summary>
			/// Settings, GOOSE signal
			/// </summary>
			public const CByte
				SYS_TC_Setting_GOOSE_Output = 0xA7 /* 167 */;

			/// <summary>
			/// Settings, two-pole
			/// </summary>
			public const CByte
				SYS_TC_Setting_Link = 0xAF /* 175 */;

			/// <summary>
			/// Device settings, other or irregular type
			/// </summary>
			public const CByte
				SYS_TC_Setting_Adj = 0xB0 /* 176 */;

			/// <summary>
			/// Device settings, nominal current
			/// </summary>
			public const CByte
				SYS_TC_Setting_NominalCurrent = 0xB1 /* 177 */;

			/// <summary>
			/// Device settings, turning device ON vector A
			/// </summary>
			public const CByte
				SYS_TC_Setting_TurningVector_1 = 0xB2 /* 178 */;

			/// <summary>
			/// Device settings, modification
			/// </summary>
			public const CByte
				SYS_TC_Setting_Modification = 0xB3 /* 179 */;

			/// <summary>
			/// Alarm (restricted condition)
			/// </summary>
			public const CByte
				SYS_TC_Alarm = 0xC0 /* 192 */;

			/// <summary>
			/// Event recorder, event of discrete signal
			/// </summary>
			public const CByte
				SYS_TC_EventRecorder_Discrete_State = 0xD0 /* 208 */;

			/// <summary>
			/// Event recorder, event of discrete signal that
			/// caused oscillographic recording
			/// </summary>
			public const CByte
				SYS_TC_EventRecorder_Discrete_Item = 0xD1; /* 209 */
			
			/// <summary>
			/// Event recorder, internal event state
			/// </summary>
			public const CByte
				SYS_TC_EventRecorder_Internal_State = 0xD2 /* 210 */;

			/// <summary>
			/// Event recorder, internal event item
			/// </summary>
			public const CByte
				SYS_TC_EventRecorder_Internal_Item = 0xD3 /* 211 */;
		}
	}
}
