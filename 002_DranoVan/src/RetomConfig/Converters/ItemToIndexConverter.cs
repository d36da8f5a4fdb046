/*
 * Finds the zero-based position of one bound item inside a bound collection. Also supplies a
 * Freezable that can carry a bound value into places where a binding has no data context of its
 * own.
 */
using DranoVan.Windows.Base;
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace DranoVan.RetomConfig.Converters
{
    [ValueConversion(typeof(IEnumerable), typeof(int))]
    internal class ItemToIndexConverter : MultiConvertorBase
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
                return -1;
            // Exactly two values are expected, collection first and item second. Anything else, or
            // a non-enumerable first value, gives -1.
            if (values.Count() != 2)
                return -1;
            if (!(values[0] is IEnumerable))
                return -1;

            IEnumerable parentCollection = (IEnumerable)values[0];

            if (parentCollection == null)
                return -1;

            int index = 0;

            foreach (var item in parentCollection)
            {
                // Uses reference equality, so equal but distinct objects, including boxed numbers,
                // are not found and yield -1.
                if (item == values[1])
                    return index;
                index++;

            }

            return -1;
        }
    }

    /// <summary>
    /// Because it is a Freezable, an instance declared in resources can still receive bindings and
    /// pass its Data on to other bindings.
    /// </summary>
    internal class ItemToIndexConverterDataProxy : Freezable
    {
        #region Dependency properties

        public static readonly DependencyProperty DataProperty = DependencyProperty.Register
            (
                "Data",
                typeof(object),
                typeof(ItemToIndexConverterDataProxy),
                new PropertyMetadata(null)
            );

        #endregion Dependency properties

        #region Property accessors

        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        #endregion Property accessors

        #region Freezable

        protected override Freezable CreateInstanceCore()
        {
            return new ItemToIndexConverterDataProxy();
        }

        #endregion Freezable
    }
}
