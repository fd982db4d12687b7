/*
 * Turns a bound hex colour string into a SolidColorBrush. The first six characters are read as
 * red, green and blue pairs, and a string of exactly eight characters adds its last pair as alpha.
 * "N/A" gives Brushes.Violet, and any exception, such as a string shorter than six characters, is
 * logged and gives Brushes.LightGreen.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using UiTv.Utils;

namespace UIProtocol.dotNET.GenericClient.Converters
{

    public class StringToSolidColorBrushConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value.ToString() == "N/A")
                {
                    return Brushes.Violet;
                }
                string desiredValue = value.ToString();

                // Substring throws when fewer than two characters remain, which sends short
                // strings to the catch below.
                string redStr = string.Format("{0}", desiredValue.Substring(0, 2));
                int redInt;
                // The TryParse result is not checked, so a pair that is not hex leaves 0: "ZZ8000"
                // gives red 0, green 128, blue 0.
                Int32.TryParse(redStr, System.Globalization.NumberStyles.HexNumber, null, out redInt);
                Byte red = (Byte)redInt;
                string greenStr = string.Format("{0}", desiredValue.Substring(2, 2));
                int greenInt;
                Int32.TryParse(greenStr, System.Globalization.NumberStyles.HexNumber, null, out greenInt);
                Byte green = (Byte)greenInt;
                string blueStr = string.Format("{0}", desiredValue.Substring(4, 2));
                int blueInt;
                Int32.TryParse(blueStr, System.Globalization.NumberStyles.HexNumber, null, out blueInt);
                Byte blue = (Byte)blueInt;

                // "FF8000" gives red 255, green 128, blue 0 at full opacity; a seventh character
                // or anything past the eighth is ignored.
                Color newColor = Color.FromRgb(red, green, blue);

                if (desiredValue.Length == 8)
                {
                    // Alpha is the last pair, not the first: "FF800080" gives alpha 0x80, which is
                    // 128.
                    string alphaStr = string.Format("{0}", desiredValue.Substring(6, 2));
                    int alphaInt;
                    Int32.TryParse(alphaStr, System.Globalization.NumberStyles.HexNumber, null, out alphaInt);
                    Byte alphaByte = (Byte)alphaInt;

                    newColor = Color.FromArgb(alphaByte, red, green, blue);
                }

                SolidColorBrush solidColorBrush = new SolidColorBrush();
                solidColorBrush.Color = newColor;
                return solidColorBrush;
            }
            catch (Exception ex)
            {
                Log.Write(SeverityEnum.ERROR, "Exception during conversion (string2solidcolorbrush) " + ex.Message);
                return Brushes.LightGreen;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is SolidColorBrush)
            {
                // The brush's own text, which is not in the RRGGBBAA order that Convert reads.
                return value.ToString();
            }
            else
            {
                return "FFFFFF";
            }
        }
    }
}
