// Stand-in for the outside library Tallenix.Libraries.CSharp.ObjectStorage.S3, which no registry
// serves: only the members the logging library calls.
namespace Tallenix.Libraries.CSharp.ObjectStorage.S3.Abstractions.Models;

/// <summary>
/// The object key is Directory followed by FileName.
/// </summary>
public class UploadParameters
{
	public ObjectStorageS3BucketName Bucket { get; set; } = null!;
	public string Directory { get; set; } = "";
	public string FileName { get; set; } = "";
}

public class FileUploadParameters : UploadParameters
{
	public byte[] Content { get; set; } = [];
}

public class FileUploadResult
{
	public bool IsSuccess { get; init; }
	public bool IsFail => !IsSuccess;
}
