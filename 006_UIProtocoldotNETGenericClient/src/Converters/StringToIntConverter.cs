/*
 * Parses a bound value into an int with int.TryParse, giving 0 for null and for any text that
 * fails, such as "12.5" or a number outside the int range. ConvertBack returns an int as text, or
 * "0" otherwise.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using UiTv.Utils;

namespace UIProtocol.dotNET.GenericClient.Converters
{

    public class StringToIntConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return 0;
            int newInt;
            if (int.TryParse(value.ToString(), out newInt))
            {
                return newInt;
            }
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int)
            {
                return value.ToString();
            }
            else
            {
                return "0";
            }
        }
    }
}
