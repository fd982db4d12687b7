/*
 * Turns a bound model value into a WPF Image control. StringToBitmapConverter, built with the same
 * ClientManager, produces the BitmapImage, and this converter wraps it in an Image stretched to
 * fill its slot. Every failure logs a warning and yields an empty Image, so Convert always hands
 * the binding a control.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using UiTv.Utils;
using UIProtocol.iOS.ClientCore.Communication;
using UIProtocol.UiClientCore.Managers;

namespace UIProtocol.dotNET.GenericClient.Converters
{
    public class StringToImageConverter : IValueConverter
    {
        private ClientManager _clientManagerReference;
        private string _sourceUri;

        /// <summary>
        /// Kept private, so every instance carries a ClientManager to hand to
        /// StringToBitmapConverter.
        /// </summary>
        private StringToImageConverter()
        {
        }

        public StringToImageConverter(ClientManager clientManagerReference)
        {
            _clientManagerReference = clientManagerReference;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                StringToBitmapConverter converter = new StringToBitmapConverter(_clientManagerReference);

                // The target type and parameter are passed as null. A result that is not a
                // BitmapImage makes the cast throw, and the general catch turns that into an empty
                // Image.
                BitmapImage image = (BitmapImage)converter.Convert(value, null, null, culture);

                Image myImage = new Image();
                myImage.Source = image;
                myImage.Stretch = Stretch.Fill;

                return myImage;
            }
            catch (FormatException ex)
            {
                Log.Write(SeverityEnum.WARN, string.Format("Number value has wrong format (string2image) {0}", ex.Message));
                return new Image();
            }
            catch (Exception ex)
            {
                Log.Write(SeverityEnum.WARN, string.Format("Exception during conversion (string2image) {0}", ex.Message));
                return new Image();
            }
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is BitmapImage)
            {
                return ((BitmapImage)value).UriSource.ToString();
            }
        else return "UNKNOWN";
    }
  }
}
