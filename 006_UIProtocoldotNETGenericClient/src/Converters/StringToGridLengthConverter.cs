/*
 * Parses a bound string into a GridLength measured in pixels, with the same comma-or-dot decimal
 * handling as the other numeric converters. Empty input, parse failures and other exceptions are
 * logged and return the double 1.0, not a GridLength, so the binding target then receives a
 * double.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using UiTv.Utils;

namespace UIProtocol.dotNET.GenericClient.Converters
{

    /// <summary>
    /// Turns a numeric string into a GridLength of that many pixels.
    /// </summary>
    public class StringToGridLengthConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value.ToString() == "")
                {
                    Log.Write(SeverityEnum.ERROR, "Number value has wrong format (string2gridlenght) - empty value" + "");
                    return 1.0;
                }

                var myNFI = CultureInfo.InvariantCulture.NumberFormat;
                string valueTmp = value.ToString();
                valueTmp = valueTmp.Replace(",", ".");
                // Commas become dots first, so "120,5" parses as 120.5.
                double desiredValue = Double.Parse(valueTmp, myNFI);

                // GridUnitType.Pixel fixes the unit: the number is always an absolute size, never
                // a star or auto length.
                return new GridLength(desiredValue, GridUnitType.Pixel);
            }
            catch (FormatException exFormat)
            {
                Log.Write(SeverityEnum.ERROR, "Number value has wrong format (string2gridlenght)" + exFormat.Message);
                return 1.0;
            }
            catch (Exception ex)
            {
                Log.Write(SeverityEnum.ERROR, "Exception during conversion string2gridlenght " + ex.Message);
                return 1.0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is GridLength)
            {
                // Uses GridLength's own text, so a 120-pixel length comes back as "120".
                return value.ToString();
            }
            else
            {
                return 0.0;
            }
        }
    }
}
