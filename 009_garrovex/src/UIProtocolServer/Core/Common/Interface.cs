using System;

namespace UIProtocolServer.Core.Common
{
    /// <summary>
    /// One concrete interface document, with the file it was read from (or null).
    /// </summary>
    public class Interface
    {
        private readonly string _class;
        private readonly string _content;
        private readonly Uri _sourceFileUri;

        public Interface(string @class, string content, Uri sourceFileUri)
        {
            _class = @class;
            _content = content;
            _sourceFileUri = sourceFileUri;
        }

        public string Class { get { return _class; } }

        public string Content { get { return _content; } }

        public Uri SourceFileUri { get { return _sourceFileUri; } }
    }
}
