namespace Tallenix.Libraries.CSharp.Logging.Abstractions;

/// <summary>
/// The Not members are negations of the Need members.
/// </summary>
public interface ILoggingContext
{
    bool NeedLogRequest { get; }
    bool NeedLogResponse { get; }
    bool NotNeedLogRequest { get; }
    bool NotNeedLogResponse { get; }

    string TraceId { get; }

    ILoggingSettings Settings { get; }
}
