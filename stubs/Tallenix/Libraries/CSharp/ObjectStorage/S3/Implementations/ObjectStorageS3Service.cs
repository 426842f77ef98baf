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
	private readonly Lazy<IMinioClient> _client;

	/// <summary>
	/// The client is built once, on the first upload; null options give a client whose every
	/// upload fails.
	/// </summary>
	public ObjectStorageS3Service(IObjectStorageS3ServiceOptions? options)
		=> _client = new Lazy<IMinioClient>(() => new MinioClient()
			.WithEndpoint(options!.Host)
			.WithCredentials(options.AccessKey, options.SecretKey)
			.WithSSL(options.Ssl)
			.Build());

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
			using var stream = new MemoryStream(parameters.Content);

			await _client.Value.PutObjectAsync(new PutObjectArgs()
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
