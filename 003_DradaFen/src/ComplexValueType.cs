namespace DradaFen
{
	/// <summary>
	/// ComplexValueType picks the real, imaginary, module or angle part. These consts are compiled
	/// into callers, so renumbering needs a rebuild.
	/// </summary>
	public static class SybenorHighSystem
	{
		/// <summary>
		/// Values
		/// </summary>
		public static class ComplexValueType
		{
			/// <summary>
			/// Real part
			/// </summary>
			public const byte HS_CVT_Real = 0;

			/// <summary>
			/// Imaginary part
			/// </summary>
			public const byte HS_CVT_Imaginary = 1;

			/// <summary>
			/// Module
			/// </summary>
			public const byte HS_CVT_Module = 2;

			/// <summary>
			/// Angle
			/// </summary>
			public const byte HS_CVT_Angle = 3;
		}
	}

}
