using System;
using System.Drawing.Imaging;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using UiTv.Utils;
using UIProtocol.iOS.ClientCore.Communication;
using UIProtocol.UiClientCore.Managers;

namespace UIProtocol.dotNET.GenericClient.Converters
{
    public class StringToSourceURIConverter : IValueConverter
    {
        private ClientManager _clientManagerReference;
        private BitmapImage _myBitmapImage;
        private string _sourceUri;

        public StringToSourceURIConverter(ClientManager clientManagerReference)
        {
            _clientManagerReference = clientManagerReference;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string val = value.ToString();
                // _sourceUri is overwritten on each call, so an instance shared by several
                // bindings keeps only the most recent address.
                _sourceUri = val;
                if (!val.Contains("http:"))
                {
                    _sourceUri = string.Format("http://{0}:{1}/{2}", _clientManagerReference.ServerProperties.Address,
                                                    _clientManagerReference.ServerProperties.HttpPort, val);
                }

                // Malformed text throws UriFormatException, which derives from FormatException and
                // so lands in the first catch. Both catches return null, and a null value also
                // ends in the general one.
                return new Uri(_sourceUri);



            }
            catch (FormatException ex)
            {
                Log.Write(SeverityEnum.WARN, string.Format("Number value has wrong format  (string2bitmap) {0}", ex.Message));
                return null;
            }
            catch (Exception ex)
            {
                Log.Write(SeverityEnum.WARN, string.Format("Exception during conversion (string2bitmap) {0}", ex.Message));
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value; //no interest for model to know its path 
        }

    }
}
