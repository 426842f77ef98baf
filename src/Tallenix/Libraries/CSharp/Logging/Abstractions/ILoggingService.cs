using Microsoft.AspNetCore.Http;

namespace Tallenix.Libraries.CSharp.Logging.Abstractions;

public interface ILoggingService
{
    /// <summary>
    /// LogResponseAsync may run the rest of the pipeline itself; see its return value.
    /// </summary>
    Task LogRequestAsync();
    Task<bool> LogResponseAsync(RequestDelegate nextAsync);

    Task LogSave();

    void LogExecuting(string endpointName);
    void LogExecuted(string endpointName);
}
