/*
 * Holds fixed values for the UI protocol code: buffer sizes and connection limits, file names, XML
 * element, attribute and property names, event names, error codes, and ready-made HTTP and HTML
 * text. The class has only public const fields and no state or methods, so there is no call order
 * to keep, and other code reads the values directly. C# copies const values into each assembly
 * that uses them when that assembly is compiled, so a changed value takes effect elsewhere only
 * after those assemblies are rebuilt. The sizes are written as products: the HTTP buffer is 1024 *
 * 1024 = 1,048,576, the XML buffer 32 * 1024 = 32,768 and the Gal buffer 16 * 1024 = 16,384.
 */
using System;
using System.Linq;

namespace garrovex.BRABEVO.Consts
{
    ///<summary>
    /// All required constants of UI Protocol Module
    ///</summary>  
    public sealed class Consts
    {

        ///<summary>
        /// Null character.
        ///</summary>
        public const byte NullByte = 0x00;

        ///<summary>
        /// iTalkDialog connection balloon tip timeout in [s].
        ///</summary>
        public const int BalloonTipTimeout = 1;
        
        ///<summary>
        /// HTTP client buffer size.
        ///</summary>
        public const int HttpClientBufferSize = 1024 * 1024;

        ///<summary>
        /// Xml client buffer size.
        ///</summary>
        public const int XmlClientBufferSize = 32 * 1024;

        ///<summary>
        /// Gal client buffer size.
        ///</summary>
        public const int GalClientBufferSize = 16 * 1024;

        /// <summary>
        /// Maximal length of protocol header.
        /// </summary>
        public const int HeaderMaxLength = 500;

        ///<summary>
        /// Maximal number of clients connected to XML server.
        ///</summary>
        public const int XmlServerMaxClients = 10;

        ///<summary>
        /// Maximal number of targets connected to XML server.
        ///</summary>
        public const int XmlServerMaxTargets = 10;

        ///<summary>
        /// Maximal number of clients connected to HTTP server.
        ///</summary>
        public const int HttpServerMaxClients = 10;

        ///<summary>
        /// Maximal number of client sockets in client socket pool.
        ///</summary>
        public const int SessionPoolMaxUsers = 20;

        ///<summary>
        /// Maximum count of external properties.
        ///</summary>
        public const int XmlProtocolMaxProperties = 30;

        ///<summary>
        /// Maximum count of internal attributes.
        ///</summary>
        public const int XmlProtocolMaxAttributes = 5;

        ///<summary>
        /// Maximum count of internal items.
        ///</summary>
        public const int XmlProtocolMaxItems = 10;

        ///<summary>
        /// Name of settings file.
        ///</summary>
        public const String SettingsFileName = "settings.xml";

        ///<summary>
        /// Name of external UI Protocol Schema file.
        ///</summary>
        public const String SchemaFileName = "schema.xsd";

        ///<summary>
        /// Name of users file.
        ///</summary>
        public const String UsersFileName = "users.xml";

        ///<summary>
        /// Extension of UI files.
        ///</summary>
        public const string UIExtension = "swf";

        ///<summary>
        /// Xml syntax elements.
        ///</summary>
        public const string XPathEvent = "event";
        /// <summary>
        /// As XPath, a bare name such as "models" selects the child elements of that name under the
        /// current context node. These values match the element names below letter for letter, so
        /// renaming an element in the schema means changing both constants.
        /// </summary>
        public const string XPathModels = "models";
        public const string XPathElements = "elements";
        public const string XPathEvents = "events";
        public const string XPathModel = "model";
        public const string XPathInterface = "interface";
        public const string XPathInterfaces = "interfaces";
        public const string XPathContainer = "container";
        public const string XPathPosition = "position";
        public const string XPathLayout = "layout";
        public const string XPathStyle = "style";
        public const string XPathElement = "element";
        /// <summary>
        /// Two location steps: from the context node into each errors child, then into each error
        /// child of that. The result can hold several nodes or none.
        /// </summary>
        public const string XPathError = "./errors/error";
        /// <summary>
        /// The "./" prefix keeps the match on direct children only, so property elements nested
        /// deeper are not returned.
        /// </summary>
        public const string XPathProperty = "./property";
        public const string XPathProperties = "./properties";
        /// <summary>
        /// Same text as ElementNameBehavior, so a query built from it finds the elements written
        /// under that name.
        /// </summary>
        public const string XPathBehavior = "behavior";

