/*
 * Converts between IP addresses and a fixed-width text form with three digits per octet. Convert
 * zero-pads the octets for display. ConvertBack strips the padding and parses the text back into
 * an IPAddress, returning the text unchanged when it cannot.
 */
using DranoVan.Windows.Base;
using System;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;

namespace DranoVan.RetomConfig.Converters
{
    public class IPAddressToStringConverter : ConvertorBase
    {
        /// <summary>
        /// The pattern is not anchored, so it matches the first dotted group of one to three digits
        /// anywhere in the text. It does not check that an octet is at most 255.
        /// </summary>
        const string reg_ip_str = @"(\d{1,3})\.(\d{1,3})\.(\d{1,3})\.(\d{1,3})";

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is neither an IPAddress nor a string makes this cast throw.
            var stringIP = value is IPAddress ? ((IPAddress)value).ToString() : (string)value;

            if (string.IsNullOrEmpty(stringIP))
                return stringIP;

            var match = Regex.Match(stringIP, reg_ip_str);
            if (match.Success)
            {
                var fixedString = string.Format(
                    "{0,3:000}.{1,3:000}.{2,3:000}.{3,3:000}",
                    int.Parse(match.Groups[1].ToString()),
                    int.Parse(match.Groups[2].ToString()),
                    int.Parse(match.Groups[3].ToString()),
                    int.Parse(match.Groups[4].ToString()) );

                return fixedString;
            }
            return stringIP;

        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var stringIP = (string)value;

            if (string.IsNullOrEmpty(stringIP))
                return null;
            // Text containing an underscore skips parsing and is returned as the string.
            var maskedMatch = Regex.Match(stringIP, "_");
            if (!maskedMatch.Success)
            {
                var match = Regex.Match(stringIP, reg_ip_str);
                if (match.Success)
                {
                    var fixedString = string.Format(
                        "{0}.{1}.{2}.{3}",
                        int.Parse(match.Groups[1].ToString()),
                        int.Parse(match.Groups[2].ToString()),
                        int.Parse(match.Groups[3].ToString()),
                        int.Parse(match.Groups[4].ToString()));

                    IPAddress ip;
                    if (IPAddress.TryParse(fixedString, out ip))
                        return ip;
                }
            }

            return stringIP;

        }
    }
}
