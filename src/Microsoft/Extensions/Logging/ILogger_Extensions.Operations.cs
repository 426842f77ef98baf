/*
 * Adds ILogger extensions that wrap a named operation in timed start and completion messages. Each
 * level-specific method forwards to LogOperation with a fixed LogLevel, and LogOperation
 * constructs an OperationLog. That object logs the start message at once and the completion
 * message, with the elapsed time, only when it is disposed through IDisposable.
 */
using Tallenix.Libraries.CSharp.Logging.Abstractions.Operation;
using Tallenix.Libraries.CSharp.Logging.Implementations.Operation;

namespace Microsoft.Extensions.Logging;

public static partial class ILogger_Extensions
{
	public static IOperationLog LogOperationTrace(this             ILogger logger,
	                                              string           operation,
	                                              params object[] args) => logger.LogOperation(operation, LogLevel.Trace, args);
	public static IOperationLog LogOperationDebug(this             ILogger logger,
	                                              string           operation,
	                                              params object[] args) => logger.LogOperation(operation, LogLevel.Debug, args);
	public static IOperationLog LogOperationInformation(this       ILogger logger,
	                                                    string     operation,
	                                                    params     object[] args) => logger.LogOperation(operation, LogLevel.Information, args);
	public static IOperationLog LogOperationWarning(this ILogger logger,
	                                                string     operation,
	                                                params     object[] args) => logger.LogOperation(operation, LogLevel.Warning, args);
	public static IOperationLog LogOperationError(this ILogger logger,
	                                              string           operation,
	                                              params object[] args) => logger.LogOperation(operation, LogLevel.Error, args);
	public static IOperationLog LogOperationCritical(this             ILogger logger,
	                                                 string           operation,
	                                                 params object[] args) => logger.LogOperation(operation, LogLevel.Critical, args);

	/// <summary>
	/// The operation text goes into the message template, so args fill its placeholders in both
	/// messages. Example: operation "Load {Id}" with args [5] logs Start "Load {Id}". with Id=5,
	/// then Complete "Load {Id}", elapsed: {Elapsed}. with Id=5 and the formatted time. Whether a
	/// level such as None writes anything is left to the logger.
	/// </summary>
	public static IOperationLog LogOperation(this ILogger logger,
	                                         string       operation,
	                                         LogLevel     level,
	                                         params       object[] args)
	{
		return new OperationLog(logger, level, operation, args);
	}
}
