/*
 * Sends a finished HTTP logging message to an uploader, keyed by the request's trace id, unless
 * the context settings turn object storage off, in which case nothing is uploaded and the task
 * completes at once.
 */
using Tallenix.Libraries.CSharp.Logging.Abstractions.Http;
using Tallenix.Libraries.CSharp.Logging.Abstractions.Http.Models;

namespace Tallenix.Libraries.CSharp.Logging.Implementations.Http.Loggers;

internal class ObjectStorageHttpLoggingHandler : IHttpLoggingHandler
{
    private readonly IHttpLoggingUploader _uploader;

    public ObjectStorageHttpLoggingHandler(IHttpLoggingUploader uploader)
    {
        _uploader = uploader;
    }

    async Task IHttpLoggingHandler.SaveAsync(HttpLoggingMessage message, IHttpLoggingContext context)
    {
        if (context.Settings.NotUseObjectStorage)
            return;

        await _uploader.UploadAsync(message, context.TraceId);
    }
}
