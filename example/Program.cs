// The README's example: HTTP logging as JSON lines on the console and one document a request in S3.
using Serilog;
using Tallenix.Libraries.CSharp.Logging.Attributes;
using Tallenix.Libraries.CSharp.Logging.Tools.Http;
using Tallenix.Libraries.CSharp.Logging.Tools.Serilog;
using Tallenix.Libraries.CSharp.ObjectStorage.S3.Abstractions.Models;

var builder = WebApplication.CreateBuilder(args);

var labels = new Dictionary<string, string> { ["app"] = "example" };
// ClearProviders removes the default providers, so each record goes out only through this Serilog
// logger. The Microsoft override keeps framework lines below Warning off the console. With
// dispose: true, the provider disposes the logger when it is disposed itself.
builder.Logging.ClearProviders().AddSerilog(new LoggerConfiguration()
	.MinimumLevel.Information()
	.MinimumLevel.Override("Microsoft", Serilog.Events.LogEventLevel.Warning)
	.WriteTo.Console(TallenixSerilogFormattersFactory.Json(labels))
	.CreateLogger(), dispose: true);

// Every S3 key read below must be present. The ! operators only quiet nullable warnings, so a
// missing key passes on as null.
var s3 = builder.Configuration.GetSection("S3");
builder.Services.AddTallenixHttpLogging(s =>
{
	s.RequestExecutingLevel   = LogLevel.Information;
	s.RequestUrlLevel         = LogLevel.Information;
	s.RequestQueryLevel       = LogLevel.Information;
	s.RequestBodyLevel        = LogLevel.Information;
	s.ResponseStatusCodeLevel = LogLevel.Information;
	s.ResponseBodyLevel       = LogLevel.Information;
	s.UseObjectStorage        = true;
	s.S3Configuration = new HttpLoggingS3Configuration
	{
		Host      = s3["Host"]!,
		AccessKey = s3["AccessKey"]!,
		SecretKey = s3["SecretKey"]!,
		Bucket    = new ObjectStorageS3BucketName(s3["Bucket"]!)
	};
});

var app = builder.Build();
app.UseTallenixHttpLogging();
// The name comes from the query, so /hello?name=Ann answers "Hello, Ann!" and a missing name gives
// "Hello, world!". This endpoint logs by the global settings above.
app.MapGet("/hello", (string? name) => $"Hello, {name ?? "world"}!");
app.MapPost("/import", Import);
app.Run();

// Every part at Warning except the body, and the document still goes to S3.
[HttpLogging(LogLevel.Warning, UseObjectStorage = true, RequestBodyLevel = LogLevel.None)]
static async Task<string> Import(HttpRequest request, ILogger<Program> logger)
{
	var file = await new StreamReader(request.Body).ReadToEndAsync();
	// The Start line is written at once. The Complete line, with the elapsed time, is written when
	// the using ends after the delay; both are at Information.
	using (logger.LogOperationInformation("Import {File}", file))
		await Task.Delay(50);

	return $"Imported {file}";
}
