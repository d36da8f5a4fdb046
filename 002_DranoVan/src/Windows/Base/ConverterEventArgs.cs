/*
 * Carries the inputs of one converter call (value, target type, parameter and culture), fixed at
 * construction. It also carries a result slot, ConvertedValue, for whoever handles the event to
 * fill in.
 */
using System;
using System.Globalization;

namespace DranoVan.Windows.Base
{
	public class ConverterEventArgs : EventArgs {
		#region Properties
		#region ConvertedValue
		/// <summary>
		/// ConvertedValue is the only property with a public setter, and it stays null until
		/// someone assigns it.
		/// </summary>
		public object ConvertedValue { get; set; }
		#endregion
		#region Value
		public object Value { get; private set; }
		#endregion
		#region TargetType
		public Type TargetType { get; private set; }
		#endregion
		#region Parameter
		public object Parameter { get; private set; }
		#endregion
		#region Culture
		public CultureInfo Culture { get; private set; }
		#endregion
		#endregion
		#region Constructors
		public ConverterEventArgs(object value, Type targetType, object parameter, CultureInfo culture) {
			TargetType = targetType;
			Parameter = parameter;
			Culture = culture;
			Value = value;
		}
		#endregion
	}
}
