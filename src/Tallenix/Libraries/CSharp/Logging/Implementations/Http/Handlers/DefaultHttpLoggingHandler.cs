using System.Text;
using Tallenix.Libraries.CSharp.Logging.Abstractions.Http;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Tallenix.Libraries.CSharp.Logging.Implementations.Http.Handlers;

/// <summary>
/// The default http logging handler
/// </summary>
internal class DefaultHttpLoggingHandler : IHttpLoggingHandler
{
    /// <summary>
    /// Four spaces go before every logged line, so multi-line values line up under their message.
    /// </summary>
    private const string _tab = "    ";
    
    private readonly ILogger<DefaultHttpLoggingHandler> _logger;

    /// <summary>
    /// Keys in this list are left out of every key-value log entry, compared without regard to
    /// case. The list applies only to formatted text, not to the uploaded message.
    /// </summary>
    private static readonly string[] _prohibitedKeys = new[]
    {
        "Authorization",
        "Cookie",
        "Set-Cookie"
    };
    
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="logger">Logger</param>
    public DefaultHttpLoggingHandler(ILogger<DefaultHttpLoggingHandler> logger)
    {
        _logger = logger;
    }
    
    /// <summary>
    /// Log endpoint
    /// </summary>
    /// <param name="level">Level logging</param>
    /// <param name="context">Logging Context</param>
    public void LogExecuting(LogLevel level, IHttpLoggingContext context)
    {
        // An endpoint is null when routing found no match. In that case the name is logged as
        // null.
        string? endpointName = context.HttpContext.GetEndpoint()?.DisplayName;
        EventId eventId      = new (0, "ExecutingEndpoint");
        _logger.Log(level, eventId, "Executing endpoint '{EndpointName}'", endpointName);
    }

    /// <summary>
    /// Log request url
    /// </summary>
    /// <param name="url">Url</param>
    /// <param name="level">Level logging</param>
    /// <param name="context">Logging Context</param>
    public void LogRequestUrl(string url, LogLevel level, IHttpLoggingContext context)
    {
        string formatted = Format(url);
        _logger.Log(level, "Request query url: {Url}", formatted);
    }

    /// <summary>
    /// Log request query
    /// </summary>
    /// <param name="query">Query parameters</param>
    /// <param name="level">Level logging</param>
    /// <param name="context">Logging Context</param>
    public void LogRequestQuery(IEnumerable<KeyValuePair<string, string>>? query, LogLevel level, IHttpLoggingContext context)
    {
        // A null query is formatted as an empty list.
        string? formatted = Format(query ?? []);
        _logger.Log(level, "Request query parameters: {Query}", formatted);
    }

    /// <summary>
    /// Log request headers
    /// </summary>
    /// <param name="headers">Headers</param>
    /// <param name="level">Level logging</param>
    /// <param name="context">Logging Context</param>
    public void LogRequestHeaders(IEnumerable<KeyValuePair<string, string>>? headers, LogLevel level, IHttpLoggingContext context)
    {
        string? formatted = Format(headers ?? []);
        _logger.Log(level, "Request headers: {Headers}", formatted);
    }

    /// <summary>
    /// Log request body
    /// </summary>
    /// <param name="body">Body</param>
    /// <param name="level">Level logging</param>
    /// <param name="context">Logging Context</param>
    public void LogRequestBody(string body, LogLevel level, IHttpLoggingContext context)
    {
        string formatted = Format(body);
        _logger.Log(level, "Request body: {Body}", formatted);
    }

    /// <summary>
    /// Log response status code
    /// </summary>
    /// <param name="statusCode">Status code</param>
    /// <param name="level">Level logging</param>
    /// <param name="context">Logging Context</param>
    public void LogResponseStatusCode(System.Net.HttpStatusCode statusCode, LogLevel level, IHttpLoggingContext context)
    {
        // The code is logged both as a number and as a name. For example, 404 gives Code "404" and
        // Status "NotFound".
        var statusCodeResponse = new Dictionary<string, string>
        {
            {"Code", $"{(int) statusCode}"},
            {"Status", $"{statusCode}"}
        };
        
        string? formatted = Format(statusCodeResponse);
        _logger.Log(level, "Response status code: {StatusCode}", formatted);
    }

    /// <summary>
    /// Log response headers
    /// </summary>
    /// <param name="headers">Headers</param>
    /// <param name="level">Level logging</param>
    /// <param name="context">Logging Context</param>
    public void LogResponseHeaders(IEnumerable<KeyValuePair<string, string>> headers, LogLevel level, IHttpLoggingContext context)
    {
        string? formatted = Format(headers);
        _logger.Log(level, "Response headers: {Headers}", formatted);
    }

    /// <summary>
    /// Log response body
    /// </summary>
    /// <param name="body">Body</param>
    /// <param name="level">Level logging</param>
    /// <param name="context">Logging Context</param>
    public void LogResponseBody(string body, LogLevel level, IHttpLoggingContext context)
    {
        string? formatted = Format(body);
        _logger.Log(level, "Response body: {Body}", formatted);
    }
    
    /// <summary>
    /// Log executed endpoint
    /// </summary>
    /// <param name="level">Level logging</param>
    /// <param name="context">Logging Context</param>
    public void LogExecuted(LogLevel level, IHttpLoggingContext context)
    {
        string? endpointName = context.HttpContext.GetEndpoint()?.DisplayName;
        EventId eventId = new (1, "ExecutedEndpoint");
        // This always logs at Debug, whatever level is passed in.
        _logger.Log(LogLevel.Debug, eventId, "Executed endpoint '{EndpointName}'", endpointName);
    }

    /// <summary>
    /// Format string value
    /// </summary>
    /// <param name="source">Source string</param>
    /// <returns>Formatted string</returns>
    private static string Format(string source)
    {
        // A newline is written first, so the value starts on its own indented line below the
        // message text. Only the first line is indented.
        StringBuilder builder = new StringBuilder(Environment.NewLine);
        return builder.Append(_tab).Append(source).ToString();
    }
    
    /// <summary>
    /// Format pairs of strings
    /// </summary>
    /// <param name="pairs">Source pairs</param>
    /// <returns>Formatted string</returns>
    private static string Format(IEnumerable<KeyValuePair<string, string>> pairs)
    {
        // Each pair is written on its own indented line. An empty or fully filtered input gives an
        // empty string.
        StringBuilder builder = new StringBuilder();
        
        foreach ((string key, string value) in pairs)
        {
            if (_prohibitedKeys.Contains(key, StringComparer.OrdinalIgnoreCase))
            {
                continue;
            }

            builder.Append(Environment.NewLine).Append(_tab).Append($"{key}: {value}");
        }
        
        return builder.ToString();
    }
}
