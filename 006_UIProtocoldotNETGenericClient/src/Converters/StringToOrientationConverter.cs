using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace UIProtocol.dotNET.GenericClient.Converters
{
    /// <summary>
    /// Turns a flow layout's axis into an orientation: "y" is vertical, any other value
    /// horizontal.
    /// </summary>
    public class StringToOrientationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && value.ToString() == "y" ? Orientation.Vertical : Orientation.Horizontal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (Orientation)value == Orientation.Vertical ? "y" : "x";
        }
    }
}
