// Stand-in for the outside library Tallenix.Libraries.CSharp.ObjectStorage.S3, which no registry
// serves: its service registration.
using Microsoft.Extensions.DependencyInjection.Extensions;
using Tallenix.Libraries.CSharp.ObjectStorage.S3.Abstractions;
using Tallenix.Libraries.CSharp.ObjectStorage.S3.Implementations;

namespace Microsoft.Extensions.DependencyInjection;

public static class ObjectStorageS3Injections
{
	/// <summary>
	/// Registers the factory once and the options under the client name; null options are kept,
	/// and that client's uploads then fail.
	/// </summary>
	public static IServiceCollection AddObjectStorageS3(this IServiceCollection services, string name, IObjectStorageS3ServiceOptions? options)
	{
		services.TryAddSingleton<IObjectStorageS3Factory, ObjectStorageS3Factory>();
		services.AddSingleton(new ObjectStorageS3Registration(name, options));

		return services;
	}
}
