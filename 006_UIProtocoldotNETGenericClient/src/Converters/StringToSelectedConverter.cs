/*
 * A WPF converter that returns true only when the bound value, read as an integer, equals the
 * number after the last dot in the option property's name. Any parse failure or other exception,
 * including a null value, is logged and gives false. ConvertBack returns null, so nothing flows
 * back from the target.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using UIProtocol.IUIProtocolClientRenderer;
using UIProtocol.UiClientCore.Managers;
using UiTv.Utils;

namespace UIProtocol.dotNET.GenericClient.Converters
{

    public class StringToSelectedConverter : IValueConverter
    {

        private ClientManager _clientManagerReference;
        private readonly IProperty _optionProperty;

        private StringToSelectedConverter() { }

        public StringToSelectedConverter(ClientManager clientManagerReference, IProperty optionProperty)
        {
            _clientManagerReference = clientManagerReference;
            _optionProperty = optionProperty;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                int localVal = int.Parse(value.ToString());
                // The option number is whatever follows the last dot, so a name ending in ".2"
                // gives 2; with no dot, LastIndexOf returns -1, the +1 makes it 0 and the whole
                // name must parse.
                int optionVal = int.Parse(_optionProperty.Name.Substring(_optionProperty.Name.LastIndexOf(".")+1));

                if(localVal==optionVal)return true;
                return false;
                
            }
            catch (FormatException exFormat)
            {
                Log.Write(SeverityEnum.ERROR,"Number value has wrong format (string2selected) " + exFormat.Message);
                return false;
            }
            catch (Exception ex)
            {
                Log.Write(SeverityEnum.ERROR, "Exception during conversion (string2selected) " + ex.Message);
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
