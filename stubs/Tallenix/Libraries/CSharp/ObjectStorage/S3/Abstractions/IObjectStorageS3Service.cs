// Stand-in for the outside library Tallenix.Libraries.CSharp.ObjectStorage.S3, which no registry
// serves: only the members the logging library calls.
using Tallenix.Libraries.CSharp.ObjectStorage.S3.Abstractions.Models;

namespace Tallenix.Libraries.CSharp.ObjectStorage.S3.Abstractions;

/// <summary>
/// Uploads never throw: any failure comes back as a failed result.
/// </summary>
public interface IObjectStorageS3Service
{
	Task<FileUploadResult> UploadAsync(FileUploadParameters parameters);

	/// <summary>
	/// Stores the content serialized as JSON with Newtonsoft.Json.
	/// </summary>
	Task<FileUploadResult> UploadAsync<T>(T content, UploadParameters parameters);
}
