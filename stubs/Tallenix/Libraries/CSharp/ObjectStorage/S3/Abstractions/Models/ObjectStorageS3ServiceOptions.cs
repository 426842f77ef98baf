// Stand-in for the outside library Tallenix.Libraries.CSharp.ObjectStorage.S3, which no registry
// serves: only the members the logging library calls.
namespace Tallenix.Libraries.CSharp.ObjectStorage.S3.Abstractions.Models;

public class ObjectStorageS3ServiceOptions : IObjectStorageS3ServiceOptions
{
	public string Host { get; set; } = "";
	public bool Ssl { get; set; }
	public string AccessKey { get; set; } = "";
	public string SecretKey { get; set; } = "";
	public ObjectStorageS3BucketName DefaultBucket { get; set; } = null!;
}
