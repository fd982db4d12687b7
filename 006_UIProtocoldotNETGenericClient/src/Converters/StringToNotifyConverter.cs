/*
 * Maps a bound flag to a brush: true, or the text "1", gives Red, and any other non-null value
 * gives DarkCyan.
 */
using System;
using System.Globalization;

using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using UiTv.Utils;

namespace UIProtocol.dotNET.GenericClient.Converters
{
    public class StringToNotifyConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A null value returns the bool false, not a brush.
                if(value == null)
                {
                    
                return false;
                }

                
                bool valueasBool = false;
                // bool.TryParse ignores case and surrounding white space, so "TRUE" and " true "
                // give Red. Text that is not a boolean falls through to the "1" check, where "0"
                // or "yes" give DarkCyan.
                if (bool.TryParse(value.ToString(), out valueasBool))
                {
                    if (valueasBool
                        )
                        return Brushes.Red;
                    else
                        return Brushes.DarkCyan;
                }

                else
                {
                    if (value.ToString() == "1")
                        return Brushes.Red;
                    else
                        return Brushes.DarkCyan;
                }
            }
            catch (Exception ex)
            {
                Log.Write(SeverityEnum.WARN, string.Format("Exception during conversion (string2solidcolorbrush) {0}", ex.Message));
                // Fuchsia marks a conversion that threw.
                return Brushes.Fuchsia;
            }
        }



        /// <summary>
        /// A brush converts back to its ToString text; anything else converts to "FFFFFF".
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is SolidColorBrush)
            {
                return value.ToString();
            }
        else return "FFFFFF";
    }

        #endregion
    }
}
