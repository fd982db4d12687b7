/*
 * Turns a bound string into a WPF BitmapImage, either by decoding it as base64 image data or by
 * downloading an image over HTTP. Strings over 512 characters count as base64. Shorter ones are a
 * full URL, or a path joined to the server address and HTTP port held by the client manager. A
 * downloaded image is re-encoded to PNG in memory before the bitmap reads it. Errors are logged
 * and give an empty BitmapImage instead of failing the binding.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using UIProtocol.UiClientCore.Managers;
using UiTv.Utils;

namespace UIProtocol.dotNET.GenericClient.Converters
{

    public class StringToBitmapConverter : IValueConverter
    {

        private ClientManager _clientManagerReference;
        /// <summary>
        /// Replaced with a fresh, uninitialised BitmapImage on each call; it is returned only when
        /// base64 decoding fails.
        /// </summary>
        private BitmapImage _myBitmapImage;
        /// <summary>
        /// Overwritten on each call with the URL about to be requested.
        /// </summary>
        private string _sourceUri;

        private StringToBitmapConverter() { }

        public StringToBitmapConverter(ClientManager clientManagerReference)
        {
            _clientManagerReference = clientManagerReference;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                _myBitmapImage = new System.Windows.Media.Imaging.BitmapImage();

                // The length alone picks the branch: over 512 characters is taken as base64,
                // anything up to 512 as a URL or server path.
                string valueString = value.ToString();
                
                //Image encoded into base64 string
                if (valueString.Length > 512)
                {
                    try
                    {
                        // Text that is not valid base64 throws here; the inner catch logs it and
                        // control falls through to the empty bitmap returned at the end.
                        byte[] binaryData = System.Convert.FromBase64String(valueString);

                        System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(binaryData);

                       
                        BitmapImage bitmap = new BitmapImage();
                        bitmap.BeginInit();
                        // The memory stream is not disposed, so the bitmap can still read from it
                        // when EndInit runs.
                        bitmap.StreamSource = memoryStream;
                        bitmap.EndInit();
                        return bitmap;
                    }
                    catch (Exception ex)
                    {
                        Log.WriteException(ex);
                    }
                }else
                {

                    if (valueString.Contains("http:") == false)
                    {
                        _sourceUri = string.Format("http://{0}:{1}/{2}", _clientManagerReference.ServerProperties.Address, _clientManagerReference.ServerProperties.HttpPort, value);
                    }
                    else
                    {
                        _sourceUri = valueString;
                    }

                    //Create web-request
                    System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(_sourceUri);
                    request.Timeout = 5000; //set the Timeout to 5 seconds.
                    request.ReadWriteTimeout = 20000; // set the data transfer Timeout to 20 seconds.
                    System.IO.MemoryStream mem = new System.IO.MemoryStream();
                    // The response, its stream and the drawing image are closed once the image is
                    // copied, so their connection goes back to the pool.
                    using (System.Net.HttpWebResponse response = ((System.Net.HttpWebResponse)(request.GetResponse())))
                    using (System.IO.Stream stream = response.GetResponseStream())
                    using (System.Drawing.Image img = System.Drawing.Image.FromStream(stream))
                    {
                        // System.Drawing decodes whatever format the server sent and writes it
                        // into mem as PNG, so the bitmap below always reads PNG data.
                        img.Save(mem, System.Drawing.Imaging.ImageFormat.Png);
                    }

                    System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage();
                    bitmap.BeginInit();
                    // The memory stream has been written to the end, so it is rewound for the
                    // bitmap to read it from the start at EndInit.
                    mem.Position = 0;
                    bitmap.StreamSource = mem;
                    bitmap.EndInit();

                    return bitmap;
                }

                // Reached only when base64 decoding failed.
                return _myBitmapImage;
            }
            catch (FormatException exFormat)
            {
                Log.Write(SeverityEnum.ERROR,"Number value has wrong format  (string2bitmap) " + exFormat.Message);
                return new BitmapImage();
            }
            catch (Exception ex)
            {
                Log.Write(SeverityEnum.ERROR, "Exception during conversion (string2bitmap) " + ex.Message);
                return new BitmapImage();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is BitmapImage)
            {
                return ((BitmapImage)value).UriSource.ToString();
            }
            else
            {
                return "UNKNOWN";
            }
        }
    }
}
