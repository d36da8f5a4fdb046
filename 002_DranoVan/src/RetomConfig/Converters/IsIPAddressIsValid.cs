/*
 * Validates a bound IPv4 address and subnet mask for a multi-binding, returning false as soon as
 * any string value fails. A bool value of true anywhere short-circuits to true. String values are
 * checked by position: the first must be an IPv4 address and the second a contiguous netmask. Each
 * value is first rebuilt to drop leading zeros before IPAddress.TryParse sees it.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace DranoVan.RetomConfig.Converters
{
    public class IsIPAddressIsValid : DranoVan.Windows.Base.MultiConvertorBase
    {
        private const string reg_ip_str = @"(\d{1,3})\.(\d{1,3})\.(\d{1,3})\.(\d{1,3})";

        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Counts only non-bool values, so a bool in the list does not shift which string is
            // treated as the address or the mask.
            int index = 0;

            foreach (var value in values)
            {
                if (value is bool)
                {
                    if (((bool)value) == true)
                        return true;
                }
                else
                {
                    string value_str = value as string;

                    if (!string.IsNullOrEmpty(value_str))
                    {
                        // Any underscore in the text rejects the value outright.
                        var count_reg_exp = new Regex("_");
                        Match count_match = count_reg_exp.Match(value as string);

                        if (!count_match.Success)
                        {
                            var reg_exp = new Regex(reg_ip_str);
                            Match reg_match = reg_exp.Match(value_str);

                            if (reg_match.Success)
                            {
                                value_str = string.Format("{0}.{1}.{2}.{3}",
                                int.Parse(reg_match.Groups[1].ToString()),
                                int.Parse(reg_match.Groups[2].ToString()),
                                int.Parse(reg_match.Groups[3].ToString()),
                                int.Parse(reg_match.Groups[4].ToString()));
                            }

                            IPAddress ip;
                            if (!IPAddress.TryParse(value_str, out ip))
                                return false;

                            if (index == 0)
                            {
                                if (ip.AddressFamily != AddressFamily.InterNetwork)
                                    return false;
                            }

                            if (index == 1)
                            {
                                string octetRegex = "(255|254|252|248|240|224|192|128|0+)";
                                string prefix = @"(255\.)";
                                var reg = new Regex("^((" + prefix + "{3}" + octetRegex + ")|(" + prefix + "{2}" + octetRegex + @"\.0+)|(" + prefix + octetRegex + @"(\.0+){2})|(" + octetRegex + @"(\.0+){3}))$");

                                if (!reg.IsMatch(value_str))
                                    return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Null or empty text ends up here, and passes only if the value is an
                        // IPAddress object.
                        var address = value as IPAddress;

                        if (address == null)
                            return false;
                    }

                    index++;
                }
            }
            return true;
        }
    }
}
