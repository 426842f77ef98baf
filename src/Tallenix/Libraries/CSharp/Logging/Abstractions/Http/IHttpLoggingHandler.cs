/*
 * Defines one logging callback for each part of an HTTP exchange, and each callback receives its
 * log level and the request's logging context. Every member has an empty default body, so an
 * implementer overrides only the parts it handles.
 */
using Microsoft.Extensions.Logging;
using System.Net;
using Tallenix.Libraries.CSharp.Logging.Abstractions.Http.Models;

namespace Tallenix.Libraries.CSharp.Logging.Abstractions.Http
{
    public interface IHttpLoggingHandler
    {
        /// <summary>
        /// An implementation that does not override a method gets this empty body, so calls to that
        /// method do nothing.
        /// </summary>
        public void LogExecuting(LogLevel level, IHttpLoggingContext context)
        {

        }
        public void LogRequestUrl(string url, LogLevel level, IHttpLoggingContext context)
        {

        }
        public void LogRequestQuery(IEnumerable<KeyValuePair<string, string>> query, LogLevel level, IHttpLoggingContext context)
        {

        }
        public void LogRequestHeaders(IEnumerable<KeyValuePair<string, string>> headers, LogLevel level, IHttpLoggingContext context)
        {

        }
        public void LogRequestBody(string body, LogLevel level, IHttpLoggingContext context)
        {

        }
        public void LogResponseStatusCode(HttpStatusCode statusCode, LogLevel level, IHttpLoggingContext context)
        {

        }
        public void LogResponseHeaders(IEnumerable<KeyValuePair<string, string>> headers, LogLevel level, IHttpLoggingContext context)
        {

        }
        public void LogResponseBody(string body, LogLevel level, IHttpLoggingContext context)
        {

        }
        public void LogExecuted(LogLevel level, IHttpLoggingContext context)
        {

        }

        /// <summary>
        /// The default body returns an already completed task, so awaiting it finishes at once and
        /// nothing is saved.
        /// </summary>
        public Task SaveAsync(HttpLoggingMessage message, IHttpLoggingContext context)
            => Task.CompletedTask;
    }
}
