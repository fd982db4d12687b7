using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace UIProtocol.dotNET.GenericClient.Converters
{
    /// <summary>
    /// Turns a "visible" value into a visibility: "true" or "1" shows the element, any other value
    /// hides it and keeps its space.
    /// </summary>
    public class StringToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool visible;
            if (value != null && (value.ToString() == "1" || (bool.TryParse(value.ToString(), out visible) && visible)))
            {
                return Visibility.Visible;
            }
            return Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((Visibility)value == Visibility.Visible).ToString().ToLowerInvariant();
        }
    }
}
