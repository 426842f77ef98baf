/*
 * Registers the HTTP logging services in the DI container and adds the logging middleware to the
 * request pipeline. The Action overload fills a new settings object and passes it to the settings
 * overload. That overload registers the settings as a singleton, the per-request context factory
 * and operations service, and the default handler. The S3 client, path builder, uploader and
 * object storage handler are added only when the settings report an S3 configuration. The
 * middleware takes the operations service as a per-request parameter, so UseTallenixHttpLogging
 * needs these registrations in place.
 */
using Tallenix.Libraries.CSharp.Logging.Abstractions.Http;
using Tallenix.Libraries.CSharp.Logging.Attributes;
using Tallenix.Libraries.CSharp.Logging.Implementations.Http;
using Tallenix.Libraries.CSharp.Logging.Implementations.Http.Handlers;
using Tallenix.Libraries.CSharp.Logging.Implementations.Operation;
using Tallenix.Libraries.CSharp.Logging.Tools.Http;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection.Extensions;
using System.Diagnostics.CodeAnalysis;

namespace Microsoft.Extensions.DependencyInjection;

public static partial class Injections
{
	public static IServiceCollection AddTallenixHttpLogging([NotNull] this IServiceCollection services, Action<HttpLoggingSettings> action)
	{
		var settings = new HttpLoggingSettings();
		// The callback changes the new settings object before registration, and that object is
		// what gets registered as the singleton.
		action(settings);

		return AddTallenixHttpLogging(services, settings);
	}
	
	/// <summary>
	/// The object storage parts are registered only when the settings hold an S3 configuration.
	/// </summary>
	public static IServiceCollection AddTallenixHttpLogging([NotNull] this IServiceCollection services, HttpLoggingSettings settings)
	{
		services.AddHttpContextAccessor();
		// TryAdd keeps the first registration, so a second call with different settings leaves the
		// earlier settings object in place.
		services.TryAddSingleton<IHttpLoggingSettings>(settings);
		// Scoped: the factory caches one context, so it must be one per request.
		services.TryAddScoped<IHttpLoggingContextFactory, HttpLoggingContextFactory>();
		services.TryAddScoped<IHttpLoggingOperationsService, HttpLoggingOperationsService>();
		// TryAddEnumerable allows several IHttpLoggingHandler registrations but skips the same
		// implementation type a second time, so repeated calls add the default handler only once.
		services.TryAddEnumerable(ServiceDescriptor.Singleton<IHttpLoggingHandler, DefaultHttpLoggingHandler>());

		// HasS3Configuration is not declared on the class itself, so it is read through the
		// interface.
		if (((IHttpLoggingSettings)settings).HasS3Configuration)
		{
			services.AddObjectStorageS3(HttpLoggingUploader.S3ClientName, settings.S3Configuration);
			services.TryAddSingleton<IHttpLoggingPathBuilder, HttpLoggingPathBuilder>();
			services.TryAddSingleton<IHttpLoggingUploader, HttpLoggingUploader>();
			services.TryAddEnumerable(ServiceDescriptor.Singleton<IHttpLoggingHandler, ObjectStorageHttpLoggingHandler>());
		}

		return services;
	}
	
	public static IApplicationBuilder UseTallenixHttpLogging([NotNull] this IApplicationBuilder builder)
	{
		builder.UseMiddleware<HttpLoggingMiddleware>();
		return builder;
	}
}
