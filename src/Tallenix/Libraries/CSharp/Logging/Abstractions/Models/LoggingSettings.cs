using Tallenix.Libraries.CSharp.ObjectStorage.S3.Abstractions.Models;
using Microsoft.Extensions.Logging;

namespace Tallenix.Libraries.CSharp.Logging.Abstractions.Models;

public class LoggingSettings : ILoggingSettings
{
    /// <summary>
    /// Defaults turn off all recording, routing debug and S3 upload.
    /// </summary>
    public LoggingSettings()
    {
        RequestUrl = LogLevel.None;
        RequestQuery = LogLevel.None;
        RequestHeaders = LogLevel.None;
        RequestBody = LogLevel.None;

        ResponseHeaders = LogLevel.None;
        ResponseBody = LogLevel.None;

        RoutingDebug = false;

        SaveToS3 = false;

        S3Options = null;
        Bucket = null;
    }

    public LogLevel RequestUrl { get; set; }
    public LogLevel RequestQuery { get; set; }
    public LogLevel RequestHeaders { get; set; }
    public LogLevel RequestBody { get; set; }

    public LogLevel ResponseHeaders { get; set; }
    public LogLevel ResponseBody { get; set; }

    public bool RoutingDebug { get; set; }

    public bool SaveToS3 { get; set; }

    public ObjectStorageS3ServiceOptions S3Options { get; set; }

    public string Bucket { get; set; }
}
