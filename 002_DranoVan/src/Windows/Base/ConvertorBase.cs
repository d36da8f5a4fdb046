using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace DranoVan.Windows.Base
{
	/// <summary>
	/// Single-value twin of MultiConvertorBase. Convert passes the value through unless
	/// overridden; as a MarkupExtension it can be used inline in a XAML binding.
	/// </summary>
	public abstract class ConvertorBase : MarkupExtension, IValueConverter {
		#region IValueConverter Members
		public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			return value;
		}

		/// <summary>
		/// Throws unless overridden, so TwoWay and OneWayToSource bindings need an override.
		/// </summary>
		public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
		#endregion
		#region MarkupExtension Members
		public override object ProvideValue(IServiceProvider serviceProvider) {
			return this;
		}
		#endregion
	}

	/// <summary>
	/// The non-generic base, typed by its converter. T must be a reference type with a public
	/// parameterless constructor.
	/// </summary>
	public abstract class ConvertorBase<T> : ConvertorBase where T : class, new() {
	}
}
