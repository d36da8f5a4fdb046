using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using DranoVan.Windows.Base;

namespace DranoVan.Windows.Converters
{
	/// <summary>
	/// A converter whose conversion can also be called directly (InlineConvert); a binding reaches
	/// the same methods. As a MarkupExtension it can be used inline in a XAML binding.
	/// </summary>
	public abstract class InlineConverter : MarkupExtension, IInlineConverter {
		public virtual object InlineConvert(object value, Type targetType, object parameter, CultureInfo culture) {
			return value;
		}

		public virtual object InlineConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}

		object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			return InlineConvert(value, targetType, parameter, culture);
		}

		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			return InlineConvertBack(value, targetType, parameter, culture);
		}

		public override object ProvideValue(IServiceProvider serviceProvider) {
			return this;
		}
	}
}
