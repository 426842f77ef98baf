namespace Tallenix.Libraries.CSharp.Logging.Abstractions;

public interface ILoggingUploader
{
    /// <summary>
    /// Stores the content as one file per trace id.
    /// </summary>
    Task UploadAsync(byte[] content, string traceId);
}
