/*
 * Logs the start and completion of an operation at one fixed level, timing it with a stopwatch
 * started in the constructor.
 */
using Tallenix.Libraries.CSharp.Logging.Abstractions.Operation;
using Microsoft.Extensions.Logging;
using System.Diagnostics;

namespace Tallenix.Libraries.CSharp.Logging.Implementations.Operation;

internal sealed class OperationLog: IOperationLog, IDisposable
{
	private readonly ILogger  _logger;
	private readonly LogLevel _level;

	private readonly string    _operation;
	private readonly object[] _args;

	private readonly Stopwatch _stopwatch;
	
	internal OperationLog(ILogger    logger,
	                    LogLevel  level,
	                    string    operation,
	                    params    object[] args)
	{
		_logger    = logger;
		_level     = level;
		
		_operation = operation;
		_args      = args;
		
		_stopwatch = Stopwatch.StartNew();

		_logger.Log(_level, $"Start \"{_operation}\".", _args);
	}

	void IDisposable.Dispose()
	{
		_stopwatch.Stop();

		// The elapsed time is appended after the caller's args, so it fills the {Elapsed} hole
		// that follows any placeholders in the operation text. With the "c" format, 1.5 seconds
		// appears as 00:00:01.5000000.
		var args = new List<object>();
		args.AddRange(_args);
		args.Add(_stopwatch.Elapsed.ToString("c"));

		_logger.Log(
			_level,
			$"Complete \"{_operation}\", elapsed: {{Elapsed}}.",
			args.ToArray());
	}
}
