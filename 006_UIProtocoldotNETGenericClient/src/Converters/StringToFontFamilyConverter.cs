/*
 * Builds a WPF FontFamily from the bound string. When construction throws, for instance because
 * the value is null, the error is logged and the family "Sans Serif" is used instead. ConvertBack
 * returns a family's text, or "???" for anything else.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using UiTv.Utils;

namespace UIProtocol.dotNET.GenericClient.Converters
{

    public class StringToFontFamilyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            FontFamily ff;
            try
            {
                ff = new FontFamily(value.ToString());
            }
            catch (Exception e)
            {
                Log.Write(SeverityEnum.ERROR,
                    string.Format("Can not initialize font from string {0}. Ex: {1}", value, e.Message));
                ff = new FontFamily("Sans Serif");
            }
            return ff;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is FontFamily)
            {
                return value.ToString();
            }
            else
            {
                return "???";
            }
        }
    }
}
