/*
 * Lets a method carry its own HTTP logging levels and object storage choice. Each value is stored
 * as nullable, so an unset part can be told apart from a part set to its default value. The
 * getters fall back to LogLevel.None or false. The internal HasCustom flags report which parts
 * were given, either by the level constructor or by named properties.
 */
using Microsoft.Extensions.Logging;

namespace Tallenix.Libraries.CSharp.Logging.Attributes
{
    [AttributeUsage(AttributeTargets.Method)]
    public class HttpLoggingAttribute : Attribute
    {
        /// <summary>
        /// Null means the part was never set; the public getter then reports LogLevel.None.
        /// </summary>
        private LogLevel? _requestExecutingLevel;
        private LogLevel? _requestUrlLevel;
        private LogLevel? _requestQueryLevel;
        private LogLevel? _requestHeadersLevel;
        private LogLevel? _requestBodyLevel;
        private LogLevel? _responseStatusCodeLevel;
        private LogLevel? _responseHeadersLevel;
        private LogLevel? _responseBodyLevel;
        private bool? _useObjectStorage;

        /// <summary>
        /// Leaves every part unset, so each getter falls back to its default and each HasCustom
        /// flag is false.
        /// </summary>
        public HttpLoggingAttribute()
        {
            _requestExecutingLevel = null;
            _requestUrlLevel = null;
            _requestQueryLevel = null;
            _requestHeadersLevel = null;
            _requestBodyLevel = null;
            _responseStatusCodeLevel = null;
            _responseHeadersLevel = null;
            _responseBodyLevel = null;
            _useObjectStorage = null;
        }

        /// <summary>
        /// Sets all eight levels to one value and always assigns the object storage flag, so even
        /// the default false counts as set. Named attribute properties apply after this
        /// constructor: [HttpLogging(LogLevel.Information, ResponseBodyLevel = LogLevel.Debug)]
        /// logs the response body at Debug and every other part at Information.
        /// </summary>
        public HttpLoggingAttribute(LogLevel level, bool useObjectStorage = false)
            : this()
        {
            _requestExecutingLevel = level;
            _requestUrlLevel = level;
            _requestQueryLevel = level;
            _requestHeadersLevel = level;
            _requestBodyLevel = level;
            _responseStatusCodeLevel = level;
            _responseHeadersLevel = level;
            _responseBodyLevel = level;
            _useObjectStorage = useObjectStorage;
        }

        /// <summary>
        /// An explicit None and an unset level read the same here; only
        /// HasCustomRequestExecutingLevel tells them apart.
        /// </summary>
        public LogLevel RequestExecutingLevel
        {
            get => _requestExecutingLevel ?? LogLevel.None;
            set => _requestExecutingLevel = value;
        }
        public LogLevel RequestUrlLevel
        {
            get => _requestUrlLevel ?? LogLevel.None;
            set => _requestUrlLevel = value;
        }
        public LogLevel RequestQueryLevel
        {
            get => _requestQueryLevel ?? LogLevel.None;
            set => _requestQueryLevel = value;
        }
        public LogLevel RequestHeadersLevel
        {
            get => _requestHeadersLevel ?? LogLevel.None;
            set => _requestHeadersLevel = value;
        }
        public LogLevel RequestBodyLevel
        {
            get => _requestBodyLevel ?? LogLevel.None;
            set => _requestBodyLevel = value;
        }
        public LogLevel ResponseStatusCodeLevel
        {
            get => _responseStatusCodeLevel ?? LogLevel.None;
            set => _responseStatusCodeLevel = value;
        }
        public LogLevel ResponseHeadersLevel
        {
            get => _responseHeadersLevel ?? LogLevel.None;
            set => _responseHeadersLevel = value;
        }
        public LogLevel ResponseBodyLevel
        {
            get => _responseBodyLevel ?? LogLevel.None;
            set => _responseBodyLevel = value;
        }

        /// <summary>
        /// An unset value reads as false, which matches the level constructor's default.
        /// </summary>
        public bool UseObjectStorage
        {
            get => _useObjectStorage ?? false;
            set => _useObjectStorage = value;
        }

        /// <summary>
        /// True when the part was set, by the level constructor or by a named property.
        /// </summary>
        internal bool HasCustomRequestExecutingLevel => _requestExecutingLevel != null;
        /// <summary>
        /// Each of these flags works the same way as the one above, for its own part.
        /// </summary>
        internal bool HasCustomRequestUrlLevel => _requestUrlLevel != null;
        internal bool HasCustomRequestQueryLevel => _requestQueryLevel != null;
        internal bool HasCustomRequestHeadersLevel => _requestHeadersLevel != null;
        internal bool HasCustomRequestBodyLevel => _requestBodyLevel != null;
        internal bool HasCustomResponseStatusCodeLevel => _responseStatusCodeLevel != null;
        internal bool HasCustomResponseHeadersLevel => _responseHeadersLevel != null;
        internal bool HasCustomResponseBodyLevel => _responseBodyLevel != null;
        internal bool HasCustomUseObjectStorage => _useObjectStorage != null;
    }
}
