/*
 * Exposes the per-request trace id, logging settings and HTTP context, and a factory that hands
 * out such a context.
 */
using Microsoft.AspNetCore.Http;

namespace Tallenix.Libraries.CSharp.Logging.Abstractions.Http
{
    public interface IHttpLoggingContext
    {
        string? TraceId { get; }
        IHttpLoggingSettings? Settings { get; }
        HttpContext? HttpContext { get; }
    }

    internal interface IHttpLoggingContextFactory
    {
        IHttpLoggingContext Get();
    }
}
