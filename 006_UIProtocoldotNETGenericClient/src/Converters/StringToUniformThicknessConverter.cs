/*
 * Parses a bound numeric string into a Thickness with the same value on all four sides, e.g. "2,5"
 * gives 2.5 all round once commas become points. An empty string logs a warning and returns the
 * double 1, as do parse failures and other exceptions such as a null value.
 */
using System;
using System.Globalization;

using System.Windows;
using System.Windows.Data;

using UiTv.Utils;

namespace UIProtocol.dotNET.GenericClient.Converters
{
    public class StringToUniformThicknessConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Checked before parsing, so an empty value gets its own log message rather than a
                // FormatException text.
                if (value.ToString() == "")
                {
                    Log.Write(SeverityEnum.WARN, string.Format("Number value has wrong format (string2double) - empty value"));
                    return (double)1;
                }

                NumberFormatInfo provider = CultureInfo.InvariantCulture.NumberFormat;
                string valueNormalized = value.ToString();
                valueNormalized = valueNormalized.Replace(",", ".");
                return new Thickness(Double.Parse(valueNormalized, provider));

            }
            catch (FormatException ex)
            {
                Log.Write(SeverityEnum.WARN, string.Format("Number value has wrong format (string2double) {0}", ex.Message));
                return 1d;
            }
            catch (Exception ex)
            {
                Log.Write(SeverityEnum.WARN, string.Format("Exception during conversion string2double {0}", ex.Message));
                return 1d;
            }
        }


        /// <summary>
        /// Doubles are returned unchanged; anything else, including a Thickness, gives 0.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is double)
            {
                return value;
            }
        else return 0d;
    }

        #endregion
    }
}
