using Microsoft.Extensions.Logging;

namespace Tallenix.Libraries.CSharp.Logging.Implementations;

/// <summary>
/// Per-endpoint override; any level left unset falls back to the global setting.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class LoggingAttribute : Attribute
{
    private LogLevel? _requestUrl;
    private LogLevel? _requestQuery;
    private LogLevel? _requestHeaders;
    private LogLevel? _requestBody;

    private LogLevel? _responseHeaders;
    private LogLevel? _responseBody;

    /// <summary>
    /// Leaves every level unset, so all parts inherit the global settings.
    /// </summary>
    public LoggingAttribute()
    {
    }

    /// <summary>
    /// Sets every part to one level, overriding all global levels.
    /// </summary>
    public LoggingAttribute(LogLevel level)
    {
        _requestUrl = level;
        _requestQuery = level;
        _requestHeaders = level;
        _requestBody = level;

        _responseHeaders = level;
        _responseBody = level;
    }

    public LogLevel RequestUrl
    {
        // An unset level reads as None; use the IsDefault flags to tell unset from an explicit
        // None.
        get => _requestUrl ?? LogLevel.None;
        set => _requestUrl = value;
    }

    public LogLevel RequestQuery
    {
        get => _requestQuery ?? LogLevel.None;
        set => _requestQuery = value;
    }

    public LogLevel RequestHeaders
    {
        get => _requestHeaders ?? LogLevel.None;
        set => _requestHeaders = value;
    }

    public LogLevel RequestBody
    {
        get => _requestBody ?? LogLevel.None;
        set => _requestBody = value;
    }

    public LogLevel ResponseHeaders
    {
        get => _responseHeaders ?? LogLevel.None;
        set => _responseHeaders = value;
    }

    public LogLevel ResponseBody
    {
        get => _responseBody ?? LogLevel.None;
        set => _responseBody = value;
    }

    /// <summary>
    /// True when the level was never assigned, letting the factory fall back to global settings.
    /// </summary>
    public bool RequestUrlIsDefault => _requestUrl == null;
    public bool RequestQueryIsDefault => _requestQuery == null;
    public bool RequestHeadersIsDefault => _requestHeaders == null;
    public bool RequestBodyIsDefault => _requestBody == null;

    public bool ResponseHeadersIsDefault => _responseHeaders == null;
    public bool ResponseBodyIsDefault => _responseBody == null;
}
