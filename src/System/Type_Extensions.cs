using System.Diagnostics;
using System.Reflection;

namespace System;

public static class Type_Extensions
{
	/// <summary>
	/// Method for creating a diagnostic source activity.
	/// </summary>
	/// <param name="type">Type for which the activity source is created.</param>
	/// <returns>Diagnostic source activity source.</returns>
	public static ActivitySource CreateAssemblyActivitySource(this Type type)
	{
		// Named and versioned after the type's assembly, so every type in one assembly gets an
		// equally named source.
		var assembly     = type.Assembly;
		var assemblyName = assembly.GetName();

		return assemblyName.CreateActivitySource();
	}
}
