/*
 * Sends one logging message and its trace id as an asynchronous operation.
 */
using Tallenix.Libraries.CSharp.Logging.Abstractions.Http.Models;

namespace Tallenix.Libraries.CSharp.Logging.Abstractions.Http
{
    internal interface IHttpLoggingUploader
    {
        Task UploadAsync(HttpLoggingMessage message, string traceId);
    }
}
