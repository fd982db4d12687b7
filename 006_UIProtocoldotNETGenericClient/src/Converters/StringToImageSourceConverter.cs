/*
 * Downloads the image that a bound value names and returns it as a WPF BitmapImage. A relative
 * value becomes a URL on the ClientManager's server, the response is decoded with System.Drawing
 * and re-encoded into a MemoryStream, and the BitmapImage is initialised from that stream. Any
 * failure, including timeouts, logs a warning and yields an empty BitmapImage.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using UiTv.Utils;
using UIProtocol.iOS.ClientCore.Communication;
using UIProtocol.UiClientCore.Managers;

namespace UIProtocol.dotNET.GenericClient.Converters
{
    public class StringToImageSourceConverter : IValueConverter
    {
        private ClientManager _clientManagerReference;
        private BitmapImage _myBitmapImage;
        private string _sourceUri;


        /// <summary>
        /// Private, so the converter cannot be built without the ClientManager that supplies the
        /// server address and HTTP port.
        /// </summary>
        private StringToImageSourceConverter()
        {
        }

        public StringToImageSourceConverter(ClientManager clientManagerReference)
        {
            _clientManagerReference = clientManagerReference;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                _myBitmapImage = new BitmapImage();

                // A null value throws here and ends in the general catch with an empty bitmap.
                string val = value.ToString();
                _sourceUri = val;
                if (!val.Contains("http:"))
                {
                    _sourceUri = string.Format("http://{0}:{1}/{2}", _clientManagerReference.ServerProperties.Address,
                                                    _clientManagerReference.ServerProperties.HttpPort, val);
                }

                // The request runs synchronously on the calling thread. It allows 5 s to get the
                // response and 20 s for read or write operations on its stream.
                HttpWebRequest request = (HttpWebRequest) WebRequest.Create(_sourceUri);
                request.Timeout = 5000;
                request.ReadWriteTimeout = 20000;
                MemoryStream ms = new MemoryStream();
                // The response with its stream and the image are closed once the image is copied,
                // so the connection goes back to the pool.
                using (HttpWebResponse response = (HttpWebResponse) request.GetResponse())
                using (Image image = Image.FromStream(response.GetResponseStream()))
                {
                    // The format is chosen from the URI text; with none of these extensions the
                    // image is saved as PNG.
                    if (_sourceUri.Contains(".gif"))
                    {
                        image.Save(ms, ImageFormat.Gif);
                    }
                    if (_sourceUri.Contains(".png"))
                    {
                        image.Save(ms, ImageFormat.Png);
                    }
                    if (_sourceUri.Contains(".jpg"))
                    {
                        image.Save(ms, ImageFormat.Jpeg);
                    }
                    // Length is still zero only when the URI named none of the three extensions,
                    // which is what lets PNG serve as the fallback.
                    if (ms.Length == 0)
                    {
                        image.Save(ms, ImageFormat.Png);
                    }
                }
                BitmapImage bmp = new BitmapImage();
                bmp.BeginInit();
                // The MemoryStream is rewound after Save, so the bitmap reads it from the start.
                ms.Position = 0;
                bmp.StreamSource = ms;
                bmp.EndInit();
                // A BitmapImage already is an ImageSource.
                return bmp;
            }
            catch (FormatException ex)
            {
                Log.Write(SeverityEnum.WARN, string.Format("Number value has wrong format (string2image) {0}", ex.Message));
                return new BitmapImage();
            }
            catch (Exception ex)
            {
                Log.Write(SeverityEnum.WARN, string.Format("Exception during conversion (string2image) {0}", ex.Message));
                return new BitmapImage();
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
