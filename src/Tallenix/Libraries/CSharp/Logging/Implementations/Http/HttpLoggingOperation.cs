using Tallenix.Libraries.CSharp.Logging.Abstractions.Http;
using Tallenix.Libraries.CSharp.Logging.Abstractions.Http.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;

namespace Tallenix.Libraries.CSharp.Logging.Implementations.Http;

/// <summary>
/// Operation for logging of http requests
/// </summary>
internal class HttpLoggingOperation : IHttpLoggingOperation, IAsyncDisposable
{
    /// <summary>
    /// Null means no handlers were given, and every Execute and ExecuteAsync call then does
    /// nothing.
    /// </summary>
    private readonly IEnumerable<IHttpLoggingHandler>?  _handlers;
    private readonly IHttpLoggingContextFactory         _factory;
    /// <summary>
    /// One message per operation. It is filled while the request runs and read again by
    /// DisposeAsync, so an operation must not be shared between requests.
    /// </summary>
    private readonly HttpLoggingMessage                 _message;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="handlers">Logging handlers</param>
    /// <param name="factory">Logging context factory</param>
    public HttpLoggingOperation(IEnumerable<IHttpLoggingHandler>? handlers, IHttpLoggingContextFactory factory)
    {
        _handlers    = handlers;
        _factory     = factory;
        _message     = new HttpLoggingMessage();  
    }

    /// <summary>
    /// Executes and logs operation
    /// </summary>
    /// <param name="nextAsync">Delegate for next request</param>
    public async Task ExecuteAndLogAsync(RequestDelegate nextAsync)
    {
        // Steps run in a fixed order: the request parts are read before the next delegate runs,
        // and the response parts after it.
        IHttpLoggingContext context = _factory.Get();
        LogExecuting(context);
        await LogRequestAsync(context);
        await LogResponseAsync(nextAsync, context);
        LogExecuted(context);
    }

