using System.Diagnostics;
using Microsoft.Extensions.Logging;

namespace Tallenix.Libraries.CSharp.Logging.Extensions;

/// <summary>
/// Операция по логированию с определенным уровнем.
/// </summary>
public sealed class OperationLog : IDisposable
{
    private readonly string _operation;
    private readonly ILogger _logger;
    private readonly LogLevel _level;
    private readonly Stopwatch _stopwatch;

    /// <summary>
    /// Создает новый экземпляр класса <see cref="OperationLog"/>.
    /// </summary>
    /// <param name="logger">Логгер.</param>
    /// <param name="level">Уровень логгирования программы.</param>
    /// <param name="operation">Название операции.</param>
    public OperationLog(ILogger logger, LogLevel level, string operation)
    {
        _logger = logger;
        _level = level;
        _operation = operation;
        _stopwatch = Stopwatch.StartNew();

        logger.Log(level, "Start \"{Operation}\".", _operation);
    }

    void IDisposable.Dispose()
    {
        _stopwatch.Stop();

        // The "c" format gives constant time-span text such as "00:00:01.2500000" whatever the
        // culture.
        _logger.Log(_level, "Complete \"{Operation}\", elapsed: {Elapsed}.", _operation, _stopwatch.Elapsed.ToString("c"));
    }
}
