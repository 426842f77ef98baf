using Tallenix.Libraries.CSharp.Logging.Abstractions.Http;
using Tallenix.Libraries.CSharp.Logging.Abstractions.Http.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Tallenix.Libraries.CSharp.Logging.Implementations.Http.Handlers;

/// <summary>
/// Http logging handler for uploading log messages to cloud object storage 
/// </summary>
internal class ObjectStorageHttpLoggingHandler : IHttpLoggingHandler
{
    /// <summary>
    /// Handles only the save step. The other handler members are expected to have default
    /// implementations on the interface.
    /// </summary>
    private readonly IHttpLoggingUploader _uploader;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="uploader">HTTP logs uploader</param>
    public ObjectStorageHttpLoggingHandler(IHttpLoggingUploader uploader)
    {
        _uploader = uploader;
    }
    
    /// <summary>
    /// Upload http log message to object storage
    /// </summary>
    /// <param name="message">Http log message</param>
    /// <param name="context">Logging Context</param>
    public async Task SaveAsync(HttpLoggingMessage message, IHttpLoggingContext context)
    {
        // When the setting turns storage off, nothing is uploaded, even though the operation may
        // still have built the message.
        if (context.Settings.NotUseObjectStorage)
        {
            return;
        }

        await _uploader.UploadAsync(message, context.TraceId);
    }
}
