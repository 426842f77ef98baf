using Tallenix.Libraries.CSharp.ObjectStorage.S3.Abstractions.Models;

namespace Tallenix.Libraries.CSharp.Logging.Tools;

public static class ObjectStorageBuckets
{
    /// <summary>
    /// Fixed bucket name exposed for callers; the uploader reads its bucket from settings instead.
    /// </summary>
    public static ObjectStorageS3BucketName Logs { get; } = new("draneren-logs");
}
