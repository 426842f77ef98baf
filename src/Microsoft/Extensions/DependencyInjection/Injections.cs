using Tallenix.Libraries.CSharp.Logging.Abstractions.Http;
using Tallenix.Libraries.CSharp.Logging.Attributes;
using Tallenix.Libraries.CSharp.Logging.Implementations.Http;
using Tallenix.Libraries.CSharp.Logging.Implementations.Operation;
using Tallenix.Libraries.CSharp.Logging.Tools.Http;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection.Extensions;
using System.Diagnostics.CodeAnalysis;

namespace Microsoft.Extensions.DependencyInjection;

public static partial class Injections
{
	/// <summary>
	/// Runs the configuration callback on a fresh settings object; unset levels stay None.
	/// </summary>
	public static IServiceCollection AddTallenixHttpLogging([NotNull] this IServiceCollection services, Action<HttpLoggingSettings> action)
	{
		var settings = new HttpLoggingSettings();
		action(settings);

		return AddTallenixHttpLogging(services, settings);
	}
	
	
	
	
	/// <summary>
	/// Requests are only logged by middleware registered after this call, so it should be placed
	/// early in the pipeline.
	/// </summary>
	public static IApplicationBuilder UseTallenixHttpLogging([NotNull] this IApplicationBuilder builder)
	{
		builder.UseMiddleware<HttpLoggingMiddleware>();
		return builder;
	}
}
