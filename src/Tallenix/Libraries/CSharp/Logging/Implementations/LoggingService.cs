/*
 * Writes HTTP request and response details to an ILogger inside the ASP.NET Core request pipeline.
 * Each part is logged at the level its per-request settings give it, and a part set to
 * LogLevel.None is skipped. LogRequestAsync logs path, query, headers and body. LogResponseAsync
 * runs the rest of the pipeline through the delegate it is handed, so it can capture the response
 * body, then logs response headers. Endpoint start and end messages are written at Debug only when
 * RoutingDebug is on.
 */
using Tallenix.Libraries.CSharp.Logging.Abstractions;
using Tallenix.Libraries.CSharp.Logging.Abstractions.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System.Text;

namespace Tallenix.Libraries.CSharp.Logging.Implementations;

/// <summary>
/// Represents the logging service.
/// </summary>
public class LoggingService : ILoggingService
{
    /// <summary>
    /// Supplies the per-request switches and levels; each logging method calls Get again rather
    /// than caching the result.
    /// </summary>
    private readonly ILoggingContextFactory _factory;
    private readonly ILogger<LoggingService> _logger;
    private readonly IHttpContextAccessor _accessor;
    /// <summary>
    /// Only RoutingDebug is read here; the per-part levels come from the factory's context instead.
    /// </summary>
    private readonly LoggingSettings _settings;

    /// <summary>
    /// Initializes a new instance of the <see cref="LoggingService"/> class.
    /// </summary>
    /// <param name="factory">The logging context.</param>
    /// <param name="logger">The logger.</param>
    /// <param name="accessor">The HTTP context accessor.</param>
    /// <param name="settings">The application settings.</param>
    public LoggingService(ILoggingContextFactory factory, ILogger<LoggingService> logger, IHttpContextAccessor accessor,
        LoggingSettings settings)
    {
        _factory = factory;
        _logger = logger;
        _accessor = accessor;
        _settings = settings;
    }

    async Task ILoggingService.LogRequestAsync()
    {
        var context = _factory.Get();

        if (context.NotNeedLogRequest)
        {
            return;
        }

        var httpContext = _accessor?.HttpContext;

        if (httpContext is null)
        {
            return;
        }

        // Each helper gets its own level, so a part set to None is skipped without affecting the
        // others.
        LogRequestUrl(httpContext, _logger, context.Settings.RequestUrl);
        LogRequestQuery(httpContext, _logger, context.Settings.RequestQuery);
        LogRequestHeaders(httpContext, _logger, context.Settings.RequestHeaders);
        await LogRequestBodyAsync(httpContext, _logger, context.Settings.RequestBody);
    }

    /// <summary>
    /// Returns true only after nextAsync has run; on false the delegate has not been invoked, so
    /// the rest of the pipeline still has to be run by the caller.
    /// </summary>
    async Task<bool> ILoggingService.LogResponseAsync(RequestDelegate nextAsync)
    {
        var context = _factory.Get();

        if (context.NotNeedLogResponse)
        {
            return false;
        }

        var httpContext = _accessor?.HttpContext;

        if (httpContext is null)
        {
            return false;
        }

        // The body step runs first because invoking nextAsync there is what produces the response;
        // headers are read afterwards so they include whatever the pipeline set.
        await LogResponseBodyAsync(httpContext, nextAsync, context.Settings.ResponseBody);
        LogResponseHeaders(httpContext, _logger, context.Settings.ResponseHeaders);

        return true;
    }

    /// <summary>
    /// Every part is written as it is read, so nothing is left to publish here.
    /// </summary>
    Task ILoggingService.LogSave() => Task.CompletedTask;

    void ILoggingService.LogExecuting(string endpointName)
    {
        if (_settings.RoutingDebug)
        {
            // Event ids 0 and 1 tell the start and end messages apart.
            _logger.Log(LogLevel.Debug, new EventId(id: 0, name: "ExecutingEndpoint"), "Executing endpoint '{EndpointName}'", endpointName);
        }
    }

    void ILoggingService.LogExecuted(string endpointName)
    {
        if (_settings.RoutingDebug)
        {
            _logger.Log(LogLevel.Debug, new EventId(id: 1, name: "ExecutedEndpoint"), "Executed endpoint '{EndpointName}'", endpointName);
        }
    }

