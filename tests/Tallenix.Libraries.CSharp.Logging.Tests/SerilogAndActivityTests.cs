/*
 * Two Serilog events are formatted by the library's JSON formatters into a string, and each line
 * is parsed back to check field names, labels and when the level appears. The activity test checks
 * a source built from this assembly's name and version, and the tagged activities it starts once a
 * listener is present.
 */
using System.Diagnostics;
using Newtonsoft.Json.Linq;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;
using Tallenix.Libraries.CSharp.Logging.Tools.Serilog;

namespace Tallenix.Libraries.CSharp.Logging.Tests;

public class SerilogAndActivityTests
{
	/// <summary>
	/// Passes each event straight to the formatter, so the writer holds exactly the formatter's
	/// output.
	/// </summary>
	private class TextSink(ITextFormatter formatter, TextWriter writer) : ILogEventSink
	{
		public void Emit(LogEvent logEvent) => formatter.Format(logEvent, writer);
	}

	private static JObject[] Write(ITextFormatter formatter)
	{
		var writer = new StringWriter();
		using (var logger = new LoggerConfiguration().WriteTo.Sink(new TextSink(formatter, writer)).CreateLogger())
		{
			// This writes an Information event with a source context and a Name property, followed
			// by a Warning event with an exception.
			logger.ForContext<SerilogAndActivityTests>().Information("Hello {Name}", "Ann");
			logger.Warning(new InvalidOperationException("boom"), "Careful");
		}

		// Splitting on NewLine and parsing each piece checks that every event is one whole JSON
		// object on its own line.
		return writer.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries).Select(JObject.Parse).ToArray();
	}

	[Fact]
	public void JsonFormattersWriteOneObjectALine()
	{
		var labels = new Dictionary<string, string> { ["app"] = "shop" };

		var json = Write(TallenixSerilogFormattersFactory.Json(labels));
		Assert.Equal(2, json.Length);
		Assert.NotNull(json[0]["Timestamp"]);
		Assert.Equal("Hello Ann", (string?)json[0]["Message"]);
		// The Information line has no Level field, while the Warning line carries "Warning".
		Assert.Null(json[0]["Level"]);
		Assert.Equal("shop", (string?)json[0]["Labels"]!["app"]);
		Assert.Equal("Ann", (string?)json[0]["Properties"]!["Name"]);
		Assert.Equal("Warning", (string?)json[1]["Level"]);
		Assert.Contains("boom", (string?)json[1]["Exception"]);

		// ShortJson uses short keys: m, lb, sc, p, l, x and t. Only Name appears under p, so the
		// source context is not repeated among the properties.
		var shortJson = Write(TallenixSerilogFormattersFactory.ShortJson(labels));
		Assert.Equal("Hello Ann", (string?)shortJson[0]["m"]);
		Assert.Equal("shop", (string?)shortJson[0]["lb"]!["app"]);
		Assert.Equal(typeof(SerilogAndActivityTests).FullName, (string?)shortJson[0]["sc"]);
		Assert.Equal(new[] { "Name" }, ((JObject)shortJson[0]["p"]!).Properties().Select(e => e.Name));
		Assert.Equal("Warning", (string?)shortJson[1]["l"]);
		Assert.Contains("boom", (string?)shortJson[1]["x"]);
		Assert.NotNull(shortJson[1]["t"]);
	}

	[Fact]
	public void NullLabelsGiveLinesWithNoLabelsField()
	{
		// null labels are accepted, and the lines then have no Labels or lb field at all.
		Assert.All(Write(TallenixSerilogFormattersFactory.Json(null!)), e => Assert.Null(e["Labels"]));
		Assert.All(Write(TallenixSerilogFormattersFactory.ShortJson(null!)), e => Assert.Null(e["lb"]));
	}

	[Fact]
	public void ActivitySourceIsNamedAfterTheAssemblyAndStartsTaggedActivities()
	{
		var assembly = typeof(SerilogAndActivityTests).Assembly.GetName();
		using var source = typeof(SerilogAndActivityTests).CreateAssemblyActivitySource();
		Assert.Equal(assembly.Name, source.Name);
		Assert.Equal(assembly.Version!.ToString(), source.Version);

		// With no listener, Start returns null, so callers must allow for a null activity.
		Assert.Null(source.WithTag(this).Start());

		// Sampling AllData for this source alone makes Start return a real activity.
		using var listener = new ActivityListener
		                     {
			                     ShouldListenTo = e => e == source,
			                     Sample         = (ref ActivityCreationOptions<ActivityContext> _) => ActivitySamplingResult.AllData
		                     };
		ActivitySource.AddActivityListener(listener);
		using var activity = source.WithTag(this).Start();

		// The operation name is the calling method's name. The interface.name tag holds the full
		// type name of the object passed to WithTag.
		Assert.Equal(nameof(ActivitySourceIsNamedAfterTheAssemblyAndStartsTaggedActivities), activity.OperationName);
		Assert.Equal(typeof(SerilogAndActivityTests).FullName, activity.GetTagItem("interface.name"));
	}
}
