using Tallenix.Libraries.CSharp.Logging.Abstractions.Http;
using Tallenix.Libraries.CSharp.Logging.Abstractions.Http.Models;
using Tallenix.Libraries.CSharp.ObjectStorage.S3.Abstractions;
using Tallenix.Libraries.CSharp.ObjectStorage.S3.Abstractions.Models;
using Microsoft.Extensions.Logging;

namespace Tallenix.Libraries.CSharp.Logging.Implementations.Http;

/// <summary>
/// HTTP logs uploader
/// </summary>
internal class HttpLoggingUploader : IHttpLoggingUploader
{
    /// <summary>
    /// This name selects the S3 client settings from the factory. Renaming the class changes the
    /// client that is used.
    /// </summary>
    internal const string S3ClientName = nameof(HttpLoggingUploader);
    
    private readonly IObjectStorageS3Service              _objectStorage;
    private readonly IHttpLoggingSettings                 _settings;
    private readonly IHttpLoggingPathBuilder              _pathBuilder;
    private readonly ILogger<HttpLoggingUploader> _logger;
    
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="factory">S3 factory</param>
    /// <param name="settings">HTTP logging settings</param>
    /// <param name="pathBuilder">Path builder service</param>
    /// <param name="logger">Logger</param>
    public HttpLoggingUploader(IObjectStorageS3Factory factory, 
                               IHttpLoggingSettings settings,
                               IHttpLoggingPathBuilder pathBuilder,
                               ILogger<HttpLoggingUploader> logger)
    {
        // The client is created once, in the constructor, and reused for every upload.
        _objectStorage = factory.Create(S3ClientName);
        _settings      = settings;
        _pathBuilder   = pathBuilder;
        _logger        = logger;
    }
    
    /// <summary>
    /// Upload log message file to object storage
    /// </summary>
    /// <param name="message">A log file</param>
    /// <param name="traceId">A trace identifier</param>
    public async Task UploadAsync(HttpLoggingMessage message, string traceId)
    {
        // The bucket is assumed to be configured. The null-forgiving operator only silences the
        // compiler warning and adds no runtime check.
        ObjectStorageS3BucketName bucket    = _settings.S3Configuration.Bucket!;
        // The trace id sets both the file name and its folder path. Two requests with the same
        // trace id write to the same object.
        string                    fileName  = traceId + ".log";
        string                    directory = _pathBuilder.Build(fileName);
        
        FileUploadResult result = await UploadAsync(message, bucket, directory, fileName);
        
        // A failed upload is only logged as a warning, so a failed save never reaches the request
        // pipeline.
        if (result.IsFail)
        {
            _logger.LogWarning("Can't upload log file to S3 bucket: {Bucket}, directory {Directory}, FileName: {FileName}", bucket.Value, directory, fileName);
            return;
        }

        _logger.LogDebug("Log file {FileName} successfully uploaded to S3 bucket {Bucket}, directory {Directory}.", fileName, bucket.Value, directory);
    }

    /// <summary>
    /// Upload file to object storage
    /// </summary>
    /// <param name="message">Log message file</param>
    /// <param name="bucket">A bucket where file are located</param>
    /// <param name="directory">The directory in bucket where file are located</param>
    /// <param name="fileName">The name of file</param>
    private async Task<FileUploadResult> UploadAsync(HttpLoggingMessage message, ObjectStorageS3BucketName bucket, string directory, string fileName)
    {
        UploadParameters parameters = new UploadParameters
        {
            Bucket    = bucket,
            Directory = directory,
            FileName  = fileName
        };

        return await _objectStorage.UploadAsync(message, parameters);
    }
}
