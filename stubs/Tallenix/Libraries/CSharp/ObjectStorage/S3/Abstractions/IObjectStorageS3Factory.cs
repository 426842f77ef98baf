// Stand-in for the outside library Tallenix.Libraries.CSharp.ObjectStorage.S3, which no registry
// serves: only the members the logging library calls.
namespace Tallenix.Libraries.CSharp.ObjectStorage.S3.Abstractions;

/// <summary>
/// Gives the client registered under a name; it never throws, a name without options gives a
/// client whose uploads fail.
/// </summary>
public interface IObjectStorageS3Factory
{
	IObjectStorageS3Service Create(string name);
}
