/*
 * Holds per-request logging data: the effective settings, the current HttpContext (which may be
 * null) and a trace id built on first read. The trace id is the current Activity's TraceId, or a
 * new GUID when no activity is current. It is cached, so every read on the same context returns
 * the same value.
 */
using Tallenix.Libraries.CSharp.Logging.Abstractions.Http;
using Tallenix.Libraries.CSharp.Logging.Tools.Http;
using Microsoft.AspNetCore.Http;
using System.Diagnostics;

namespace Tallenix.Libraries.CSharp.Logging.Implementations.Http;

internal class HttpLoggingContext: IHttpLoggingContext
{
	private readonly IHttpLoggingSettings _settings;
	private readonly HttpContext?         _httpContext;

	private readonly Lazy<string> _traceIdGetter;

	internal HttpLoggingContext(IHttpLoggingSettings settings,
	                            HttpContext?         httpContext)
	{
		// A null settings argument falls back to a default instance, where all levels are None.
		_settings    = settings ?? new HttpLoggingSettings();
		_httpContext = httpContext;

		// Activity.Current is read when TraceId is first accessed, not at construction.
		_traceIdGetter = new Lazy<string>(PrepareTraceId);
	}

	string              IHttpLoggingContext.TraceId     => _traceIdGetter.Value;
	IHttpLoggingSettings IHttpLoggingContext.Settings   => _settings;
	HttpContext?        IHttpLoggingContext.HttpContext => _httpContext;



	private string PrepareTraceId()
	{
		var activity = Activity.Current;
		if (activity is null)
			return $"{Guid.NewGuid()}";

		return $"{activity.TraceId}";
	}
}
