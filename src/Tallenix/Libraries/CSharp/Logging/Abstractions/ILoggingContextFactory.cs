namespace Tallenix.Libraries.CSharp.Logging.Abstractions;

/// <summary>
/// Get returns the same context on every call for one factory instance.
/// </summary>
public interface ILoggingContextFactory
{
    ILoggingContext Get();
}
