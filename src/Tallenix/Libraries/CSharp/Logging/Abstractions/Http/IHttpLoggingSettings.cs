/*
 * Holds one log level for each request and response part. It also holds whether messages go to
 * object storage and the S3 settings used for that.
 */
using Tallenix.Libraries.CSharp.Logging.Tools.Http;
using Microsoft.Extensions.Logging;

namespace Tallenix.Libraries.CSharp.Logging.Abstractions.Http
{
    public interface IHttpLoggingSettings
    {
        LogLevel RequestExecutingLevel { get; }
        LogLevel RequestUrlLevel { get; }
        LogLevel RequestQueryLevel { get; }
        LogLevel RequestHeadersLevel { get; }
        LogLevel RequestBodyLevel { get; }
        LogLevel ResponseStatusCodeLevel { get; }
        LogLevel ResponseHeadersLevel { get; }
        LogLevel ResponseBodyLevel { get; }
        bool UseObjectStorage { get; }
        HttpLoggingS3Configuration? S3Configuration { get; }

        internal bool NotUseObjectStorage => !UseObjectStorage;
        /// <summary>
        /// Gives false when there is no S3 configuration; otherwise it returns whatever that
        /// configuration reports.
        /// </summary>
        internal bool HasS3Configuration => S3Configuration == null
                ? false
                : S3Configuration.HasConfiguration;
    }
}
