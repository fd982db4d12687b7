/*
 * Builds a new Thickness for one side of a dependency property on a given element. The bound value
 * is parsed as a number, the property's current Thickness is read, and only the side chosen at
 * construction is replaced. A negative number leaves the current Thickness unchanged, while parse
 * failures and other exceptions log a warning and return the double 1.
 */
using System;
using System.Globalization;

using System.Windows;
using System.Windows.Data;

using UiTv.Utils;

namespace UIProtocol.dotNET.GenericClient.Converters
{
    public class StringToThicknessConverter : IValueConverter
    {
        private readonly DependencyProperty _dependencyProperty;
        private readonly FrameworkElement _border;
        /// <summary>
        /// Picks the side to replace. Left, Top and Right have their own cases, and any other value
        /// replaces Bottom.
        /// </summary>
        private readonly ThicknessPosition _thicknessPosition;

        public StringToThicknessConverter(FrameworkElement border, DependencyProperty dependencyProperty, ThicknessPosition thicknessPosition)
        {
            _border = border;
            _dependencyProperty = dependencyProperty;
            _thicknessPosition = thicknessPosition;
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                NumberFormatInfo provider = CultureInfo.InvariantCulture.NumberFormat;
                string valueNormalized = value.ToString();
                // Replacing commas first lets both "2,5" and "2.5" parse to 2.5 under the
                // invariant culture.
                valueNormalized = valueNormalized.Replace(",", ".");
                double borderThickness = Double.Parse(valueNormalized, provider);

                // The current value is read on every call, so the other three sides follow
                // whatever the property holds when the binding updates. The cast throws if the
                // property does not hold a Thickness, and the general catch handles that.
                Thickness currentBorderThickness = (Thickness)_border.GetValue(_dependencyProperty);
                Thickness newBorderThickness = currentBorderThickness;

                // Example: with current (1,2,3,4), position Top and value "5,5", the result is
                // (1,5.5,3,4). With value "-1" the result stays (1,2,3,4).
                if (borderThickness >= 0)
                {
                    switch (_thicknessPosition)
                    {
                        case ThicknessPosition.Left:
                            newBorderThickness = new Thickness(borderThickness, currentBorderThickness.Top, currentBorderThickness.Right, currentBorderThickness.Bottom);
                            break;

                        case ThicknessPosition.Top:
                            newBorderThickness = new Thickness(currentBorderThickness.Left, borderThickness, currentBorderThickness.Right, currentBorderThickness.Bottom);
                            break;

                        case ThicknessPosition.Right:
                            newBorderThickness = new Thickness(currentBorderThickness.Left, currentBorderThickness.Top, borderThickness, currentBorderThickness.Bottom);
                            break;

                        default:
                            newBorderThickness = new Thickness(currentBorderThickness.Left, currentBorderThickness.Top, currentBorderThickness.Right, borderThickness);
                            break;
                    }
                }
                return newBorderThickness;
            }
            catch (FormatException ex)
            {
                Log.Write(SeverityEnum.WARN, string.Format("Number value has wrong format (string2thickness) {0}", ex.Message));
                return 1d;
            }
            catch (Exception ex)
            {
                Log.Write(SeverityEnum.WARN, string.Format("Exception during conversion (string2thickness) {0}", ex.Message));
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
