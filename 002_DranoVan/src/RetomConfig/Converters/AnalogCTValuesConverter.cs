/*
 * Supplies the list of CT choices for an analog virtual output, picked by whether the output is a
 * current or a voltage source. Three static dictionaries map a name to a double. Convert puts the
 * single fixed entry in front of the dictionary that matches the source type, and ConvertBack
 * ignores its input.
 */
using RetDriver.Info;
using RetDriver.Info.Base;
using RetDriver.Info.ViewModel;
using DranoVan.RetomConfig.Enums;
using DranoVan.Windows;
using DranoVan.Windows.Base;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;

namespace DranoVan.RetomConfig.Converters
{
    internal class AnalogCTValuesConverter : ConvertorBase<AnalogCTValuesConverter>
    {
        /// <summary>
        /// Holds only the "Manual" entry with value 1, which comes first in both results Convert
        /// can build.
        /// </summary>
        private static readonly Dictionary<string, double> default_dictionary =
            new Dictionary<string, double>
            {
                { "Manual", 1 },
            };
        /// <summary>
        /// Built once by reflection from the public fields of Ret10CTEnum, keyed by field name,
        /// with each field value cast to double.
        /// </summary>
        private static readonly Dictionary<string, double> ret10_dictionary =
            typeof(Ret10CTEnum).GetFields().ToDictionary(f => f.Name, f => (double)f.GetValue(f));
        private static readonly Dictionary<string, double> rettn_dictionary =
            typeof(RetTNCTEnum).GetFields().ToDictionary(f => f.Name, f => (double)f.GetValue(f));
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is VirtualAnalogOutputInfo)
            {
                switch (((VirtualAnalogOutputInfo)value).SourceType)
                {
                    case SourceTypeEnum.Current:
                        // Concat yields a sequence of key/value pairs, not a dictionary: "Manual"
                        // first, then the Ret10CTEnum entries.
                        return default_dictionary.Concat(ret10_dictionary);
                    case SourceTypeEnum.Voltage:
                        return default_dictionary.Concat(rettn_dictionary);
                }
            }
            // Any other value, or a source type other than Current or Voltage, gives null.
            return null;
        }
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Whatever the user picked, the value written back is 1.
            return 1;
        }
    }
}
