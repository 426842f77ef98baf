// Stand-in for the outside library Cyvatra.Libraries.CSharp.Extensions, which no registry serves:
// only the member the logging library calls.
namespace Cyvatra.Libraries.CSharp.Extensions;

public static class TypeExtensions
{
	/// <summary>
	/// The type's full name, or its plain name where it has none (an open generic parameter).
	/// </summary>
	public static string GetTag(this Type type) => type.FullName ?? type.Name;
}
