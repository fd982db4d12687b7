/*
 * Converts a bound string into the top margin of a given element, keeping its current right and
 * bottom margins. The left margin is taken from the model value behind the left property's key,
 * resolved through the model manager, or from the element's current left margin when there is no
 * such property, key or value. "N/A" gives an all-zero margin, as does any parse failure or other
 * exception, which is also logged. StringToMarginLeftConverter is the mirror image with left and
 * top swapped.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using UIProtocol.iOS.ClientCore.Renderer.ModelManager;
using UIProtocol.IUIProtocolClientRenderer;
using UiTv.Utils;

namespace UIProtocol.dotNET.GenericClient.Converters
{

    public class StringToMarginTopConverter : IValueConverter
    {
        /// <summary>
        /// The element whose current margin supplies the sides this converter does not set; it is
        /// read on every conversion.
        /// </summary>
        private readonly FrameworkElement _element;
        /// <summary>
        /// Resolves the left property's key to its current model value.
        /// </summary>
        private readonly ModelManager _modelManagerReference;
        /// <summary>
        /// May be null; then the element's own left margin is kept.
        /// </summary>
        private readonly IProperty _leftProperty;

        public StringToMarginTopConverter(FrameworkElement element, ModelManager modelManagerReference, IProperty leftProperty)
        {
            _element = element;
            _modelManagerReference = modelManagerReference;
            _leftProperty = leftProperty;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // "N/A" is checked before parsing and yields a zero margin on every side, not the
                // element's current one.
                if (value.ToString() == "N/A")
                {
                    return new Thickness();
                }
                 

                var myNFI = CultureInfo.InvariantCulture.NumberFormat;
                string valueTmp = value.ToString();
                valueTmp = valueTmp.Replace(",", ".");
                // Commas become dots first, so "8,5" gives a top margin of 8.5.
                double desiredValue = Double.Parse(valueTmp, myNFI);

                // With a current margin of (6,0,3,4), a value of "10" and no left key, the result
                // is (6,10,3,4).
                Thickness currentValue = _element.Margin;

                string left = "";

                // The left value is looked up only when a left property exists and has a key;
                // otherwise the element's current left margin is kept.
                if (_leftProperty != null && !string.IsNullOrEmpty(_leftProperty.Key))
                {
                    left = _modelManagerReference.ResolveModelKey(_leftProperty.Key).ToString();
                }

                if (string.IsNullOrEmpty(left))
                {
                    // An empty resolved left value keeps the element's current left margin.
                    return new Thickness(currentValue.Left, desiredValue, currentValue.Right, currentValue.Bottom);
                }
                // The left value is parsed like the top value above; a FormatException here resets
                // the whole margin to zero.
                return new Thickness(Double.Parse(left.Replace(",", "."), myNFI), desiredValue, currentValue.Right, currentValue.Bottom);

            }
            catch (FormatException exFormat)
            {
                Log.Write (SeverityEnum.ERROR,"Number value has wrong format (string2margintop) " + exFormat.Message);
                return new Thickness(); 
            }
            catch (Exception ex)
            {
                Log.Write (SeverityEnum.ERROR,"Exception during conversion string2margintop " + ex.Message);
                return new Thickness(); 
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Doubles pass back unchanged and anything else gives 0.0; no string is rebuilt from a
            // Thickness.
            if (value is Double)
            {
                return value;
            }
            else
            {
                return 0.0;
            }
        }
    }
}
