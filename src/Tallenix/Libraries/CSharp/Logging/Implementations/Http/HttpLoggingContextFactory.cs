/*
 * Builds the logging context for the current request once and returns that same instance on every
 * Get call. Building copies the registered settings and, when the request's endpoint carries an
 * HttpLoggingAttribute, overlays the values the attribute marks as custom. Working on a copy keeps
 * endpoint overrides out of the shared singleton settings.
 */
using Tallenix.Libraries.CSharp.Logging.Abstractions.Http;
using Tallenix.Libraries.CSharp.Logging.Attributes;
using Tallenix.Libraries.CSharp.Logging.Tools.Http;
using Microsoft.AspNetCore.Http;

namespace Tallenix.Libraries.CSharp.Logging.Implementations.Http;

internal class HttpLoggingContextFactory: IHttpLoggingContextFactory
{
	private readonly IHttpContextAccessor   _accessor;
	private readonly IHttpLoggingSettings _settings;

	private readonly Lazy<IHttpLoggingContext> _contextGetter;

	public HttpLoggingContextFactory(IHttpContextAccessor accessor, IHttpLoggingSettings settings)
	{
		_accessor = accessor;
		_settings = settings;
		
		_contextGetter = new Lazy<IHttpLoggingContext>(BuildContext);
	}

	/// <summary>
	/// The first Get fixes the context for the whole scope. If routing has not set the endpoint by
	/// then, GetEndpoint is null and no attribute is applied.
	/// </summary>
	IHttpLoggingContext IHttpLoggingContextFactory.Get() => _contextGetter.Value;




	private IHttpLoggingContext BuildContext()
	{
		var context  = _accessor?.HttpContext;
		var settings = PrepareSettings(context);

		return new HttpLoggingContext(settings, context);
	}

	private IHttpLoggingSettings PrepareSettings(HttpContext? context)
	{
		// Check is empty context.
		var result = new HttpLoggingSettings(_settings);
		// Without an HTTP context, the unmodified copy of the registered settings is used.
		if (context is null)
			return result;

		// Get endpoint.
		var endpoint = context.GetEndpoint();

		var attribute = endpoint?.Metadata.GetMetadata<HttpLoggingAttribute>();
		if (attribute is not null)
			result.Apply(attribute);

		return result;
	}
}
