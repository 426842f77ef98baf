// Stand-in for the outside library Tallenix.Libraries.CSharp.ObjectStorage.S3, which no registry
// serves: uploads through the Minio package to the S3 server named in the options.
using System.Text;
using Minio;
using Minio.DataModel.Args;
using Newtonsoft.Json;
using Tallenix.Libraries.CSharp.ObjectStorage.S3.Abstractions;
using Tallenix.Libraries.CSharp.ObjectStorage.S3.Abstractions.Models;

namespace Tallenix.Libraries.CSharp.ObjectStorage.S3.Implementations;

internal class ObjectStorageS3Service : IObjectStorageS3Service
{
	private readonly IObjectStorageS3ServiceOptions? _options;

	/// <summary>
	/// Null options give a client whose every upload fails.
	/// </summary>
	public ObjectStorageS3Service(IObjectStorageS3ServiceOptions? options) => _options = options;

	public Task<FileUploadResult> UploadAsync<T>(T content, UploadParameters parameters)
	{
		var json = JsonConvert.SerializeObject(content);

		return UploadAsync(new FileUploadParameters
		{
			Bucket    = parameters.Bucket,
			Directory = parameters.Directory,
			FileName  = parameters.FileName,
			Content   = Encoding.UTF8.GetBytes(json)
		});
	}

	public async Task<FileUploadResult> UploadAsync(FileUploadParameters parameters)
	{
		try
		{
			using var client = new MinioClient()
				.WithEndpoint(_options!.Host)
				.WithCredentials(_options.AccessKey, _options.SecretKey)
				.WithSSL(_options.Ssl)
				.Build();
			using var stream = new MemoryStream(parameters.Content);

			await client.PutObjectAsync(new PutObjectArgs()
				.WithBucket(parameters.Bucket.Value)
				.WithObject(parameters.Directory + parameters.FileName)
				.WithStreamData(stream)
				.WithObjectSize(stream.Length)
				.WithContentType("application/octet-stream"));

			return new FileUploadResult { IsSuccess = true };
		}
		catch (Exception)
		{
			return new FileUploadResult { IsSuccess = false };
		}
	}
}