    private static void LogRequestUrl(HttpContext context, ILogger<LoggingService> logger, LogLevel level)
    {
        if (LogLevel.None == level) { return; }

        // Only the path is logged here; the query string is logged separately.
        var url = context.Request.Path;

        logger.Log(level, "Request Query String:\n{Url}", url);
    }

    private static void LogRequestQuery(HttpContext context, ILogger<LoggingService> logger, LogLevel level)
    {
        if (LogLevel.None == level) { return; }

        var query = context.Request.QueryString;

        logger.Log(level, "Request Query String:\n{Query}", query);
    }

    private static void LogRequestHeaders(HttpContext context, ILogger<LoggingService> logger, LogLevel level)
    {
        if (LogLevel.None == level) { return; }

        var headers = StringifyHeaders(context.Request.Headers);

        logger.Log(level, "Request Headers:\n{Header}", headers);
    }

    private static async Task LogRequestBodyAsync(HttpContext context, ILogger<LoggingService> logger, LogLevel level)
    {
        if (LogLevel.None == level) { return; }

        // Buffering lets the body be read here and read again later; without it the Seek back to 0
        // below could fail on a non-seekable request stream.
        context.Request.EnableBuffering();

        using var stream = new MemoryStream();

        await context.Request.Body.CopyToAsync(stream);

        // Rewinding leaves the request body at its start for whatever reads it next; the copy is
        // rewound so the reader starts at its first byte.
        context.Request.Body.Seek(0, SeekOrigin.Begin);
        stream.Seek(0, SeekOrigin.Begin);

        using var reader = new StreamReader(stream);
        var body = await reader.ReadToEndAsync();

        logger.Log(level, "Request Body:\n{Body}", body);
    }

    private async Task LogResponseBodyAsync(HttpContext context, RequestDelegate nextAsync, LogLevel level)
    {
        // With body logging off the pipeline still runs, unbuffered, so LogResponseAsync returns
        // true either way.
        if (LogLevel.None == level)
        {
            await nextAsync(context);
            return;
        }

        _logger.LogDebug("Start response body processing.");

        var original = context.Response.Body;

        // Swapping in a MemoryStream makes every downstream write land in memory, where it can be
        // read back once the pipeline finishes.
        using var replacement = new MemoryStream();
        context.Response.Body = replacement;
        try
        {
            await nextAsync(context);

            replacement.Seek(0, SeekOrigin.Begin);
            // The captured bytes go to the real stream first so the client still gets the
            // response; the buffer is then rewound again for the reader.
            await replacement.CopyToAsync(original);

            replacement.Seek(0, SeekOrigin.Begin);
            using var reader = new StreamReader(replacement);
            var body = await reader.ReadToEndAsync();
            _logger.Log(level, "Response Body:\n{Body}", body);
        }
        finally
        {
            // Restoring the original stream, even when the pipeline throws, keeps outer middleware
            // writing to the client, not to the disposed buffer.
            context.Response.Body = original;
        }
        // Not reached when the pipeline throws, since the exception propagates after the finally
        // block runs.
        _logger.LogDebug("Finish response body processing.");
    }

    private static void LogResponseHeaders(HttpContext context, ILogger<LoggingService> logger, LogLevel level)
    {
        if (LogLevel.None == level) { return; }

        var headers = StringifyHeaders(context.Response.Headers);

        logger.Log(level, "Response Headers:\n{Headers}", headers);
    }

    private static string StringifyHeaders(IHeaderDictionary headers)
    {
        var builder = new StringBuilder();

        foreach (var (key, value) in headers)
        {
            // Authorization and cookie headers are left out in any letter case, so credentials
            // never reach the log.
            if (new[] { "Authorization", "Cookie", "Set-Cookie" }.Contains(key, StringComparer.OrdinalIgnoreCase)) { continue; }

            // Each header becomes one "key: value" line; several values print comma-joined, e.g.
            // "Accept: a,b".
            builder.AppendLine($"{key}: {value}");
        }

        // An empty header collection, or one holding only left-out headers, yields an empty
        // string.
        return builder.ToString();
    }
}
