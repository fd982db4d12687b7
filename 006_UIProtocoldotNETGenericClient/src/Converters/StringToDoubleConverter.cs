/*
 * Parses a bound string into a double for a WPF binding, taking a comma or a dot as the decimal
 * separator. Empty input, unparsable text and any other exception are logged and give 1.0 instead
 * of failing the binding.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using UiTv.Utils;

namespace UIProtocol.dotNET.GenericClient.Converters
{

    public class StringToDoubleConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value.ToString() == "")
                {
                    Log.Write(SeverityEnum.ERROR, "Number value has wrong format (string2double) - empty value" + "");
                    return 1.0;
                }
                var myNFI = CultureInfo.InvariantCulture.NumberFormat;
                string valueTmp = value.ToString();
                // Every comma becomes a dot before parsing with the invariant culture, so "2,5"
                // and "2.5" both give 2.5, while "1,000.5" becomes "1.000.5" and falls into the
                // FormatException branch.
                valueTmp = valueTmp.Replace(",", ".");
                return Double.Parse(valueTmp, myNFI);
            }
            catch (FormatException exFormat)
            {
                Log.Write(SeverityEnum.ERROR, "Number value has wrong format (string2double) " + exFormat.Message);
                return 1.0;
            }
            catch (Exception ex)
            {
                Log.Write(SeverityEnum.ERROR, "Exception during conversion string2double " + ex.Message);
                return 1.0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Doubles pass back unchanged; anything else gives 0.0.
            if (value is Double)
            {
                return value;
            }
            else
            {
                return 0.0;
            }
        }
    }
}
