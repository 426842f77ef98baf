using Tallenix.Libraries.CSharp.Logging.Abstractions;
using Microsoft.AspNetCore.Http;

namespace Tallenix.Libraries.CSharp.Logging.Implementations;

public class LoggingMiddleware
{
    private readonly RequestDelegate _nextAsync;

    public LoggingMiddleware(RequestDelegate nextAsync)
    {
        _nextAsync = nextAsync;
    }

    /// <summary>
    /// Order matters: the request is captured before the pipeline runs and records are published
    /// after it finishes.
    /// </summary>
    public async Task InvokeAsync(HttpContext context, ILoggingService logging)
    {
        string endpointName = context.GetEndpoint()?.DisplayName;

        logging.LogExecuting(endpointName);

        await logging.LogRequestAsync();

        bool invoked = await logging.LogResponseAsync(_nextAsync);

        // The pipeline runs here only when response logging did not already run it, so it runs
        // exactly once.
        if (!invoked)
        {
            await _nextAsync(context);
        }

        await logging.LogSave();

        logging.LogExecuted(endpointName);
    }
}
