using System.Collections.Generic;
using garrovex.UCH.UIProtocolUIPM.ModelHandling;

namespace garrovex.UCH.UIProtocolUIPM.UIProtocolServer
{
    /// <summary>
    /// Repräsentiert die Client-Informationen, die der Client
    /// mit dem Clientproxy austauschen kann.
    /// Der Gali-Application-Server bearbeitet diese Daten als Proxy für den Client
    /// </summary>
    public class ClientInfo
    {

        #region attribute
        /// <summary>
        /// _clientClass
        /// </summary>
        private readonly string _clientClass;
       
        /// <summary>
        /// _id
        /// </summary>
        private string _id;
        /// <summary>
        /// _userName
        /// </summary>
        private string _userName;
        /// <summary>
        /// _userPassword
        /// </summary>
        private string _userPassword;
        /// <summary>
        /// _screenWidth
        /// </summary>
        private int _screenWidth;
        /// <summary>
        /// _screenHeight
        /// </summary>
        private int _screenHeight;
        /// <summary>
        /// _layouts
        /// </summary>
        private string _layouts;

        /// <summary>
        /// _containers
        /// </summary>
        private string _containers;
        /// <summary>
        /// _elements
        /// </summary>
        private string _elements;
        /// <summary>
        /// _interpolators
        /// </summary>
        private string _interpolators;
        /// <summary>
        /// _animations
        /// </summary>
        private string _animations;

        /// <summary>
        /// _language
        /// </summary>
        private string _language;
        /// <summary>
        /// _persona
        /// </summary>
        private string _persona;
        /// <summary>
        /// _rootInterfaceClass
        /// </summary>
        private string _rootInterfaceClass;
        /// <summary>
        /// _settingsUserName
        /// </summary>
        private string _settingsUserName;
        /// <summary>
        /// _settingsUserPassword
        /// </summary>
        private string _settingsUserPassword;
        /// <summary>
        /// _properties
        /// </summary>
        private readonly Dictionary<string,string> _properties;
        /// <summary>
        /// _screenDpi
        /// </summary>
        private int _screenDpi;
        /// <summary>
        /// _modelManagerReference
        /// </summary>
        private ModelManager _modelManagerReference;
        #endregion

        #region properties
        /// <summary>
        /// ClientClass
        /// </summary>
        public string ClientClass
        {
            get { return _clientClass; }
        }
        /// <summary>
        /// Id
        /// </summary>
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// UserName
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        /// <summary>
        /// UserPassword
        /// </summary>
        public string UserPassword
        {
            get { return _userPassword; }
            set { _userPassword = value; }
        }

        /// <summary>
        /// Screen_width
        /// </summary>
        public int Screen_width
        {
            get { return _screenWidth; }
            set { _screenWidth = value; }
        }

        /// <summary>
        /// Screen_height
        /// </summary>
        public int Screen_height
        {
            get { return _screenHeight; }
            set { _screenHeight = value; }
        }

        /// <summary>
        /// Language
        /// </summary>
        public string Language
        {
            get { return _language; }
        }
        /// <summary>
        /// Layouts
        /// </summary>
        public string Layouts
        {
            get { return _layouts; }
            set { _layouts = value; }
        }
        /// <summary>
        /// RootInterfaceClass
        /// </summary>
        public string RootInterfaceClass
        {
            get { return _rootInterfaceClass; }
        }
        /// <summary>
        /// Settings_userName
        /// </summary>
        public string Settings_userName
        {
            get { return _settingsUserName; }
        }
        /// <summary>
        /// Settings_userPassword
        /// </summary>
        public string Settings_userPassword
        {
            get { return _settingsUserPassword; }
        }
        /// <summary>
        /// Persona
        /// </summary>
        public string Persona
        {
            get { return _persona; }
        }

        /// <summary>
        /// Containers
        /// </summary>
        public string Containers
        {
            get { return _containers; }
            set { _containers = value; }
        }

        /// <summary>
        /// Elements
        /// </summary>
        public string Elements
        {
            get { return _elements; }
            set { _elements = value; }
        }

        /// <summary>
        /// Interpolators
        /// </summary>
        public string Interpolators
        {
            get { return _interpolators; }
            set { _interpolators = value; }
        }

        /// <summary>
        /// Animations
        /// </summary>
        public string Animations
        {
            get { return _animations; }
            set { _animations = value; }
        }

        /// <summary>
        /// Properties
        /// </summary>
        public Dictionary<string, string> Properties
        {
            get { return _properties; }
        }
        /// <summary>
        /// Screen_Dpi
        /// </summary>
        public int Screen_Dpi
        {
            get { return _screenDpi; }
            set { _screenDpi = value; }
        }
        #endregion


        /// <summary>
        /// Sets the property.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void SetProperty(string key, string value)
        {
            // Inserts or overwrites, so setting a key twice never throws.
            if (_properties.ContainsKey(key))
            {
                _properties[key] = value;
            }
            else
            {
                _properties.Add(key,value);
            }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ClientInfo"/> class.
        /// </summary>
        /// <param name="clientClass">The client class.</param>
        /// <param name="modelManagerReference">The model manager reference.</param>
        public ClientInfo(string clientClass, ModelManager modelManagerReference)
        {
            _clientClass = clientClass;
            _properties = new Dictionary<string, string>();
            _modelManagerReference = modelManagerReference;
            // Needs the model manager, so this must run after the reference field is assigned.
            LoadStaticClientInformation();
            
        }


        /// <summary>
        /// Loads the static client information.
        /// </summary>
        private void LoadStaticClientInformation()
        { 
            //load rootinterface
            _rootInterfaceClass = _modelManagerReference.GetResolvedModelValue("igs.client." + _clientClass,
                                                                              "root_interface");        
            _settingsUserName = global::UIProtocolServer.UIProtocolServer.Settings.UserName;
            _settingsUserPassword = global::UIProtocolServer.UIProtocolServer.Settings.UserPassword;
        }


        /// <summary>
        /// Authorizes the specified user.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <returns>True if the given username and password fit the username and password of these <see cref="ClientInfo"/></returns>
        public bool Authorize(string username, string password)
        {
            // Compares the name and the password against those of the server settings; without a
            // user name in the settings every client is let in.
            if ((_settingsUserName == null) || ((username == _settingsUserName) && (password == _settingsUserPassword)))
                return true;
            return false;            
        }

        
    }
}
