/*
 * Creates an IOperationLog on an ILogger at a chosen LogLevel. LogOperation builds the
 * OperationLog, and each level-named method forwards to it with a fixed level, so every path ends
 * in the same constructor.
 */
using Tallenix.Libraries.CSharp.Logging.Abstractions.Operation;
using Tallenix.Libraries.CSharp.Logging.Implementations.Operation;
using Microsoft.Extensions.Logging;

namespace Tallenix.Libraries.CSharp.Logging.Extensions
{
	public static class ILogger_Extensions
	{
		public static IOperationLog LogOperation(this ILogger logger, string operation, LogLevel level, params object[] args)
		{
			// The constructor takes level before operation, which is the reverse of this method's
			// parameter order. The args array is passed through as given.
			return new Implementations.Operation.OperationLog(logger, level, operation, args );
		}


		/// <summary>
		/// The params array is forwarded as an array and not wrapped again, so the caller's
		/// arguments arrive unchanged.
		/// </summary>
		public static IOperationLog LogOperationTrace(this ILogger logger, string operation, params object[] args)
			=> LogOperation(logger, operation, LogLevel.Trace, args);


		public static IOperationLog LogOperationDebug(this ILogger logger, string operation, params object[] args)
			=> LogOperation(logger, operation, LogLevel.Debug, args);


		public static IOperationLog LogOperationInformation(this ILogger logger, string operation, params object[] args)
			=> LogOperation(logger, operation, LogLevel.Information, args);


		public static IOperationLog LogOperationWarning(this ILogger logger, string operation, params object[] args)
			=> LogOperation(logger, operation, LogLevel.Warning, args);


		public static IOperationLog LogOperationError(this ILogger logger, string operation, params object[] args)
			=> LogOperation(logger, operation, LogLevel.Error, args);


		/// <summary>
		/// Same forwarding as above, fixed at LogLevel.Critical.
		/// </summary>
		public static IOperationLog LogOperationCritical(this ILogger logger, string operation, params object[] args)
			=> LogOperation(logger, operation, LogLevel.Critical, args);
	}
}
