// Stand-in for the outside library Tallenix.Libraries.CSharp.ObjectStorage.S3, which no registry
// serves: only the members the logging library calls.
using Tallenix.Libraries.CSharp.ObjectStorage.S3.Abstractions.Models;

namespace Tallenix.Libraries.CSharp.ObjectStorage.S3.Abstractions;

/// <summary>
/// Where the S3 server is (Host as host:port) and how to sign in to it.
/// </summary>
public interface IObjectStorageS3ServiceOptions
{
	string Host { get; }
	bool Ssl { get; }
	string AccessKey { get; }
	string SecretKey { get; }
	ObjectStorageS3BucketName DefaultBucket { get; }
}