        ///<summary>
        /// Protocol XML element names.
        /// Important: Must be the same as names in XSD schema.
        ///</summary>
        public const string ElementNameUIProtocol = "UIProtocol";
        /// <summary>
        /// XML names are case-sensitive, so these values, the root name included, must match the
        /// schema's spelling and case exactly. Otherwise validated documents will not contain the
        /// elements the code looks for.
        /// </summary>
        public const string ElementNameActions = "actions";
        public const string ElementNameAction = "action";
        public const string ElementNameEvents = "events";
        public const string ElementNameEvent = "event";
        public const string ElementNameContainer = "container";
        public const string ElementNameBehavior = "behavior";
        public const string ElementNameModels = "models";
        public const string ElementNameModel = "model";
        public const string ElementNameInterfaces = "interfaces";
        public const string ElementNameInterface = "interface";
        public const string ElementNameElement = "element";
        public const string ElementNameLayout = "layout";
        public const string ElementNameErrors = "errors";
        public const string ElementNameError = "error";
        public const string ElementNameProperty = "property";
        public const string ElementNameProperties = "properties";
        public const string ElementNamePosition = "position";
        public const string ElementNameStyle = "style";

        ///<summary>
        ///Protocol XML attribute definitions.
        ///Important: Must be the same as names in XSD schema.
        ///</summary>
        public const string AttributeValueServerProperties = "server.properties";
        /// <summary>
        /// Property and attribute name constants share text ("name", "value", "id", "class",
        /// "type"). They are still kept apart because one names an attribute and the other a
        /// property entry.
        /// </summary>
        public const string AttributeNameName = "name";
        public const string AttributeNameValue = "value";
        public const string AttributeNameEvent = "event";
        public const string AttributeNameId = "id";
        public const string AttributeNameClass = "class";
        public const string AttributeNameSeparator = "separator";
        public const string AttributeNameConverter = "converter";
        public const string AttributeNameType = "type";
        /// <summary>
        /// Dots are legal inside XML names, so the dotted port and address keys can be used as
        /// attribute names as written.
        /// </summary>
        public const string AttributeNameHttpPort = "http.port";
        public const string AttributeNameStreamPort = "stream.port";
        public const string AttributeNameStreamAddress = "stream.address";
        public const string AttributeNameUpdate = "update";
        public const string AttributeNameVersion = "version";
        public const string AttributeNameNames = "names";
        public const string AttributeNameValues = "values";
        public const string AttributeNameKeys = "keys";
        public const string AttributeNameDomain = "domain";
        public const string AttributeNameKey = "key";
        public const string AttributeNameTrigger = "trigger";
        public const string AttributeNameAction = "action";
        public const string AttributeNameInterpolation = "interpolation";
        public const string AttributeNameDuration = "duration";
        public const string AttributeNameModel = "model";
        public const string AttributeNameLayout = "layout";
        /// <summary>
        /// Same text as UIExtension, so an extension check and an attribute value check agree while
        /// both stay unchanged.
        /// </summary>
        public const string AttributeValueSwf = "swf";
        public const string AttributeValueMedia = "media";

        /// <summary>
        /// These are attribute values, not names, so they are compared against attribute content
        /// rather than used to look attributes up.
        /// </summary>
        public const string AttributeValuePartial = "partial";
        public const string AttributeValueComplete = "complete";
        public const string AttributeValueInvalidate = "invalidate";
        public const string AttributeValuePersistent = "persistent";

        /// <summary>
        /// Shares the "connection" word with the event names below, but it is a separate attribute
        /// value and matches none of them as a whole string.
        /// </summary>
        public const string AttributeValueConnection = "connection";
        
   
 
