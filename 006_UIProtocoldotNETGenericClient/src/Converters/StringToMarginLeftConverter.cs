/*
 * Converts a bound string into the left margin of a given element, keeping that element's current
 * right and bottom margins. The top margin is taken from the model value behind the top property's
 * key, resolved through the model manager, or from the element's current top margin when there is
 * no such property, key or value. "N/A" gives an all-zero margin, as does any parse failure or
 * other exception, which is also logged. StringToMarginTopConverter is the mirror image with left
 * and top swapped.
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

    public class StringToMarginLeftConverter : IValueConverter
    {
        
        /// <summary>
        /// The element whose current margin supplies the sides this converter does not set; it is
        /// read on every conversion.
        /// </summary>
        private readonly FrameworkElement _element;
        /// <summary>
        /// Resolves the top property's key to its current model value.
        /// </summary>
        private ModelManager _modelManagerReference;
        /// <summary>
        /// May be null; then the element's own top margin is kept.
        /// </summary>
        private IProperty _topProperty;

        public StringToMarginLeftConverter(FrameworkElement element, ModelManager modelManagerReference, IProperty topProperty)
        {
            _element = element;
            _modelManagerReference = modelManagerReference;
            _topProperty = topProperty;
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
                // Commas become dots first, so "12,5" gives a left margin of 12.5.
                double desiredValue = Double.Parse(valueTmp, myNFI);
                
                // With a current margin of (0,5,3,4), a value of "10" and no top key, the result
                // is (10,5,3,4).
                Thickness currentValue = _element.Margin;

                string top = "";

                // The top value is looked up only when a top property exists and has a key;
                // otherwise the element's current top margin is kept.
                if (_topProperty != null && !string.IsNullOrEmpty(_topProperty.Key))
                {
                    top = _modelManagerReference.ResolveModelKey(_topProperty.Key).ToString();
                }

                if(string.IsNullOrEmpty(top))
                {
                    // An empty resolved top value keeps the element's current top margin.
                    return new Thickness(desiredValue, currentValue.Top, currentValue.Right, currentValue.Bottom);
                }
                // The top value is parsed like the left value above; a FormatException here resets
                // the whole margin to zero.
                return new Thickness(desiredValue, Double.Parse(top.Replace(",", "."), myNFI), currentValue.Right, currentValue.Bottom);
                
            }
            catch (FormatException exFormat)
            {
                Log.Write (SeverityEnum.ERROR,"Number value has wrong format (string2marginleft) " + exFormat.Message);
                return new Thickness(); 
            }
            catch (Exception ex)
            {
                Log.Write (SeverityEnum.ERROR,"Exception during conversion string2marginleft " + ex.Message);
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
