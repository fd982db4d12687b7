/*
 * Typed views over two key-value models, one describing the client device and one describing the
 * user. Each getter reads a raw string from its model by a fixed name and parses it again on every
 * access, so a change in the model shows up on the next read. Numbers are parsed with en-US rules,
 * so a dot is the decimal separator. A missing or malformed value does not throw; the getter
 * returns its own default, which is often 1.0. Layout code combines the two, for example by
 * multiplying the client and user font heights.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using UIProtocolServer.Core.Interfaces;
using UIProtocolServer.Utils;

namespace WelneTec.TelnoVan.TelnoVan.Context
{
    /// <summary>
    /// ClientProps cover the properties if the client itself
    /// </summary>
    public class ClientProperties
    {

        /// <summary>
        /// All client values are read from this model by name through GetModelValue.
        /// </summary>
        private readonly IModel _clientPropertiesModel;

        public ClientProperties(IModel clientPropertiesModel)
        {
            _clientPropertiesModel = clientPropertiesModel;
        }

        public IModel Model
        {
            get { return _clientPropertiesModel; }
        }

        /// <summary>
        /// Returns the raw stored string, and every typed getter below builds on it. If the model
        /// answers an unknown name with null, the parse inside each getter throws within its try
        /// and the getter returns its default.
        /// </summary>
        public string GetProperty(string name)
        {
            return _clientPropertiesModel.GetModelValue(name);
        }

        #region attributes

        /// <summary>
        /// Returned as stored, without parsing. Layout sends it to the client as client.id.
        /// </summary>
        public string Id
        {
            get { return GetProperty("id"); }
        }

        /// <summary>
        /// Parsed with en-US rules, so "0.75" reads as 0.75 even when the server culture uses a
        /// comma. On failure the exception is logged and 1.0 is returned.
        /// </summary>
        public double MaximumContrast
        {
            get
            {
                var val = GetProperty("maximum_contrast");
                try
                {
                    return Double.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return 1.0;
                }

            }
        }
        /// <summary>
        /// Same parsing as MaximumContrast, with a default of 1.0.
        /// </summary>
        public double MaximumBrightness
        {
            get
            {
                var val = GetProperty("maximum_brightness");
                try
                {
                    return Double.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return 1.0;
                }

            }
        }

        /// <summary>
        /// the maximum possible line width of the client device
        /// 1.0 = good vision and germany av. standard thickness (0.4mm)
        /// </summary>
        public double LineWidth
        {
            // Unlike the other getters, this one returns 1 on a parse failure without logging the
            // exception.
            get
            {
                var val = GetProperty("line_width");
                try
                {
                    return Double.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);
                }
                catch (Exception)
                {
                    return 1;
                }

            }
        }

        /// <summary>
        /// Parsed by the WPF Size.Parse from a width and height pair, for instance "320,240". A
        /// failure gives a 0 × 0 size.
        /// </summary>
        public Size TargetSize
        {
            get
            {
                var val = GetProperty("target_size");
                try
                {
                    return Size.Parse(val);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return new Size(0, 0);
                }
            }
        }

        /// <summary>
        /// the  maximum possible font size of the client device
        /// 1.0 = 12pt good vision and av. standard (German)
        /// </summary>
        public double FontHeight
        {
            // Layout multiplies this by the user's FontHeight. The default of 1 leaves the user
            // factor unchanged: a user value of 1.5 then gives 1.5 × 1 = 1.5, which Layout rounds
            // up to 2.
            get
            {
                string val = GetProperty("font_height");
                try
                {
                    return Double.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return 1;
                }
            }
        }

        /// <summary>
        /// maximum output sound volume l. the client device
        /// </summary>
        public double SoundVolume
        {
            // Sound and speech volume both use the same parse-or-default pattern and fall back to
            // 1.
            get
            {
                string val = GetProperty("sound_volume");
                try
                {
                    return Double.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return 1;
                }
            }
        }

        /// <summary>
        /// maximum output speech volume l. the client device
        /// </summary>

        public double SpeechVolume
        {
            get
            {
                string val = GetProperty("speech_volume");
                try
                {
                    return Double.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return 1;
                }
            }
        }

        /// <summary>
        /// the  maximum possible key size of the client device
        /// 1.0 = 2cm good vision and av. standard (German)
        /// </summary>
        public double KeySize
        {
            // Falls back to 1 when the key_size entry cannot be parsed.
            get
            {

                var val = GetProperty("key_size");
                try
                {
                    return Double.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return 1;
                }
            }
        }


        public double MinimalUserHeight
        {
            get
            {

                // Falls back to 1 when the minimal_user_height entry cannot be parsed.
                var val = GetProperty("minimal_user_height");
                try
                {
                    return Double.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return 1;
                }
            }
        }


        #endregion

        /// <summary>
        /// Unlike the model-backed values, available width and height are plain stored values. They
        /// stay 0 until some caller sets them.
        /// </summary>
        public Int32 AvailableWidth
        {
            get;
            set;
        }

        public Int32 AvailableHeight
        {
            get;
            set;
        }

        /// <summary>
        /// Screen size is parsed as a whole number, so "800.5" fails to parse and the fallback of
        /// 640 is returned.
        /// </summary>
        public Int32 ScreenWidth
        {
            get
            {
                var val = GetProperty("screen_width");
                try
                {
                    return Int32.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return 640;
                }
            }
        }

        public Int32 ScreenHeight
        {
            get
            {
                var val = GetProperty("screen_height");
                try
                {
                    return Int32.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return 640;
                }
            }
        }

        /// <summary>
        /// Parsed as a whole number like the screen dimensions, with the same fallback of 640.
        /// </summary>
        public Int32 ScreenDpi
        {
            get
            {
                var val = GetProperty("screen_dpi");
                try
                {
                    return Int32.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return 640;
                }
            }
        }

        /// <summary>
        /// Splits a space-separated list; for example, "button input text" gives three entries.
        /// Doubled spaces produce empty entries. A failure, such as a null value, returns null
        /// rather than an empty list.
        /// </summary>
        public List<String> SupportedElements
        {
            get
            {
                var val = GetProperty("supported_elements");
                try
                {
                    return new List<string>(val.Split(' '));
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Boolean.Parse accepts only "true" or "false" in any letter case, with optional
        /// surrounding whitespace. So "1" or "yes" is logged and reported as false.
        /// </summary>
        public Boolean IsTouchscreen
        {
            get
            {
                var val = GetProperty("is_touchscreen");
                try
                {
                    return Boolean.Parse(val);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Uses the same true/false parsing; an unreadable value means false.
        /// </summary>
        public Boolean IsMultitouch
        {
            get
            {
                var val = GetProperty("is_multitouch");
                try
                {
                    return Boolean.Parse(val);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Uses the same true/false parsing; an unreadable value means false.
        /// </summary>
        public Boolean HasKeyboard
        {
            get
            {
                var val = GetProperty("has_keyboard");
                try
                {
                    return Boolean.Parse(val);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Uses the same true/false parsing; an unreadable value means false.
        /// </summary>
        public Boolean HasMouse
        {
            get
            {
                var val = GetProperty("has_mouse");
                try
                {
                    return Boolean.Parse(val);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return false;
                }
            }
        }

    }

    /// <summary>
    /// Read-side view of the user profile model. It mirrors ClientProperties, with its own names
    /// and defaults.
    /// </summary>
    public class UserProperties
    {

        private readonly IModel _userPropertiesModel;

        public UserProperties(IModel userPropertiesModel)
        {
            _userPropertiesModel = userPropertiesModel;
        }

        public IModel Model
        {
            get { return _userPropertiesModel; }
        }

        public String GetProperty(string name)
        {
            return _userPropertiesModel.GetModelValue(name);
        }

        /// <summary>
        /// Collects every model entry whose name starts with the prefix and copies its name, key
        /// and string value into a new Property. For example, "language." picks up all entries read
        /// by LanguageKnowledge. The match uses StartsWith, which is case-sensitive and
        /// culture-sensitive. An empty prefix matches every entry, and no match gives an empty
        /// list.
        /// </summary>
        public List<Property> GetProperties(string prefix)
        {
            var returnValue = new List<Property>();
            foreach (var item in _userPropertiesModel.Values)
            {
                if (item.Name.StartsWith(prefix))
                {
                    returnValue.Add(new Property(item.Name, item.Key, item.Value.ToString()));
                }
            }
            return returnValue;
        }

        #region attributes

        /// <summary>
        /// unique id
        /// </summary>
        public string Id
        {
            // Returned as stored, without parsing.
            get { return GetProperty("id"); }
        }



        /// <summary>
        /// Minimum contrast ratio that should be available for the user.
        /// (minimal_constrast/maximum_constrast)
        /// 1.0 = no constrasts
        /// </summary>
        public double Contrast
        {
            // Falls back to 1.0 when the contrast entry cannot be parsed.
            get
            {
                var val = GetProperty("contrast");
                try
                {
                    return Double.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return 1.0;
                }

            }
        }

        /// <summary>
        /// Minimum brightness ratio that should be available for the user.
        /// (minimal_brightness / maximum_brightness)
        /// 1.0 no brightnesses
        /// </summary>
        public double Brightness
        {
            // Falls back to 1.0 when the brightness entry cannot be parsed.
            get
            {
                var val = GetProperty("brightness");
                try
                {
                    return Double.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return 1.0;
                }

            }
        }



        /// <summary>
        /// the minimum line width in mm that should be readable by the user.
        /// 1.0 means 0.4mm which is the average size in germany.
        /// </summary>
        public double LineWidth
        {
            // Falls back to 1.0 when the line_width entry cannot be parsed.
            get
            {
                var val = GetProperty("line_width");
                try
                {
                    return Double.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return 1.0;
                }

            }
        }

        /// <summary>
        /// the size of elements in are which is sufficient for the user (ratio to avag element size)
        /// </summary>
        public double TargetSize
        {
            // Unlike most user values, an unreadable target size falls back to 0 rather than 1.0.
            get
            {
                var val = GetProperty("target_size");
                try
                {
                    return Double.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return 0;
                }
            }
        }


        /// <summary>
        /// the minimum font size that should be readable by the user.
        /// 1.0 means 12pt which is the average size in germany.
        /// </summary>
        public double FontHeight
        {
            // Layout multiplies this by the client's FontHeight. The default of 1.0 keeps the
            // client value unchanged; for example, client 1.4 × 1.0 rounds up to 2.
            get
            {
                var val = GetProperty("font_height");
                try
                {
                    return Double.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return 1.0;
                }

            }
        }

        /// <summary>
        /// the minimum output sound strength that should be heard
        /// 1.0 means average strength in uk.
        /// </summary>
        public double SoundVolume
        {
            // Falls back to 1.0 when the sound_volume entry cannot be parsed.
            get
            {

                var val = GetProperty("sound_volume");
                try
                {
                    return Double.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return 1.0;
                }
            }
        }

        /// <summary>
        /// the minimum output speech strength that should be heard
        /// 1.0 means average strength in uk
        /// </summary>

        public double SpeechVolume
        {
            // Falls back to 1.0 when the speech_volume entry cannot be parsed.
            get
            {

                var val = GetProperty("speech_volume");
                try
                {
                    return Double.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return 1.0;
                }
            }
        }

        /// <summary>
        /// size of a finger
        /// </summary>
        public double KeySize
        {
            // Key size, key press time and hand tremble all parse the same way and fall back to
            // 1.0.
            get
            {

                var val = GetProperty("key_size");
                try
                {
                    return Double.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return 1.0;
                }
            }
        }

        /// <summary>
        /// time a finger needs to rest on a key
        /// </summary>
        public double KeyPressTime
        {
            get
            {

                var val = GetProperty("key_press_time");
                try
                {
                    return Double.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);

                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return 1.0;
                }
            }
        }

        /// <summary>
        /// deviation between input and actual press position
        /// </summary>
        public double HandTremble
        {
            get
            {
                var val = GetProperty("hand_tremble");
                try
                {
                    return Double.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return 1.0;
                }
            }
        }

        /// <summary>
        /// One hand, no hand and blind are true/false flags. Anything Boolean.Parse rejects is
        /// logged and read as false.
        /// </summary>
        public Boolean OneHand
        {
            get
            {
                var val = GetProperty("one_hand");
                try
                {
                    return Boolean.Parse(val);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return false;
                }
            }
        }


        public Boolean NoHand
        {
            get
            {
                var val = GetProperty("no_hand");
                try
                {
                    return Boolean.Parse(val);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return false;
                }
            }
        }

        public Boolean Blind
        {
            get
            {
                var val = GetProperty("blind");
                try
                {
                    return Boolean.Parse(val);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return false;
                }
            }
        }


        /// <summary>
        /// The users body height in mm
        /// </summary>
        public double BodyHeight
        {
            // Parsed like the other numeric values, with a default of 1.0.
            get
            {
                var val = GetProperty("body_height");
                try
                {
                    return Double.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return 1.0;
                }
            }
        }

        /// <summary>
        /// A true/false flag that defaults to false when the entry cannot be parsed.
        /// </summary>
        public Boolean InWheelChair
        {
            get
            {
                var val = GetProperty("in_wheelchair");
                try
                {
                    return Boolean.Parse(val);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// The info_* entries that follow are parsed as numbers in the same way, and each falls
        /// back to 1.0.
        /// </summary>
        public double InfoText
        {
            get
            {
                var val = GetProperty("info_text");
                try
                {
                    return Double.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return 1.0;
                }
            }
        }

        public double InfoPicture
        {
            get
            {
                var val = GetProperty("info_picture");
                try
                {
                    return Double.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return 1.0;
                }
            }
        }

        public double InfoColors
        {
            get
            {
                var val = GetProperty("info_colors");
                try
                {
                    return Double.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return 1.0;
                }
            }
        }

        public double InfoSound
        {
            get
            {
                var val = GetProperty("info_sound");
                try
                {
                    return Double.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);

                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return 1.0;
                }
            }
        }

        public double InfoSpeech
        {
            get
            {
                var val = GetProperty("info_speech");
                try
                {
                    return Double.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return 1.0;
                }
            }
        }

        public double InfoSimpleHaptic
        {
            get
            {
                var val = GetProperty("info_simple_haptic");
                try
                {
                    return Double.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return 1.0;
                }
            }
        }

        public double InfoBrailleCode
        {
            get
            {
                var val = GetProperty("info_braile_code");
                try
                {
                    return Double.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);

                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return 1.0;
                }
            }
        }

        /// <summary>
        /// Parsed as a number, with a default of 1.0.
        /// </summary>
        public double ICQuotient
        {
            get
            {
                var val = GetProperty("ic_quocient");
                try
                {
                    return Double.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);
                }
                catch (Exception ex)
                {
                    Log.WriteException(ex);
                    return 1.0;
                }
            }
        }

        /// <summary>
        /// Looks up a per-language entry named language.&lt;code&gt;; for example, code "en" reads
        /// language.en. An unknown or unreadable entry returns 0.0, so a missing language counts as
        /// no knowledge at all.
        /// </summary>
        public double LanguageKnowledge(string code)
        {
            var val = GetProperty(String.Format("language.{0}", code));
            try
            {
                return Double.Parse(val, CultureInfo.GetCultureInfo("en-US").NumberFormat);
            }
            catch (Exception ex)
            {
                Log.WriteException(ex);
                return 0.0;
            }
        }

        #endregion

    }
}
