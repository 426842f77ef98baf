/*
 * Wraps an ActivitySource so each activity it starts gets an interface.name tag built from a type.
 * The generic subclass supplies typeof(T). By default, Start uses the calling member's name as the
 * activity name.
 */
using Cyvatra.Libraries.CSharp.Extensions;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Tallenix.Libraries.CSharp.Logging.Tools.Diagnostics;

public class ActivitySourceWithTag<T>: ActivitySourceWithTag
{
	public ActivitySourceWithTag(ActivitySource activitySource) : base(typeof(T), activitySource)
	{
	}
}


public class ActivitySourceWithTag
{
	private readonly ActivitySource _activitySource;
	private readonly string         _tag;

	public ActivitySourceWithTag(Type type, ActivitySource activitySource)
	{
		_activitySource = activitySource;
		_tag            = type.GetTag();
	}

	public Activity Start([CallerMemberName] string       name = "",
	                      ActivityKind                 kind = ActivityKind.Internal)
	{
		var activity = _activitySource.StartActivity(name, kind);
		// StartActivity returns null when nothing listens to the source, so the tag is added only
		// to an existing activity and Start may return null.
		activity?.AddTag("interface.name", _tag);
		return activity;
	}
}
