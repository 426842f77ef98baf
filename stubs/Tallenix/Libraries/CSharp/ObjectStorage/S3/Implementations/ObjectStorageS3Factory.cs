// Stand-in for the outside library Tallenix.Libraries.CSharp.ObjectStorage.S3, which no registry
// serves: gives the client registered under a name.
using Tallenix.Libraries.CSharp.ObjectStorage.S3.Abstractions;

namespace Tallenix.Libraries.CSharp.ObjectStorage.S3.Implementations;

/// <summary>
/// Options registered under one client name.
/// </summary>
internal record ObjectStorageS3Registration(string Name, IObjectStorageS3ServiceOptions? Options);

internal class ObjectStorageS3Factory : IObjectStorageS3Factory
{
	private readonly IEnumerable<ObjectStorageS3Registration> _registrations;

	public ObjectStorageS3Factory(IEnumerable<ObjectStorageS3Registration> registrations) => _registrations = registrations;

	/// <summary>
	/// The last registration of a name wins; an unknown name gives a client without options.
	/// </summary>
	public IObjectStorageS3Service Create(string name)
	{
		var registration = _registrations.LastOrDefault(e => e.Name == name);

		return new ObjectStorageS3Service(registration?.Options);
	}
}
