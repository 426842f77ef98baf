using Tallenix.Libraries.CSharp.Logging.Tools.Delegates;

namespace Microsoft.Extensions.Logging;

public static partial class ILogger_Extensions
{
	/// <summary>
	/// Generate delegate for current logger.
	/// </summary>
	/// <param name="logger">Logger.</param>
	/// <param name="level">Level for messages.</param>
	/// <returns>Delegate instance.</returns>
	public static Logger Delegate(this ILogger logger, LogLevel level)
	{
		// The level is captured, so every message sent through the delegate uses it.
		return (message, args) =>
		       {
			       logger.Log(level, message, args);
		       };
	}
}
