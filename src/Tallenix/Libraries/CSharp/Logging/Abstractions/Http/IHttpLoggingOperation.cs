/*
 * Wraps one pipeline step that runs the next request delegate and can be disposed asynchronously.
 */
using Microsoft.AspNetCore.Http;

namespace Tallenix.Libraries.CSharp.Logging.Abstractions.Http
{
    internal interface IHttpLoggingOperation : IAsyncDisposable
    {
        Task ExecuteAndLogAsync(RequestDelegate nextAsync);
    }
}
