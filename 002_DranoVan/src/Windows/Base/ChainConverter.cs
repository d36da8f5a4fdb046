using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace DranoVan.Windows.Base
{
	/// <summary>
	/// A link of a converter chain: the value goes through this converter's Convert and then
	/// through PostConverter (with PostConverterParameter) when one is set; ConvertBack runs the
	/// other way round. As a MarkupExtension it can be used inline in a XAML binding.
	/// </summary>
	public abstract class ChainConverter : MarkupExtension, ICompositeConverter {
		public IValueConverter PostConverter { get; set; }
		public object PostConverterParameter { get; set; }

		public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			return value;
		}

		public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}

		object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			var result = Convert(value, targetType, parameter, culture);
			return PostConverter == null ? result : PostConverter.Convert(result, targetType, PostConverterParameter, culture);
		}

		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			if (PostConverter != null)
				value = PostConverter.ConvertBack(value, targetType, PostConverterParameter, culture);
			return ConvertBack(value, targetType, parameter, culture);
		}

		public override object ProvideValue(IServiceProvider serviceProvider) {
			return this;
		}
	}

	/// <summary>
	/// Multi-value twin of ChainConverter: the values are combined by Convert, on the contract of
	/// MultiConvertorBase.
	/// </summary>
	public abstract class MultiChainConverter : MultiConvertorBase {
	}
}
