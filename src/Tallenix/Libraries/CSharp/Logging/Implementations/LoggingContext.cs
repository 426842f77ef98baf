using Tallenix.Libraries.CSharp.Logging.Abstractions;
using Microsoft.Extensions.Logging;
using System.Diagnostics;

namespace Tallenix.Libraries.CSharp.Logging.Implementations;

public class LoggingContext : ILoggingContext
{
    private readonly ILoggingSettings _settings;
    /// <summary>
    /// Typed as the interface so explicit interface members can be called from inside the class.
    /// </summary>
    private readonly ILoggingContext self;

    public LoggingContext(ILoggingSettings settings)
    {
        _settings = settings;
        self = this;
    }

    internal static ILoggingContext Log(ILoggingSettings settings) => new LoggingContext(settings);

    /// <summary>
    /// Null settings make both NeedLog checks return false, so nothing is recorded.
    /// </summary>
    internal static ILoggingContext NoLog() => new LoggingContext(null);

    bool ILoggingContext.NeedLogRequest => NeedLogRequest();

    bool ILoggingContext.NotNeedLogRequest => !self.NeedLogRequest;

    bool ILoggingContext.NeedLogResponse => NeedLogResponse();

    bool ILoggingContext.NotNeedLogResponse => !self.NeedLogResponse;

    /// <summary>
    /// Null when no current Activity exists, and the upload file name is built from it.
    /// </summary>
    string ILoggingContext.TraceId => Activity.Current?.TraceId.ToString();

    ILoggingSettings ILoggingContext.Settings => _settings;

    /// <summary>
    /// True if any request part has a level other than None.
    /// </summary>
    private bool NeedLogRequest()
    {
        if (self.Settings == null)
        {
            return false;
        }

        return self.Settings.RequestUrl != LogLevel.None ||
            self.Settings.RequestQuery != LogLevel.None ||
            self.Settings.RequestHeaders != LogLevel.None ||
            self.Settings.RequestBody != LogLevel.None;
    }

    /// <summary>
    /// True if either response part has a level other than None.
    /// </summary>
    private bool NeedLogResponse()
    {
        if (self.Settings == null)
        {
            return false;
        }

        return self.Settings.ResponseHeaders != LogLevel.None || self.Settings.ResponseBody != LogLevel.None;
    }
}
