using Tallenix.Libraries.CSharp.Logging.Abstractions;
using Tallenix.Libraries.CSharp.Logging.Abstractions.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System.Text;

namespace Tallenix.Libraries.CSharp.Logging.Impleme1ntations;

/// <summary>
/// Collects log entries during one request and emits them together in LogSave, so its lifetime must
/// match a single request for the results list to stay per call.
/// </summary>
public class LoggingService : ILoggingService
{
    private readonly ILoggingContextFactory _factory;
    private readonly ILogger<LoggingService> _logger;
    private readonly IHttpContextAccessor _accessor;
    private readonly ILoggingUploader _uploader;
    private readonly ILoggingSettings _settings;

    private readonly List<LoggingResult> _results;

    public LoggingService(ILoggingContextFactory factory, ILogger<LoggingService> logger, IHttpContextAccessor accessor, ILoggingUploader uploader, ILoggingSettings settings)
    {
        _factory = factory;
        _logger = logger;
        _accessor = accessor;
        _uploader = uploader;
        _settings = settings;

        _results = new List<LoggingResult>();
    }

    /// <summary>
    /// Each part is recorded only when its level is not None; entries are added in URL, query,
    /// headers, body order.
    /// </summary>
    async Task ILoggingService.LogRequestAsync()
    {
        var context = _factory.Get();

        if (!context.NeedLogRequest)
        {
            return;
        }

        var httpContext = _accessor?.HttpContext;
        if (httpContext == null)
        {
            return;
        }

        LogRequestUrl(httpContext, context.Settings.RequestUrl);
        LogRequestQuery(httpContext, context.Settings.RequestQuery);
        LogRequestHeaders(httpContext, context.Settings.RequestHeaders);
        await LogRequestBodyAsync(httpContext, context.Settings.RequestBody);
    }

    /// <summary>
    /// Returns true only when this call already ran the rest of the pipeline, so the middleware
    /// must not run it again.
    /// </summary>
    async Task<bool> ILoggingService.LogResponseAsync(RequestDelegate nextAsync)
    {
        var context = _factory.Get();

        if (!context.NeedLogResponse)
        {
            return false;
        }

        var httpContext = _accessor?.HttpContext;
        if (httpContext == null)
        {
            return false;
        }

        // The body must be captured first because it runs the downstream pipeline; headers are
        // complete only after that.
        await LogResponseBodyAsync(httpContext, nextAsync, context.Settings.ResponseBody);
        LogResponseHeaders(httpContext, context.Settings.ResponseHeaders);

        return true;
    }

    /// <summary>
    /// Runs even when nothing was recorded; with S3 enabled an empty file is still uploaded.
    /// </summary>
    async Task ILoggingService.LogSave()
    {
        var context = _factory.Get();

        await Publish(context.Settings.SaveToS3, context.TraceId);
    }

    void ILoggingService.LogExecuting(string endpointName)
    {
        if (_settings.RoutingDebug)
        {
            _logger.LogDebug(new EventId(0, "ExecutingEndpoint"), "Executing endpoint '{EndpointName}'", endpointName);
        }
    }

    void ILoggingService.LogExecuted(string endpointName)
    {
        if (_settings.RoutingDebug)
        {
            _logger.LogDebug(new EventId(1, "ExecutedEndpoint"), "Executed endpoint '{EndpointName}'", endpointName);
        }
    }

    private void LogRequestUrl(HttpContext context, LogLevel level)
    {
        if (LogLevel.None == level)
        {
            return;
        }

        var url = context.Request.Path;

        _results.Add(new LoggingResult()
        {
            Message = "Request query url:\n",
            Part = "{Url}",
            Content = url,
            Level = level
        });
    }

    private void LogRequestQuery(HttpContext context, LogLevel level)
    {
        if (LogLevel.None == level)
        {
            return;
        }

        var query = context.Request.QueryString.ToString();

        _results.Add(new LoggingResult()
        {
            Message = "Request query string:\n",
            Part = "{Query}",
            Content = query,
            Level = level
        });
    }

