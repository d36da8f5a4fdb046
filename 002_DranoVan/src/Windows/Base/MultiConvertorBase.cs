/*
 * Two abstract bases for XAML multi-value converters, one plain and one with a type parameter T
 * that must be a reference type with a parameterless constructor. Both have the same members. Each
 * is a MarkupExtension whose ProvideValue returns the instance itself, so a subclass can be
 * written inline as a MultiBinding converter. Subclasses supply Convert.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Xml;
using System.Xml.Schema;

namespace DranoVan.Windows.Base
{
	public abstract class MultiConvertorBase : MarkupExtension, IMultiValueConverter {
		#region Methods
		#region IMultiValueConverter Members
		public abstract object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);

		/// <summary>
		/// Throws unless a subclass overrides it, so a TwoWay MultiBinding fails when it pushes a
		/// target value back to the sources.
		/// </summary>
		public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
		#endregion
		#region MarkupExtension Members
		public override object ProvideValue(IServiceProvider serviceProvider) {
			return this;
		}
		#endregion
		#region Xml Members
		/// <summary>
		/// GetSchema returns null and ReadXml/WriteXml are empty, so nothing is read or written
		/// through them.
		/// </summary>
		public XmlSchema GetSchema() {
			return null;
		}

		public void ReadXml(XmlReader reader) {
		}

		public void WriteXml(XmlWriter writer) {
		}
		#endregion
		#endregion
	}

	public abstract class MultiConvertorBase<T> : MarkupExtension, IMultiValueConverter where T : class, new() {
		#region Methods
		#region IMultiValueConverter Members
		public abstract object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);

		public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
		#endregion
		#region MarkupExtension Members
		public override object ProvideValue(IServiceProvider serviceProvider) {
			return this;
		}
		#endregion
		#region Xml Members
		public XmlSchema GetSchema() {
			return null;
		}

		public void ReadXml(XmlReader reader) {
		}

		public void WriteXml(XmlWriter writer) {
		}
		#endregion
		#endregion
	}
}
