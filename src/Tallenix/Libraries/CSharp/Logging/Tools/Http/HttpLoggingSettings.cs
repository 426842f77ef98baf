/*
 * Holds the log level for each part of an HTTP request and response, plus the object storage
 * switch and the S3 configuration. The parameterless constructor sets every level to None and
 * turns storage off. The copy constructor duplicates another settings object, including a new S3
 * configuration instance, so changes to a per-request copy don't reach the source. Apply then
 * overlays an HttpLoggingAttribute, taking only the values the attribute marks as custom.
 */
using Tallenix.Libraries.CSharp.Logging.Abstractions.Http;
using Tallenix.Libraries.CSharp.Logging.Attributes;
using Microsoft.Extensions.Logging;

namespace Tallenix.Libraries.CSharp.Logging.Tools.Http;

public class HttpLoggingSettings: IHttpLoggingSettings
{
	public HttpLoggingSettings()
	{
		RequestExecutingLevel  = LogLevel.None;
		RequestUrlLevel        = LogLevel.None;
		RequestQueryLevel      = LogLevel.None;
		RequestHeadersLevel    = LogLevel.None;
		RequestBodyLevel       = LogLevel.None;
		ResponseStatusCodeLevel = LogLevel.None;
		ResponseHeadersLevel    = LogLevel.None;
		ResponseBodyLevel       = LogLevel.None;
		UseObjectStorage        = false;
		S3Configuration         = null;
	}

	/// <summary>
	/// The context factory builds its per-request copy here before applying endpoint attributes. A
	/// null S3Configuration stays null rather than becoming an empty configuration.
	/// </summary>
	internal HttpLoggingSettings(IHttpLoggingSettings settings)
	{
		RequestExecutingLevel   = settings.RequestExecutingLevel;
		RequestUrlLevel         = settings.RequestUrlLevel;
		RequestQueryLevel       = settings.RequestQueryLevel;
		RequestHeadersLevel     = settings.RequestHeadersLevel;
		RequestBodyLevel        = settings.RequestBodyLevel;
		ResponseStatusCodeLevel = settings.ResponseStatusCodeLevel;
		ResponseHeadersLevel    = settings.ResponseHeadersLevel;
		ResponseBodyLevel       = settings.ResponseBodyLevel;
		UseObjectStorage        = settings.UseObjectStorage;
		S3Configuration         = settings.S3Configuration is null
			                          ? null
			                          : new HttpLoggingS3Configuration(settings.S3Configuration);
	}

	public LogLevel RequestExecutingLevel   { get; set; }
	public LogLevel RequestUrlLevel         { get; set; }
	public LogLevel RequestQueryLevel       { get; set; }
	public LogLevel RequestHeadersLevel     { get; set; }
	public LogLevel RequestBodyLevel        { get; set; }
	public LogLevel ResponseStatusCodeLevel { get; set; }
	public LogLevel ResponseHeadersLevel    { get; set; }
	public LogLevel ResponseBodyLevel       { get; set; }

	public bool                     UseObjectStorage { get; set; }
	public HttpLoggingS3Configuration S3Configuration { get; set; }

	/// <summary>
	/// Each field changes only when its HasCustom flag is set. For example, with RequestUrlLevel
	/// Information in the registered settings and an attribute that sets only RequestBodyLevel
	/// Debug, the result is Url Information and Body Debug, and the other levels keep their values.
	/// </summary>
	internal void Apply(HttpLoggingAttribute attribute)
	{
		if (attribute.HasCustomRequestExecutingLevel)
			RequestExecutingLevel = attribute.RequestExecutingLevel;

		if (attribute.HasCustomRequestUrlLevel)
			RequestUrlLevel = attribute.RequestUrlLevel;
		
		if (attribute.HasCustomRequestQueryLevel)
			RequestQueryLevel = attribute.RequestQueryLevel;
		
		if (attribute.HasCustomRequestHeadersLevel)
			RequestHeadersLevel = attribute.RequestHeadersLevel;
		
		if (attribute.HasCustomRequestBodyLevel)
			RequestBodyLevel = attribute.RequestBodyLevel;
		
		if (attribute.HasCustomResponseStatusCodeLevel)
			ResponseStatusCodeLevel = attribute.ResponseStatusCodeLevel;
		
		if (attribute.HasCustomResponseHeadersLevel)
			ResponseHeadersLevel = attribute.ResponseHeadersLevel;
		
		if (attribute.HasCustomResponseBodyLevel)
			ResponseBodyLevel = attribute.ResponseBodyLevel;
		
		// Only the storage switch can be overridden per endpoint; S3Configuration is never changed
		// by Apply.
		if (attribute.HasCustomUseObjectStorage)
			UseObjectStorage = attribute.UseObjectStorage;
	}
}