        ///<summary>
        /// Protocol XML property definitions.
        /// Important: Must be the same as names in XSD schema.
        ///</summary>
        public const string PropertyNameVersion = "protocol.version";
        /// <summary>
        /// Same value as PropertyNameProtocolElements, and PropertyNameLayouts equals
        /// PropertyNameProtocolLayouts. Either constant of a pair finds the same property, and
        /// changing only one of them would split them.
        /// </summary>
        public const string PropertyNameElements = "protocol.elements";
        public const string PropertyNameLayouts = "protocol.layouts";
        /// <summary>
        /// Same text as AttributeNameId and PropertyNameID, so the id attribute and the id property
        /// use one spelling.
        /// </summary>
        public const string PropertyNameId = "id";
        public const string PropertyNameClass = "class";
        public const string PropertyNameClientClass = "client.class";
        public const string PropertyNameUsername = "user.username";
        public const string PropertyNamePassword = "user.password";
        public const string PropertyNameSeverity = "severity";
        public const string PropertyNameDescription = "destription";
        /// <summary>
        /// PropertyNameType and PropertyNameResourceType are both "type", and
        /// PropertyNameResourceValue equals AttributeNameValue. A lookup keyed only by name cannot
        /// tell such a pair apart.
        /// </summary>
        public const string PropertyNameType = "type";
        public const string PropertyNameSource = "source";
        public const string PropertyNameIconWidth = "icon.width";
        public const string PropertyNameIconHeight = "icon.height";
        public const string PropertyNameIconExtension = "icon.extension";
        public const string PropertyNameLabel = "label";
        /// <summary>
        /// Unlike the dotted names around it, this name and UIIdentifier and ValueReference use
        /// mixed case. Ordinal string comparison, the .NET default for string equality, needs the
        /// exact case.
        /// </summary>
        public const string PropertyNameTargetId = "targetId";
        public const string PropertyNameUIIdentifier = "UIIdentifier";
        public const string PropertyNameIconRawData = "icon.rawData";
        public const string PropertyNameImportance = "importance";
        public const string PropertyNameResourceType = "type";
        public const string PropertyNameResourceValue = "value";
        public const string PropertyNameResourceAt = "at";
        public const string PropertyNameValueReference = "ValueReference";
        public const string PropertyNameStatus = "status";
        public const string PropertyNamePersona = "user.persona";
        public const string PropertyNameLanguage = "user.language";
        public const string PropertyNameError = "error";
        /// <summary>
        /// Width, height and dpi share the "device.screen." prefix, so a prefix test on that text
        /// picks out all three.
        /// </summary>
        public const string PropertyNameDeviceScreenWidth = "device.screen.width";
        public const string PropertyNameDeviceScreenHeight = "device.screen.height";
        public const string PropertyNameDeviceScreenDpi = "device.screen.dpi";

        ///<summary>
        /// Protocol capability property names.
        ///</summary>

        public const string PropertyNameProtocolElements = "protocol.elements";
        /// <summary>
        /// Capability names: each of these dotted keys names one kind of protocol feature.
        /// </summary>
        public const string PropertyNameProtocolContainers = "protocol.containers";
        public const string PropertyNameProtocolLayouts = "protocol.layouts";
        public const string PropertyNameProtocolInterpolators = "protocol.interpolations";
        public const string PropertyNameProtocolAnimations = "protocol.animations";
        /// <summary>
        /// Differs from PropertyNameId only in the case of the identifier. C# identifiers are
        /// case-sensitive, so both compile, and both hold "id".
        /// </summary>
        public const string PropertyNameID = "id";
        
       
        ///<summary>
        /// Predefined property values.
        ///</summary>
        public const string PropertyValueBadUsername = "Username does not exist.";
        /// <summary>
        /// Readable messages whose names mirror the error codes below, for example
        /// PropertyValueBadPassword beside ErrorBadPassword.
        /// </summary>
        public const string PropertyValueBadConnectionData = "Bad format of initial message.";
        public const string PropertyValueBadPassword = "Wrong password";
        public const string PropertyValueUnknownNotification = "Unknown notification.";
        public const string PropertyValueUnknownNotificationEvent = "Unknown notification event.";
        /// <summary>
        /// Plain words rather than dotted keys; the same capitalised text has to be used wherever
        /// they are compared.
        /// </summary>
        public const string PropertyValueWarning = "Warning";
        public const string PropertyValueError = "Error";
        public const string PropertyValueInitialUI = "initialUI";
        public const string PropertyValueUINotAvailable = "Requested UI does not exist and cannot be downloaded from resource server.";
        public const string PropertyValueIconNotAvailable = "Requested Icon does not exist and cannot be downloaded from resource server.";
        public const string PropertyValueUserNotConnected = "User did not send user.connected notification event to UI Protocol Module.";
        public const string PropertyValueOK = "ok";
       
        
        ///<summary>
        /// XML Protocol events.
        ///</summary>
        public const string EventUserConnected = "public.connection.connect";
        /// <summary>
        /// Event names mix dotted and camel-case forms, so compare each one exactly as written.
        /// </summary>
        public const string EventConnectionOk = "connectionOK";
        public const string EventNavigationHome = "navigation.home";
        public const string EventNavigationUI = "navigation.UI";
        public const string EventNavigationTargetList = "navigation.targetList";
        public const string EventVariableChanged = "variableChanged";
        public const string EventCommand = "command";
        public const string EventModelUpdateRequest = "modelRequest";
        /// <summary>
        /// The record event is a prefix of the record-completed event. A StartsWith test on the
        /// shorter name would also match the completed one, so only exact comparison tells them
        /// apart.
        /// </summary>
        public const string EventRecordRequest = "request.voice.record";
        public const string EventRecordCompletedRequest = "request.voice.record.completed";
        /// <summary>
        /// The discovered and disconnected target events differ only in their last segment.
        /// </summary>
        public const string EventTargetDiscovered = "target.discovered";
        public const string EventTargetDisconnected = "target.disconnected";
        public const string EventResourceRequestForElement = "request.resource";
       

