namespace DradaFen
{
	/// <summary>
	/// Connection state of a device
	/// </summary>
	public enum DeviceStatus
	{
		/// <summary>
		/// Device is disconnected
		/// </summary>
		Disconnected = 0,

		/// <summary>
		/// Device was found
		/// </summary>
		Found = 1,

		/// <summary>
		/// Device activation is in progress
		/// </summary>
		Activating = 2,

		/// <summary>
		/// Device is connected
		/// </summary>
		Connected = 3
	}

	/// <summary>
	/// Special values
	/// </summary>
	public static class SybenorDeviceAccess
	{
		/// <summary>
		/// Special values
		/// </summary>
		public static class State
		{
			/// <summary>
			/// Status is OK
			/// </summary>
			public const byte DA_DS_OK = 0;

			/// <summary>
			/// Device is not connected
			/// </summary>
			public const byte DA_DS_NotConnected = 1;

			/// <summary>
			/// Device activation is in progress
			/// </summary>
			public const byte DA_DS_Activation = 2;

			/// <summary>
			/// Internal error
			/// </summary>
			public const byte DA_DS_Error = 3;

			/// <summary>
			/// Device is present but not active
			/// </summary>
			public const byte DA_DS_NotActive = 4;
		}

		/// <summary>
		/// Special values
		/// </summary>
		public static class AnalogType
		{
			/// <summary>
			/// Parameters are measured in primary values
			/// </summary>
			public const byte DA_AVT_PrimarySecondary = 0;

			/// <summary>
			/// Parameters are measured in relative values
			/// </summary>
			public const byte DA_AVT_AbsoluteRelative = 1;
		}

		/// <summary>
		/// Special values
		/// </summary>
		public static class Id6Mode
		{
			/// <summary>
			/// Earth fault direction calculation is not supported
			/// </summary>
			public const byte DA_ID6_None = 0;

			/// <summary>
			/// Discrete measurements of earth fault direction
			/// calculation.
			/// </summary>
			public const byte DA_ID6_Discrete = 1; // discrete (not time-domain) values only (U and I)
		}
	}
}
