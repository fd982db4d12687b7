/*
 * Converts a bound numeric string into a Margin for the given element. The new Margin keeps the
 * element's current left, top and right values and replaces only the bottom. Parse failures and
 * other exceptions log a warning and return the double 1 instead of a Thickness.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using UiTv.Utils;

namespace UIProtocol.dotNET.GenericClient.Converters
{
    public class StringToMarginBottomConverter : IValueConverter
    {
        /// <summary>
        /// The element whose current Margin supplies the three unchanged sides each time Convert
        /// runs.
        /// </summary>
        private readonly FrameworkElement _element;

        public StringToMarginBottomConverter(FrameworkElement element)
        {
            _element = element;
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                NumberFormatInfo provider = CultureInfo.InvariantCulture.NumberFormat;
                string valueNormalized = value.ToString();
                // Commas become points before invariant parsing, so "12,5" gives 12.5, while
                // "1,000" becomes "1.000" and parses to 1.
                valueNormalized = valueNormalized.Replace(",", ".");
                double valueThickness = Double.Parse(valueNormalized, provider);
                
                Thickness currentValueThickness = _element.Margin;

                return new Thickness(currentValueThickness.Left, currentValueThickness.Top, currentValueThickness.Right, valueThickness);

            }
            catch (FormatException ex)
            {
                Log.Write(SeverityEnum.WARN, string.Format("Number value has wrong format (string2maginbottom) {0}", ex.Message));
                return 1d;
            }
            catch (Exception ex)
            {
                Log.Write(SeverityEnum.WARN, string.Format("Exception during conversion (string2maginbottom) {0}", ex.Message));
                return 1d;
            }
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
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
