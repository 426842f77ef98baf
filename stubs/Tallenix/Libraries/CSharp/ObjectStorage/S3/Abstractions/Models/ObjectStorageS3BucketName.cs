// Stand-in for the outside library Tallenix.Libraries.CSharp.ObjectStorage.S3, which no registry
// serves: only the members the logging library calls.
namespace Tallenix.Libraries.CSharp.ObjectStorage.S3.Abstractions.Models;

public class ObjectStorageS3BucketName
{
	public ObjectStorageS3BucketName(string value) => Value = value;

	public string Value { get; }
}
