/*
 * Binding converter that returns true for a null communication object and otherwise reports
 * whether the device's address counts as resolved.
 */
using RetDriver.Info;
using RetDriver.Info.Base;
using System;

namespace DranoVan.RetomConfig.View.RetomListDialogs.Converters
    {
    public class IsIPAddressResolved: Windows.Converters.InlineConverter
        {
        public override object InlineConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
            ICommunication ic= (ICommunication)value;
            if(ic==null)
                {
                return true;
                }
            // A USB device gives true whatever its find status, while an Ethernet device gives
            // false only with the not-found status.
            return (ic.ConnectionType != ConnectTypeEnum.ETHERNET || ic.NET_RetomFindStatus!=RetDriver.Info.Find.RetomStatusEnum.NET_RETOMFIND_STATUS_RETOM_NOT_FOUND);
            }
        }
    }
