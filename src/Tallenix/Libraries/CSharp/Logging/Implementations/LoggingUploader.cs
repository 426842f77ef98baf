using Tallenix.Libraries.CSharp.Logging.Abstractions;
using Tallenix.Libraries.CSharp.Logging.Tools;
using Tallenix.Libraries.CSharp.ObjectStorage.S3.Abstractions;
using Tallenix.Libraries.CSharp.ObjectStorage.S3.Abstractions.Models;
using Microsoft.Extensions.Logging;
using System.Text;

namespace Tallenix.Libraries.CSharp.Logging.Implementations;

internal class LoggingUploader : ILoggingUploader
{
    private readonly IObjectStorageS3Service _objectStorage;
    private readonly ILoggingSettings _settings;
    private readonly ILogger<LoggingUploader> _logger;

    public LoggingUploader(
        IObjectStorageS3Factory factory,
        ILoggingSettings settings,
        ILogger<LoggingUploader> logger)
    {
        _objectStorage = factory.Create("Logging");
        _settings = settings;
        _logger = logger;
    }

    /// <summary>
    /// The object key is derived from the trace id, e.g. "abcdef12.log" is stored under
    /// "ab/cd/ef/". A null trace id yields ".log", which the path builder rejects.
    /// </summary>
    async Task ILoggingUploader.UploadAsync(byte[] content, string traceId)
    {
        string filename = BuildName(traceId, "log");
        string path = LoggingPathBuilder.Build(filename);

        var parameters = new FileUploadParameters
        {
            Bucket = new(_settings.Bucket),
            Directory = path,
            FileName = filename,
            Content = content
        };

        var result = await _objectStorage.UploadAsync(parameters);

        // A failed upload is logged as a warning and not thrown, so the request still completes.
        if (result.IsSuccess)
        {
            _logger.LogInformation(
                "Log file {FileName} successfully uploaded to S3 bucket {BucketName}.",
                parameters.FileName,
                _settings.Bucket);

            return;
        }

        _logger.LogWarning("Can't upload log file to S3 bucket {BucketName}.", _settings.Bucket);
    }

    /// <summary>
    /// Appends ".extension" only when an extension is given.
    /// </summary>
    private static string BuildName(string name, string extension)
    {
        var builder = new StringBuilder(name);

        if (!string.IsNullOrEmpty(extension))
        {
            builder.Append($".{extension}");
        }

        return builder.ToString();
    }
}
