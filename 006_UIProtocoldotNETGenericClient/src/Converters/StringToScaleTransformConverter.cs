/*
 * Builds a ScaleTransform from a bound number, scaling along x only, along y only, or along both,
 * depending on the scale type given at construction. Parse failures and other exceptions are
 * logged and return the double 1.0 rather than a transform.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;
using UiTv.Utils;

namespace UIProtocol.dotNET.GenericClient.Converters
{

    public class StringToScaleTransformConverter : IValueConverter
    {

        /// <summary>
        /// Chooses the axis: "x", "y", or any other value, null included, for uniform scaling.
        /// </summary>
        private string _scaleType;

        public StringToScaleTransformConverter(string scaleType)
        {
            _scaleType = scaleType;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var myNFI = CultureInfo.InvariantCulture.NumberFormat;
                string valueTmp = value.ToString();
                // Unlike the other numeric converters, commas are not turned into dots, and the
                // invariant format reads a comma as a group separator, so "1,5" parses as 15.
                double desiredValue = Double.Parse(valueTmp, myNFI);

                ScaleTransform scaleTransform;

               

                // For a value of "2": "x" gives (2,1), "y" gives (1,2) and anything else gives
                // (2,2).
                switch (_scaleType)
                {
                    case "x":
                        scaleTransform = new ScaleTransform(desiredValue, 1);
                        break;
                    case "y":
                        scaleTransform = new ScaleTransform(1, desiredValue);
                        break;

                    default:
                        scaleTransform = new ScaleTransform(desiredValue, desiredValue);
                        break;
                }


                return scaleTransform;
            }
            catch (Exception ex)
            {
                Log.Write(SeverityEnum.ERROR, "Exception during conversion " + ex.Message);
                return 1.0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is SolidColorBrush)
            {
                return value.ToString();
            }
            else
            {
                return "FFFFFF";
            }
        }
    }
}
