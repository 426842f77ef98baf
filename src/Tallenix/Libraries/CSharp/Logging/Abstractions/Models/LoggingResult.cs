namespace Tallenix.Libraries.CSharp.Logging.Abstractions.Models;

/// <summary>
/// One recorded part: Part is the message-template placeholder that Content fills.
/// </summary>
internal class LoggingResult
{
    public string Message { get; set; }
    public string Part { get; set; }
    public string Content { get; set; }
    public Microsoft.Extensions.Logging.LogLevel Level { get; set; }
}
