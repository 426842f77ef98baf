/*
 * Writes each stage of an HTTP exchange to an ILogger: the endpoint name, URL, query string,
 * headers, body and status code. Each value is placed on its own indented line in the message.
 * Each log method formats its input first and then logs it with a message template. Single strings
 * go through one Format overload, and key-value sets go through the other, which also drops the
 * sensitive keys.
 */
using System.Net;
using System.Text;
using Tallenix.Libraries.CSharp.Logging.Abstractions.Http;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Tallenix.Libraries.CSharp.Logging.Implementations.Http.Loggers;

internal class DefaultHttpLoggingHandler : IHttpLoggingHandler
{
    /// <summary>
    /// The pair formatter matches these case-insensitively, so a key such as "authorization" is
    /// left out together with its value; the filter also applies to query parameters and status
    /// members.
    /// </summary>
    private static readonly string[] _prohibitedKeys = { "Authorization", "Cookie", "Set-Cookie", };

    private const string _tab = "    ";

    private readonly ILogger<DefaultHttpLoggingHandler> _logger;

    public DefaultHttpLoggingHandler(ILogger<DefaultHttpLoggingHandler> logger)
    {
        _logger = logger;
    }

    void IHttpLoggingHandler.LogExecuting(LogLevel level, IHttpLoggingContext context)
    {
        // The display name may be null when no endpoint has been set for the request.
        var name = context.HttpContext.GetEndpoint()?.DisplayName;

        var eventId = new EventId(0, "ExecutingEndpoint");

        _logger.Log(level, eventId, "Executing endpoint '{EndpointName}'", name);
    }

    void IHttpLoggingHandler.LogRequestUrl(string url, LogLevel level, IHttpLoggingContext context)
    {
        var message = Format(url);

        _logger.Log(level, "Request query url: {Url}", message);
    }

    void IHttpLoggingHandler.LogRequestQuery(IEnumerable<KeyValuePair<string, string>> query, LogLevel level, IHttpLoggingContext context)
    {
        var message = Format(query);

        _logger.Log(level, "Request query parameters: {Query}", message);
    }

    void IHttpLoggingHandler.LogRequestHeaders(IEnumerable<KeyValuePair<string, string>> headers, LogLevel level, IHttpLoggingContext context)
    {
        var message = Format(headers);

        _logger.Log(level, "Request headers: {Headers}", message);
    }

    void IHttpLoggingHandler.LogRequestBody(string body, LogLevel level, IHttpLoggingContext context)
    {
        var message = Format(body);

        _logger.Log(level, "Request body: {Body}", message);
    }

    void IHttpLoggingHandler.LogResponseStatusCode(HttpStatusCode statusCode, LogLevel level, IHttpLoggingContext context)
    {
        // Logs both the numeric and the named form; for HttpStatusCode.NotFound the message lists
        // "Code: 404" and "Status: NotFound" on separate indented lines.
        var members = new Dictionary<string, string>
        {
            { "Code",      $"{(int)statusCode}" },
            { "Status",    $"{statusCode}" },
        };

        var message = Format(members);

        _logger.Log(level, "Response status code: {StatusCode}", message);
    }

    void IHttpLoggingHandler.LogResponseHeaders(IEnumerable<KeyValuePair<string, string>> headers, LogLevel level, IHttpLoggingContext context)
    {
        var message = Format(headers);

        _logger.Log(level, "Response headers: {Headers}", message);
    }

    void IHttpLoggingHandler.LogResponseBody(string body, LogLevel level, IHttpLoggingContext context)
    {
        var message = Format(body);

        _logger.Log(level, "Response body: {Body}", message);
    }

    void IHttpLoggingHandler.LogExecuted(LogLevel level, IHttpLoggingContext context)
    {
        var name = context.HttpContext.GetEndpoint()?.DisplayName;

        var eventId = new EventId(1, "ExecutedEndpoint");

        _logger.Log(LogLevel.Debug, eventId, "Executed endpoint '{EndpointName}'", name);
    }

    /// <summary>
    /// The builder starts with a line break and then the indent, so a body of "{}" is logged on a
    /// new line as four spaces followed by "{}".
    /// </summary>
    private static string Format(string source)
    {
        var builder = new StringBuilder(Environment.NewLine);

        return builder
            .Append(_tab)
            .Append(source)
            .ToString();
    }

    /// <summary>
    /// Emits one indented "key: value" line per pair, each preceded by a line break, in the order
    /// given; duplicate keys each get a line, and an empty or fully filtered set yields an empty
    /// string.
    /// </summary>
    private static string Format(IEnumerable<KeyValuePair<string, string>> pairs)
    {
        var builder = new StringBuilder();

        foreach (var (key, value) in pairs)
        {
            if(_prohibitedKeys.Contains(key, StringComparer.OrdinalIgnoreCase))
                continue;

            builder
                .Append(Environment.NewLine)
                .Append($"{_tab}{key}: {value}");
        }

        return builder.ToString();
    }
}
