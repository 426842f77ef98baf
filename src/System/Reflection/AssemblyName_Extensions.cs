using System.Diagnostics;

namespace System.Reflection;

public static class AssemblyName_Extensions
{
	/// <summary>
	/// Method for creating a diagnostic source activity.
	/// </summary>
	/// <param name="assembly">The assembly being identified, along with its version.</param>
	/// <returns>Diagnostic source activity source.</returns>
	public static ActivitySource CreateActivitySource(this AssemblyName assembly)
	{
		var name    = assembly.Name;
		// Throws if the assembly name has no version.
		var version = assembly.Version.ToString();

		return new ActivitySource(name, version);
	}
}
