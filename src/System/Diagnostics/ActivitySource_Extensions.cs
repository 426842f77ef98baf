using Tallenix.Libraries.CSharp.Logging.Tools.Diagnostics;

namespace System.Diagnostics;

public static class ActivitySource_Extensions
{
	/// <summary>
	/// Method for creating activity source with tag.
	/// </summary>
	/// <param name="activitySource">Diagnostic source activity source.</param>
	/// <typeparam name="T">Type for which the tag is created.</typeparam>
	/// <returns>Diagnostic source activity source with tag.</returns>
	public static ActivitySourceWithTag WithTag<T>(this ActivitySource activitySource, T _)
	{
		return new ActivitySourceWithTag<T>(activitySource);
	}
}