    private void LogRequestHeaders(HttpContext context, LogLevel level)
    {
        if (LogLevel.None == level)
        {
            return;
        }

        var headers = StringifyHeaders(context.Request.Headers);

        _results.Add(new LoggingResult()
        {
            Message = "Request headers:\n",
            Part = "{Headers}",
            Content = headers,
            Level = level
        });
    }

    private async Task LogRequestBodyAsync(HttpContext context, LogLevel level)
    {
        if (LogLevel.None == level)
        {
            return;
        }

        // Buffering lets the body be read here and read again by downstream handlers; without the
        // rewind below they would see an empty stream.
        context.Request.EnableBuffering();

        using var stream = new MemoryStream();

        await context.Request.Body.CopyToAsync(stream);

        context.Request.Body.Seek(0L, SeekOrigin.Begin);
        stream.Seek(0L, SeekOrigin.Begin);

        using var reader = new StreamReader(stream);

        var body = await reader.ReadToEndAsync();

        _results.Add(new LoggingResult()
        {
            Message = "Request body:\n",
            Part = "{Body}",
            Content = body,
            Level = level
        });
    }

    private async Task LogResponseBodyAsync(HttpContext context, RequestDelegate nextAsync, LogLevel level)
    {
        if (LogLevel.None == level)
        {
            await nextAsync(context);
            return;
        }

        _logger.LogDebug("Start response body processing.");

        // The response is written into a memory stream so it can be both copied to the client and
        // read for the log.
        var original = context.Response.Body;

        using (var replacement = new MemoryStream())
        {
            context.Response.Body = replacement;

            try
            {
                await nextAsync(context);

                // Rewind once to copy to the real stream and again to read it; skipping either gives
                // an empty copy or an empty log entry.
                replacement.Seek(0L, SeekOrigin.Begin);
                await replacement.CopyToAsync(original);
                replacement.Seek(0L, SeekOrigin.Begin);

                // Disposing the reader also disposes the memory stream, which is already scoped to
                // this block.
                using var reader = new StreamReader(replacement);

                var body = reader.ReadToEnd();

                _results.Add(new LoggingResult()
                {
                    Message = "Response body:\n",
                    Part = "{Body}",
                    Content = body,
                    Level = level
                });
            }
            finally
            {
                // Restores the original stream, even when the pipeline throws, so later components
                // do not write into the disposed buffer.
                context.Response.Body = original;
            }
        }

        _logger.LogDebug("Finish response body processing.");
    }

    private void LogResponseHeaders(HttpContext context, LogLevel level)
    {
        if (LogLevel.None == level)
        {
            return;
        }

        var headers = StringifyHeaders(context.Response.Headers);

        _results.Add(new LoggingResult()
        {
            Message = "Response headers:\n",
            Part = "{Headers}",
            Content = headers,
            Level = level
        });
    }

    private static string StringifyHeaders(IHeaderDictionary headers)
    {
        var builder = new StringBuilder();

        foreach (var (key, value) in headers)
        {
            // Authorization and cookie headers are left out of every record, request and response
            // alike, matched case-insensitively.
            if (new[] { "Authorization", "Cookie", "Set-Cookie" }.Contains(key, StringComparer.OrdinalIgnoreCase))
            {
                continue;
            }

            builder.AppendLine($"{key}: {value}");
        }

        return builder.ToString();
    }

    private async Task Publish(bool saveToS3, string traceId)
    {
        // With S3 enabled, entries go only to the uploaded file and never to the application log.
        if (saveToS3)
        {
            var fileContent = BuildLogFile();

            await _uploader.UploadAsync(fileContent, traceId);

            return;
        }

        foreach (var result in _results)
        {
            // Message and Part form the template, so Part's placeholder binds to Content as a
            // structured property.
            _logger.Log(result.Level, result.Message + result.Part, result.Content);
        }
    }

    private byte[] BuildLogFile()
    {
        var builder = new StringBuilder();

        foreach (var result in _results)
        {
            builder.Append(result.Message)
                .Append(result.Content)
                .AppendLine();
        }

        return Encoding.UTF8.GetBytes(builder.ToString());
    }
}
