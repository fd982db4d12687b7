/*
 * Converts a bound string into the right margin of a given element, keeping the left, top and
 * bottom margins the element has at conversion time. Parse failures and other exceptions are
 * logged and return the double 1.0 rather than a Thickness.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using UiTv.Utils;

namespace UIProtocol.dotNET.GenericClient.Converters
{

    public class StringToMarginRightConverter : IValueConverter
    {

        /// <summary>
        /// The element whose current margin supplies the other three sides; it is read on every
        /// conversion.
        /// </summary>
        private readonly FrameworkElement _element;

        public StringToMarginRightConverter(FrameworkElement element)
        {
            _element = element;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var myNFI = CultureInfo.InvariantCulture.NumberFormat;
                string valueTmp = value.ToString();
                valueTmp = valueTmp.Replace(",", ".");
                // Commas become dots first, so "7,5" gives 7.5; with a current margin of (1,2,3,4)
                // the result is (1,2,7.5,4).
                double desiredValue = Double.Parse(valueTmp, myNFI);

                Thickness currentValue = _element.Margin;

                return new Thickness(currentValue.Left, currentValue.Top, desiredValue, currentValue.Bottom);
            }
            catch (FormatException exFormat)
            {
                Log.Write(SeverityEnum.ERROR, "Number value has wrong format (string2marginright) " + exFormat.Message);
                return 1.0;
            }
            catch (Exception ex)
            {
                Log.Write(SeverityEnum.ERROR, "Exception during conversion (string2marginright) " + ex.Message);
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
