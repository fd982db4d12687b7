/*
 * Maps the exact lowercase words "right", "center" and "justify" to the matching TextAlignment;
 * any other text, including "Right" with a capital letter, gives Left. ConvertBack returns "left"
 * whatever it is passed.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace UIProtocol.dotNET.GenericClient.Converters
{

    public class StringToTextAlignmentConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string desiredValue = value.ToString();

            TextAlignment textAlignment = TextAlignment.Left ;

            switch (desiredValue)
            {
                case "right": textAlignment = TextAlignment.Right;
                    break;
                case "center": textAlignment = TextAlignment.Center;
                    break;
                case "justify": textAlignment = TextAlignment.Justify;
                    break;
            }



            return textAlignment;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return "left";
        }
    }
}
