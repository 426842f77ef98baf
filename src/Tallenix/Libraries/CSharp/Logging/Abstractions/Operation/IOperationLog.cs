namespace Tallenix.Libraries.CSharp.Logging.Abstractions.Operation;

/// <summary>
/// One timed operation; disposing it logs the completion line.
/// </summary>
public interface IOperationLog : IDisposable
{
}
