using Newtonsoft.Json;
using Serilog.Formatting;
using Serilog.Templates;
using Serilog.Templates.Themes;

namespace Tallenix.Libraries.CSharp.Logging.Tools.Serilog;

/// <summary>
/// Factory for serilog text formatters.
/// </summary>
public static class TallenixSerilogFormattersFactory
{
	/// <summary>
	/// Create JSON text formatter.
	/// </summary>
	/// <param name="labels">
	/// Additional labels.
	/// Or null for no additional labels.
	/// </param>
	/// <returns>
	/// Expression template.
	/// </returns>
	public static ITextFormatter Json(IReadOnlyDictionary<string, string> labels)
	{
		// Information is left out of Level so that the most common level adds no field.
		var parts = new[]
		            {
			            "Timestamp: @t",
			            "Message: @m",
			            "Exception: @x",
			            "Level: if @l = 'Information' then undefined() else @l",
			            "TraceId: TraceId",
			            "SpanId: SpanId",
			            "SourceContext: SourceContext",
			            "Labels: " + PrepareLabels(labels),
			            "Properties: if rest() = {} then undefined() else {..rest()}"
		            };

		return CreateExpressionTemplate(parts);
	}

	/// <summary>
	/// Create short name JSON text formatter.
	/// </summary>
	/// <param name="labels">
	/// Additional labels.
	/// Or null for no additional labels.
	/// </param>
	/// <returns>
	/// Expression template.
	/// </returns>
	public static ITextFormatter ShortJson(IReadOnlyDictionary<string, string> labels)
	{
		// Short keys shrink each line. Mapping the original property names to undefined() keeps
		// TraceId, SpanId and SourceContext from appearing again under p through rest().
		var parts = new[]
		            {
			            "t: @t",
			            "m: @m",
			            "x: @x",
			            "l: if @l = 'Information' then undefined() else @l",
			            "tr: TraceId",
			            "TraceId: undefined()",
			            "sp: SpanId",
			            "SpanId: undefined()",
			            "sc: SourceContext",
			            "SourceContext: undefined()",
			            "lb: " + PrepareLabels(labels),
			            "p: if rest() = {} then undefined() else {..rest()}"
		            };

		return CreateExpressionTemplate(parts);
	}

	/// <summary>
	/// Create serilog expression template.
	/// </summary>
	/// <param name="parts">Json parts.</param>
	/// <returns>Expression template.</returns>
	private static ITextFormatter CreateExpressionTemplate(IEnumerable<string> parts)
	{
		var filter   = parts.Where(e => !string.IsNullOrWhiteSpace(e));
		var raw      = string.Join(',', filter);
		// The outer braces are a template hole and the inner braces build the object literal;
		// blank parts are dropped before joining.
		var template = "{ {" + raw + "} }" + Environment.NewLine;

		return new ExpressionTemplate(template, theme: TemplateTheme.Code);
	}

	/// <summary>
	/// Prepare labels string for placing in serilog expression template.
	/// </summary>
	/// <param name="labels">Labels.</param>
	/// <returns>Serilog labels string.</returns>
	private static string PrepareLabels(IReadOnlyDictionary<string, string> labels)
	{
		if (labels is null)
			return "undefined()";
		
		// Double quotes are swapped for single quotes because string literals in Serilog
		// expressions use single quotes. A quote inside a label value would break the template.
		return JsonConvert.SerializeObject(labels).Replace('"', '\'');
	}
}
