using System.Windows;
using UIProtocolServer.Core.Interfaces;

namespace WelneTec.TelnoVan.TelnoVan.Context
{
    /// <summary>
    /// A context labeled a visual system environment.
    /// 
    /// Context, which should produce a description of the device on which the application is running is part of the estimation system. 
    /// The user may have a pocket size device, the second user may use a hi-resolution plasma screen and the third one a medium size laptop. Information about these context of clients, their configuration and their previleges have an influence on information presentation, or on effects of the system. ... Facility, which introduces context of clients says that user with PocketPC it opens an application, that uses all the screen and uses touch sensitive style of a graphical user interface. The second one a desktop user obtains a graphical user interface enabling mouse interaction, but with many gadgets by Kinect. Example on a montage diary displays PocketPC user only a digest of a plan created by the desktop user whilst a desktop user sees the whole plan including rezidents assignments and marks about a patient conditions got pouring the night.
    /// </summary>
    public class Context
    {
        /// <summary>
        /// A client properties structure.
        /// </summary>
        private readonly ClientProperties _clientProperties;

        /// <summary>
        /// A properties of an user structure.
        /// </summary>
        private readonly UserProperties _userProperties;


        /// <summary>
        /// A properties of the environment structure. The properties are initialized with zero, but are 
        /// changeable by calling an updating method and supplay the client with particular URI.
        /// (esspecialy TimeTabula is foreseen.)
        /// </summary>
        private readonly EnvironmentProperties _environmentProperties;

        private readonly IUIPClient _uipClientReference;
        private readonly IModelManager _modelManager;

        public Context(ClientProperties clientProperties, UserProperties userProperties, EnvironmentProperties environmentProperties, IUIPClient uipClient, IModelManager modelManager)
        {
            _clientProperties = clientProperties;
            _modelManager = modelManager;
            _userProperties = userProperties;
            _environmentProperties = environmentProperties;
            _uipClientReference = uipClient;
        }

        public IModelManager ModelManager
        {
            get { return _modelManager; }
        }

        /// <summary>
        /// getter for the environment pproperties structure.
        /// </summary>
        public EnvironmentProperties EnvironmentProperties
        {
            get { return _environmentProperties; }
        }


        /// <summary>
        /// getter for the user pproperties structure.
        /// </summary>
        public UserProperties UserProperties
        {
            get { return _userProperties; }
        }

        /// <summary>
        /// getter for the client pproperties structure.
        /// </summary>
        public ClientProperties ClientProperties
        {
            get { return _clientProperties; }
        }

        public IUIPClient UIPClientReference
        {
            get { return _uipClientReference; }
        }

        public double LineWidthResolved
        {
            get
            {
                // Client values are scaled by user factors, e.g. a client line width of 2 times a
                // user factor of 1.5 gives 3.
                return _clientProperties.LineWidth*_userProperties.LineWidth;
            }
        }

        public Size TargetSizeResolved
        {
            get
            {
                // Both dimensions are scaled by the same single user factor, e.g. a 40x30 target
                // times 1.5 gives 60x45.
                return new Size(_clientProperties.TargetSize.Width*_userProperties.TargetSize,
                                           _clientProperties.TargetSize.Height*_userProperties.TargetSize);
            }
        }

        public double FontHeightResolved
        {
            get
            {
                return _clientProperties.FontHeight*_userProperties.FontHeight;
            }
        }

        public double KeySizeResolved
        {
            get {
                return _clientProperties.KeySize*_userProperties.KeySize;
            }
        }
    }


    /// <summary>
    /// A structure able to hold all properties annotating restrains in the environment. For example 
    /// the location, light, season, actual state of the user (blacked, convalescent, sleeping, doing), abilities (psychic and physical), the properties
    /// presence of other (speaking) user. 
    /// </summary>
    public class EnvironmentProperties
    {
        private readonly IModel _environmentPropertiesModel;


        public EnvironmentProperties(IModel environmentPropertiesModel)
        {
            _environmentPropertiesModel = environmentPropertiesModel;
        }

        /// <summary>
        /// Properties aggregator reference
        /// </summary>
        public IModel Model
        {
            get { return _environmentPropertiesModel; }
        }

        /// <summary>
        /// Reads straight from the model; missing names behave as the model defines.
        /// </summary>
        public string GetProperty(string name)
        {
            return _environmentPropertiesModel.GetModelValue(name);
        }
    }
}
