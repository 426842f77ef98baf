using Tallenix.Libraries.CSharp.ObjectStorage.S3.Abstractions.Models;
using Microsoft.Extensions.Logging;

namespace Tallenix.Libraries.CSharp.Logging.Abstractions;

public interface ILoggingSettings
{
    /// <summary>
    /// A part is recorded only when its level is not None.
    /// </summary>
    LogLevel RequestUrl { get; }
    LogLevel RequestQuery { get; }
    LogLevel RequestHeaders { get; }
    LogLevel RequestBody { get; }

    LogLevel ResponseHeaders { get; }
    LogLevel ResponseBody { get; }

    bool RoutingDebug { get; }

    bool SaveToS3 { get; }

    ObjectStorageS3ServiceOptions S3Options { get; }
    string Bucket { get; }
}
