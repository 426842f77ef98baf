/*
 * Holds connection settings for the object storage used by HTTP logging and exposes them through
 * IObjectStorageS3ServiceOptions, with Bucket served as DefaultBucket. It can be built empty, from
 * another options instance with an optional bucket override, or as a copy of another
 * configuration. HasConfiguration checks only the host and both keys; Ssl and Bucket do not affect
 * it.
 */
using Tallenix.Libraries.CSharp.ObjectStorage.S3.Abstractions;
using Tallenix.Libraries.CSharp.ObjectStorage.S3.Abstractions.Models;

namespace Tallenix.Libraries.CSharp.Logging.Tools.Http;

public class HttpLoggingS3Configuration : IObjectStorageS3ServiceOptions
{
	public HttpLoggingS3Configuration()
	{
		Host = null;
		Ssl = false;
		AccessKey = null;
		SecretKey = null;
		Bucket = default;
	}

	public HttpLoggingS3Configuration(IObjectStorageS3ServiceOptions options, ObjectStorageS3BucketName? bucket = default)
	{
		Host      = options.Host;
		Ssl       = options.Ssl;
		AccessKey = options.AccessKey;
		SecretKey = options.SecretKey;
		// A null bucket argument keeps the source options' default bucket.
		Bucket    = bucket ?? options.DefaultBucket;
	}
	
	/// <summary>
	/// Field-by-field copy, so later changes to the copy leave the source unchanged.
	/// </summary>
	public HttpLoggingS3Configuration(HttpLoggingS3Configuration configuration)
	{
		Host      = configuration.Host;
		Ssl       = configuration.Ssl;
		AccessKey = configuration.AccessKey;
		SecretKey = configuration.SecretKey;
		Bucket    = configuration.Bucket;
	}

	public string Host { get; set; }
	public bool   Ssl  { get; set; }

	public string AccessKey { get; set; }
	public string SecretKey { get; set; }

	public ObjectStorageS3BucketName Bucket { get; set; }

	internal bool HasConfiguration
	{
		get
		{
			// Null, empty and whitespace-only values all count as missing. For example, a Host of
			// two spaces makes this false.
			if (string.IsNullOrWhiteSpace(Host))
				return false;
			
			if (string.IsNullOrWhiteSpace(AccessKey))
				return false;

			if (string.IsNullOrWhiteSpace(SecretKey))
				return false;
			
			return true;
		}
	}

	string                           IObjectStorageS3ServiceOptions.Host            => Host;
	bool                             IObjectStorageS3ServiceOptions.Ssl             => Ssl;
	string                           IObjectStorageS3ServiceOptions.AccessKey       => AccessKey;
	string                           IObjectStorageS3ServiceOptions.SecretKey       => SecretKey;
	ObjectStorageS3BucketName        IObjectStorageS3ServiceOptions.DefaultBucket   => Bucket;
}
