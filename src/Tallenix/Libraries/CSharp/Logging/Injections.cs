using System.Diagnostics.CodeAnalysis;
using Tallenix.Libraries.CSharp.Logging.Abstractions;
using Tallenix.Libraries.CSharp.Logging.Abstractions.Models;
using Tallenix.Libraries.CSharp.Logging.Implementations;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace Tallenix.Libraries.CSharp.Logging;

/// <summary>
/// Represents the service injections.
/// </summary>
public static class Injections
{
    /// <summary>
    /// Adds logging service.
    /// </summary>
    /// <param name="services">The service collection.</param>
    /// <param name="action">The action from injecting builder configuration.</param>
    /// <returns>The service collection with injections.</returns>
    public static IServiceCollection AddLogging([NotNull] this IServiceCollection services, Action<LoggingSettings> action)
    {
        var settings = new LoggingSettings();
        // The settings object is filled by the caller's action before registration, so later
        // changes to it are not part of this call.
        action.Invoke(settings);

        return AddLogging(services, settings);
    }

    /// <summary>
    /// Adds logging service.
    /// </summary>
    /// <param name="services">The service collection.</param>
    /// <param name="settings">The logging settings.</param>
    /// <returns>The service collection with injections.</returns>
    public static IServiceCollection AddLogging([NotNull] this IServiceCollection services, [NotNull] LoggingSettings settings)
    {
        // One settings instance is shared by every service and middleware resolved from the
        // container.
        services.AddSingleton(settings);
        services.AddSingleton<ILoggingSettings>(settings);
        services.AddHttpContextAccessor();
        // The uploader asks the factory for the client named "Logging"; null options make its
        // uploads fail as a warning.
        services.AddObjectStorageS3("Logging", settings.S3Options);

        // Factory and service are transient, so each resolution gets a new instance; the settings
        // singleton is the shared state.
        services.AddTransient<ILoggingContextFactory, LoggingContextFactory>();
        services.AddTransient<ILoggingUploader, LoggingUploader>();
        services.AddTransient<ILoggingService, Impleme1ntations.LoggingService>();

        return services;
    }

    /// <summary>
    /// Uses logging functionality in web application pipeline.
    /// </summary>
    /// <param name="builder">The application builder.</param>
    /// <returns>The application builder with logging functionality.</returns>
    public static IApplicationBuilder UseLogging([NotNull] this IApplicationBuilder builder)
    {
        // Logging only covers middleware and endpoints registered after this call in the pipeline.
        builder.UseMiddleware<LoggingMiddleware>();

        return builder;
    }
}