        ///<summary>
        /// Protocol syntax constants.
        ///</summary>
        public const string ModelKeySplitter = ":";
        
        
        ///<summary>
        /// UI Protocol Module default values.
        ///</summary>
        public const string UIProtocolDefaultInterfaces = "public.text,public.button,public.container,public.media.image";
        /// <summary>
        /// Splitting on ',' gives two layout names, "public.absolute" and "public.grid"; the
        /// interface list above gives four the same way. Neither list has spaces after its commas,
        /// so the parts need no trimming.
        /// </summary>
        public const string UIProtocolDefaultLayouts = "public.absolute,public.grid";
        public const string UIProtocolDefaultUserName = "";
        public const string UIProtocolDefaultPassword = "";

        ///<summary>
        /// UI Protocol Manager error codes.
        ///</summary>
        public const string ErrorInterfaceClassMissing   = "error.interfaces.ClassMissing";
        /// <summary>
        /// Each code is "error." then a group such as interfaces, login or resource, then a detail.
        /// The alignment padding sits outside the string literals and does not change any value.
        /// </summary>
        public const string ErrorInterfaceNotFound       = "error.interfaces.InterfaceNotFound";
        public const string ErrorBadUsername             = "error.login.BadUsername";
        public const string ErrorBadPassword             = "error.login.BadPassword";
        public const string ErrorBadConnection           = "error.login.BadConnectionData";
        public const string ErrorUnknownNotification     = "error.unknownNotification";
        public const string ErrorUnknownNotificationEvent= "error.unknownNotificationEvent";
        public const string ErrorUINotAvailable          = "error.UINotAvailable";
        public const string ErrorIconNotAvailable        = "error.IconNotAvailable";
        public const string ErrorXmlValidation           = "error.XmlValidation";
        public const string ErrorXmlSchemaValidation     = "error.XmlSchemaValidation";
        public const string ErrorUserNotConnected        = "error.UserNotConnected";
        /// <summary>
        /// Resource codes share the "error.resource." prefix, so a prefix test selects the whole
        /// group.
        /// </summary>
        public const string ErrorResourceWrongSocket     = "error.resource.wrongSocket";
        public const string ErrorResourceWrongRole       = "error.resource.wrongRole";
        public const string ErrorResourceWrongFormat     = "error.resource.wrongFormat";
        public const string ErrorResourceWrongType       = "error.resource.wrongType";
        public const string ErrorResourceNoResponse      = "error.resource.noResponse";
        public const string ErrorResourceUnknownFormat   = "error.resource.unknownFormat";
        public const string ErrorResourceCantDownload    = "error.resource.cantDownload";
        public const string ErrorVariableCannotChange    = "error.variable.cannotChange";
        public const string ErrorCommandCannotExecute    = "error.command.cannotExecute";
        public const string ErrorModelNotFound           = "error.model.notFound";
        public const string ErrorServerNotReady          = "error.server.notRaady";
       

