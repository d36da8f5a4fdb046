/*
 * Filters a collection of digital outputs or inputs for a binding, keeping only the channels whose
 * type matches the converter parameter. The parameter string is parsed as DigitalIOTypeEnum. SOE
 * and EXTERNAL_RELAY are treated as one group, and a missing or unparsable parameter falls into
 * that group too.
 */
using CalvaZa.NotifyPropertyChanged;

using RetDriver.Info;
using RetDriver.Info.Base;

using System;
using System.Globalization;
using System.Linq;

namespace DranoVan.RetomConfig.Converters
{
    internal class DigitalChanelConverter : DranoVan.Windows.Base.ConvertorBase<DigitalChanelConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DigitalIOTypeEnum add_type;
            // A null or unknown parameter string makes TryParse fail and leaves add_type at its
            // default value, which the switches below handle like SOE.
            Enum.TryParse((string)parameter, out add_type);

            if (value is ObservableCollectionEx<DigitalOutputInfo>)
            {
                var output = value as ObservableCollectionEx<DigitalOutputInfo>;

                if (output != null)
                {
                    switch(add_type)
                    {
                        // SOE, EXTERNAL_RELAY and the default value all select the combined group.
                        // The result is a lazy sequence, evaluated only when the target enumerates
                        // it.
                        case default(DigitalIOTypeEnum):
                        case DigitalIOTypeEnum.SOE:
                        case DigitalIOTypeEnum.EXTERNAL_RELAY:
                            {
                                return output.Where(chanel => chanel.ChanelType == DigitalIOTypeEnum.SOE || chanel.ChanelType == DigitalIOTypeEnum.EXTERNAL_RELAY);
                            }
                        default:
                            return output.Where(chanel => chanel.ChanelType == add_type);
                    }
                }
            }
            else if (value is ObservableCollectionEx<DigitalInputInfo>)
            {
                var input = value as ObservableCollectionEx<DigitalInputInfo>;

                if (input != null)
                {
                    switch (add_type)
                    {
                        case default(DigitalIOTypeEnum):
                        case DigitalIOTypeEnum.SOE:
                        case DigitalIOTypeEnum.EXTERNAL_RELAY:
                            {
                                return input.Where(chanel => chanel.ChanelType == DigitalIOTypeEnum.SOE || chanel.ChanelType == DigitalIOTypeEnum.EXTERNAL_RELAY);
                            }
                        default:
                            return input.Where(chanel => chanel.ChanelType == add_type);
                    }                    
                }
            }

            // Any other value type, including null, yields null.
            return null;
        }
    }
}