    /// <summary>
    /// Save result of operation
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        // The context is fetched again here because disposal may come after ExecuteAndLogAsync has
        // returned. Saving sends the whole message at once, so this must happen after every step
        // has filled it.
        IHttpLoggingContext context = _factory.Get();
        await SaveAsync(context);
    }

    /// <summary>
    /// Log executing endpoint
    /// </summary>
    /// <param name="context">The context of current operation</param>
    private void LogExecuting(IHttpLoggingContext context)
    {
        Execute(handler => handler.LogExecuting(context.Settings.RequestExecutingLevel, context));
    }
    
    /// <summary>
    /// Log request
    /// </summary>
    /// <param name="context">The context of current operation</param>
    private async Task LogRequestAsync(IHttpLoggingContext context)
    {
        LogRequestUrl(context);
        LogRequestQuery(context);
        LogRequestHeaders(context);
        await LogRequestBodyAsync(context);
    }

    /// <summary>
    /// Log request url
    /// </summary>
    /// <param name="context">The context of current operation</param>
    private void LogRequestUrl(IHttpLoggingContext context)
    {
        LogLevel level = context.Settings.RequestUrlLevel;
        
        // A part is skipped only when its level is None and object storage is off. If storage is
        // on, the part is still captured for the uploaded record even though the level is None.
        if (level == LogLevel.None && context.Settings.NotUseObjectStorage)
        {
            return;
        }

        _message.RequestUrl = context.HttpContext.Request.Path;
        Execute(handler => handler.LogRequestUrl(_message.RequestUrl, level, context));
    }

    /// <summary>
    /// Log request query
    /// </summary>
    /// <param name="context">The context of current operation</param>
    private void LogRequestQuery(IHttpLoggingContext context)
    {
        LogLevel level = context.Settings.RequestQueryLevel;
        
        if (level == LogLevel.None && context.Settings.NotUseObjectStorage)
        {
            return;
        }
        
        // Query keys with several values turn into several pairs, so a key can appear more than
        // once.
        _message.RequestQuery = Convert(context.HttpContext.Request.Query);
        Execute(handler => handler.LogRequestQuery(_message.RequestQuery, level, context));
    }

    /// <summary>
    /// Log request headers
    /// </summary>
    /// <param name="context">The context of current operation</param>
    private void LogRequestHeaders(IHttpLoggingContext context)
    {
        LogLevel level = context.Settings.RequestHeadersLevel;
        
        if (level == LogLevel.None && context.Settings.NotUseObjectStorage)
        {
            return;
        }
        
        // Authorization headers are still kept in the message at this point. Only the default
        // handler's formatter drops them when writing text.
        _message.RequestHeaders = Convert(context.HttpContext.Request.Headers);
        Execute(handler => handler.LogRequestHeaders(_message.RequestHeaders, level, context));
    }

    /// <summary>
    /// Log request body
    /// </summary>
    /// <param name="context">The context of current operation</param>
    private async Task LogRequestBodyAsync(IHttpLoggingContext context)
    {
        LogLevel level = context.Settings.RequestBodyLevel;
        
        // Skipping this step leaves the request body unread and unbuffered. The endpoint then gets
        // the stream exactly as it arrived.
        if (level == LogLevel.None && context.Settings.NotUseObjectStorage)
        {
            return;
        }
        
        _message.RequestBody = await GetRequestBodyAsync(context.HttpContext);
        Execute(handler => handler.LogRequestBody(_message.RequestBody, level, context));
    }
    
    /// <summary>
    /// Get from stream
    /// </summary>
    /// <param name="context">An source of stream request</param>
    private static async Task<string> GetRequestBodyAsync(HttpContext context)
    {
        HttpRequest request = context.Request;
        // Buffering lets the body be read here and then rewound, so the endpoint can still read it
        // from the start.
        request.EnableBuffering();
        Stream body = request.Body;
        using MemoryStream temporaryBody = new ();

        // The whole request body is copied into memory. Memory use grows with the body size.
        await body.CopyToAsync(temporaryBody);
        // This rewind must happen before the request continues, or the endpoint would see an
        // already-consumed body.
        body.Seek(0, SeekOrigin.Begin);
        return await ResetAndReadAsync(temporaryBody);
    }

    /// <summary>
    /// Reset and read
    /// </summary>
    /// <param name="stream">Source stream</param>
    /// <returns>A body contents</returns>
    private static async Task<string> ResetAndReadAsync(Stream stream)
    {
        // The caller's stream is at its end after writing, so it is rewound before reading. The
        // reader uses its default encoding and disposes the stream it reads.
        stream.Seek(0, SeekOrigin.Begin);
        using StreamReader reader = new (stream);
        return await reader.ReadToEndAsync();
    }
    
    /// <summary>
    /// Log response
    /// </summary>
    /// <param name="nextAsync">Delegate for next request</param>
    /// <param name="context">The context of current operation</param>
    private async Task LogResponseAsync(RequestDelegate nextAsync, IHttpLoggingContext context)
    {
        await ExecuteAndLogResponseBodyAsync(nextAsync, context);
        // The status code and headers are read only after the next delegate has finished, because
        // only then do they hold their final values.
        LogResponseStatusCode(context);
        LogResponseHeaders(context); 
    }

    /// <summary>
    /// Execute and log response body
    /// </summary>
    /// <param name="nextAsync">Delegate for next request</param>
    /// <param name="context">The context of current operation</param>
    private async Task ExecuteAndLogResponseBodyAsync(RequestDelegate nextAsync, IHttpLoggingContext context)
    {
        LogLevel level = context.Settings.ResponseBodyLevel;
        
        // The next delegate must still run even when the body is not captured. Returning without
        // calling it would end the request pipeline here.
        if (level == LogLevel.None && context.Settings.NotUseObjectStorage)
        {
            await nextAsync(context.HttpContext);
            return;
        }
        
        _message.ResponseBody = await GetResponseBodyAsync(nextAsync, context.HttpContext);
        Execute(handler => handler.LogResponseBody(_message.ResponseBody, level, context));
    }
    
    /// <summary>
    /// Get response body
    /// </summary>
    /// <param name="nextAsync">Delegate for next request</param>
    /// <param name="context">The context of current operation</param>
    private static async Task<string> GetResponseBodyAsync(RequestDelegate nextAsync, HttpContext context)
    {
        HttpResponse response       = context.Response;
        Stream       body           = response.Body;
        using MemoryStream temporaryBody = new ();

        // The endpoint writes into a memory buffer instead of the real response stream. This is
        // what lets the body be captured.
        response.Body = temporaryBody;
        try
        {
            await nextAsync(context);
            // The buffer is rewound and copied to the client's stream before the original stream is
            // restored. If the copy were skipped, the client would get an empty body.
            temporaryBody.Seek(0, SeekOrigin.Begin);
            await temporaryBody.CopyToAsync(body);
        }
        finally
        {
            // Restored even when the next delegate throws, so outer error handling writes to the
            // client and not to the disposed buffer.
            response.Body = body;
        }
        return await ResetAndReadAsync(temporaryBody);
    }

    /// <summary>
    /// Log response status code
    /// </summary>
    /// <param name="context">The context of current operation</param>
    private void LogResponseStatusCode(IHttpLoggingContext context)
    {
        LogLevel level = context.Settings.ResponseStatusCodeLevel;
        
        if (level == LogLevel.None && context.Settings.NotUseObjectStorage)
        {
            return;
        }
        
        // Any integer status code is cast to the enum. A code the enum does not name keeps its
        // numeric value.
        _message.ResponseStatusCode = (System.Net.HttpStatusCode) context.HttpContext.Response.StatusCode;
        Execute(handler => handler.LogResponseStatusCode(_message.ResponseStatusCode, level, context));
    }    
    
    /// <summary>
    /// Log response headers
    /// </summary>
    /// <param name="context">The context of current operation</param>
    private void LogResponseHeaders(IHttpLoggingContext context)
    {
        LogLevel level = context.Settings.ResponseHeadersLevel;
        
        if (level == LogLevel.None && context.Settings.NotUseObjectStorage)
        {
            return;
        }

        _message.ResponseHeaders = Convert(context.HttpContext.Response.Headers);
        Execute(handler => handler.LogResponseHeaders(_message.ResponseHeaders, level, context));
    }  
    
    /// <summary>
    /// Log executed endpoint
    /// </summary>
    /// <param name="context">The context of current operation</param>
    private void LogExecuted(IHttpLoggingContext context)
    {
        Execute(handler => handler.LogExecuted(context.Settings.RequestExecutingLevel, context));
    }

    /// <summary>
    /// Save log message
    /// </summary>
    /// <param name="context">The context of current operation</param>
    private async Task SaveAsync(IHttpLoggingContext context)
    {
        // The trace id is set at save time, so every handler receives the same complete message.
        _message.TraceId = context.TraceId;
        await ExecuteAsync(handler => handler.SaveAsync(_message, context));
    }

    /// <summary>
    /// Execute action
    /// </summary>
    /// <param name="action">Action</param>
    private void Execute(Action<IHttpLoggingHandler> action)
    {
        if (_handlers == null)
        {
            return;
        }
        
        // Handlers run in order, one after another. An exception from one handler stops the
        // handlers after it.
        foreach (IHttpLoggingHandler handler in _handlers)
        {
            action(handler);    
        }
    }

    /// <summary>
    /// Execute async action
    /// </summary>
    /// <param name="asyncAction">Action</param>
    private async Task ExecuteAsync(Func<IHttpLoggingHandler, Task> asyncAction)
    {
        if (_handlers == null)
        {
            return;
        }

        // All handler saves start before any of them is awaited, so they can run at the same time.
        // WhenAll fails if any one of them fails.
        List<Task> tasks = new List<Task>();
        foreach (IHttpLoggingHandler handler in _handlers)
        {
            tasks.Add(asyncAction(handler));
        }
        
        await Task.WhenAll(tasks);
    }
    
    /// <summary>
    /// Convert string values to pairs of keys and values
    /// </summary>
    /// <param name="values">String values</param>
    /// <returns>An enumerable of requests query parameters in pairs</returns>
    private static IEnumerable<KeyValuePair<string, string>>? Convert(IEnumerable<KeyValuePair<string, StringValues>>? values)
    {
        // Because this is an iterator, the null check runs only when the result is enumerated. On
        // null input the method returns an empty sequence, never null.
        if (values == null)
        {
            yield break;
        }

        foreach ((string key, StringValues stringValues) in values)
        {
            foreach (string value in stringValues)
            {
                yield return new KeyValuePair<string, string>(key, value);
            }
        }
    }
}