        ///<summary>
        /// HTTP header part constants.
        ///</summary>
        public const string HeaderOk = "HTTP/1.1 200 OK\r\n";
        /// <summary>
        /// Every complete header line ends in CRLF. Adding one more HeaderCRLF after the last
        /// header makes the empty line that HTTP/1.1 uses to end the header block, e.g. HeaderOk,
        /// HeaderServer, content type, length, then HeaderCRLF, then the body.
        /// </summary>
        public const string HeaderServer = "Server: UI Protocol Module (Win32)\r\n";
        public const string HeaderAcceptRanges = "Accept-Ranges: bytes\r\n";        
        /// <summary>
        /// Has no line ending because the number follows. Append the byte count, then HeaderCRLF,
        /// e.g. "Content-Length: " + 2048 + "\r\n".
        /// </summary>
        public const string HeaderContentLength = "Content-Length: ";
        /// <summary>
        /// Keep-Alive parameters: timeout is in seconds and max is the number of requests allowed
        /// on the connection. It goes together with the Connection: Keep-Alive line below.
        /// </summary>
        public const string HeaderKeepAlive = "Keep-Alive: timeout=5, max=100\r\n";
        public const string HeaderConnection = "Connection: Keep-Alive\r\n";
        /// <summary>
        /// Only one of the three Content-Type lines belongs in a response, since each one is a
        /// whole header line.
        /// </summary>
        public const string HeaderContentTypeFlash = "Content-Type: application/x-shockwave-flash\r\n";
        public const string HeaderContentTypeOctetStream = "Content-Type: application/octet-stream\r\n";
        public const string HeaderContentTypeHtml = "Content-Type: text/html\r\n";
        /// <summary>
        /// Used alone it either ends a header whose value was appended, or, after the last header,
        /// ends the header block.
        /// </summary>
        public const string HeaderCRLF = "\r\n";

        ///<summary>
        /// HTML part constants.
        ///</summary>
        public const string HtmlHeader = "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Strict//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd\">\r\n<html xmlns=\"http://www.w3.org/1999/xhtml\" xml:lang=\"cs\" lang=\"cs\">\r\n<head>\r\n<title>garrovex Manager</title>\r\n<meta http-equiv=\"content-type\" content=\"text/html; charset=windows-1250\"  />\r\n<meta http-equiv=\"content-language\" content=\"cs\" />\r\n</head>\r\n<body>\r\n";
        /// <summary>
        /// Closes the body and html elements that HtmlHeader opens, so page content goes between
        /// the two. The header declares a specific code page, so the body should be encoded in that
        /// code page. Content-Length must then count the encoded bytes of header, content and
        /// footer together.
        /// </summary>
        public const string HtmlFooter = "\r\n</body>\r\n</html>";


        ///<summary>
        /// External Protocol Schema file content
        ///</summary>
        public const string SchemaFileContent = "Put hare the content of actual UIProtocol schema";


       ///<summary>
       /// Animation constants.
       ///</summary>
        public const string AnimationTypeImmediate = "public.immediate";
        /// <summary>
        /// Animation names share the "public." prefix used by the default interfaces and layouts.
        /// Color kinds and number kinds are told apart by their second segment.
        /// </summary>
        public const string AnimationTypeDelayed = "public.delayed";
        public const string AnimationTypeColorLinear = "public.color.linear";
        public const string AnimationTypeColorSin = "public.color.sin";
        /// <summary>
        /// The color log name has a capital "Log", while the number log name is lowercase. A
        /// case-sensitive comparison has to use each one as written.
        /// </summary>
        public const string AnimationTypeColorLog = "public.color.Log";
        public const string AnimationTypeColorThru = "public.color.thru";
        public const string AnimationTypeNumberDiscrete = "public.number.discrete";
        public const string AnimationTypeNumberLinear = "public.number.linear";
        public const string AnimationTypeNumberSin = "public.number.sin";
        public const string AnimationTypeNumberLog = "public.number.log";
        /// <summary>
        /// The string animation kinds, roll and random, form a third group next to the color and
        /// number ones.
        /// </summary>
        public const string AnimationTypeStringRoll = "public.string.roll";
        public const string AnimationTypeStringRandom = "public.string.random";
    }
}
