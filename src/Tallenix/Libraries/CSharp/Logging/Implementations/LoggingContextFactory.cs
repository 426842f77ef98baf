using Tallenix.Libraries.CSharp.Logging.Abstractions;
using Tallenix.Libraries.CSharp.Logging.Abstractions.Models;
using Microsoft.AspNetCore.Http;

namespace Tallenix.Libraries.CSharp.Logging.Implementations;

/// <summary>
/// Caches the first built context, so it must live per request; a longer lifetime would reuse one
/// endpoint's settings for others.
/// </summary>
public class LoggingContextFactory : ILoggingContextFactory
{
    private readonly IHttpContextAccessor _accessor;
    private readonly ILoggingSettings _settings;

    private ILoggingContext _context;

    public LoggingContextFactory(IHttpContextAccessor accessor, ILoggingSettings settings)
    {
        _accessor = accessor;
        _settings = settings;
    }

    ILoggingContext ILoggingContextFactory.Get()
    {
        if (_context != null)
        {
            return _context;
        }

        _context = BuildContext();

        return _context;
    }

    private ILoggingContext BuildContext()
    {
        var settings = GetSettings();

        if (settings == null)
        {
            return LoggingContext.NoLog();
        }

        return LoggingContext.Log(settings);
    }

    /// <summary>
    /// Starts from a copy of the global settings and layers endpoint attributes on top.
    /// </summary>
    private ILoggingSettings GetSettings()
    {
        // Without an HTTP context, null leads to a no-log context.
        var httpContext = _accessor?.HttpContext;

        if (httpContext == null)
        {
            return null;
        }

        var endpoint = httpContext.GetEndpoint();
        var settings = new LoggingSettings()
        {
            RequestUrl = _settings.RequestUrl,
            RequestQuery = _settings.RequestQuery,
            RequestHeaders = _settings.RequestHeaders,
            RequestBody = _settings.RequestBody,

            ResponseHeaders = _settings.ResponseHeaders,
            ResponseBody = _settings.ResponseBody,

            RoutingDebug = _settings.RoutingDebug,
            SaveToS3 = _settings.SaveToS3,

            S3Options = _settings.S3Options,
            Bucket = _settings.Bucket
        };

        // The S3 attribute replaces only SaveToS3 and applies even without a LoggingAttribute.
        var s3Attribute = endpoint?.Metadata.GetMetadata<LoggingS3Attribute>();

        if (s3Attribute != null)
        {
            settings.SaveToS3 = s3Attribute.SaveToS3;
        }

        var loggingAttribute = endpoint?.Metadata.GetMetadata<LoggingAttribute>();

        if (loggingAttribute == null)
        {
            return settings;
        }

        // Only levels explicitly set on the attribute replace global ones; an explicit None turns
        // a part off.
        settings.RequestUrl = loggingAttribute.RequestUrlIsDefault ? _settings.RequestUrl : loggingAttribute.RequestUrl;
        settings.RequestQuery = loggingAttribute.RequestQueryIsDefault ? _settings.RequestQuery : loggingAttribute.RequestQuery;
        settings.RequestHeaders = loggingAttribute.RequestHeadersIsDefault ? _settings.RequestHeaders : loggingAttribute.RequestHeaders;
        settings.RequestBody = loggingAttribute.RequestBodyIsDefault ? _settings.RequestBody : loggingAttribute.RequestBody;

        settings.ResponseHeaders = loggingAttribute.ResponseHeadersIsDefault ? _settings.ResponseHeaders : loggingAttribute.ResponseHeaders;
        settings.ResponseBody = loggingAttribute.ResponseBodyIsDefault ? _settings.ResponseBody : loggingAttribute.ResponseBody;

        return settings;
    }
}
