/*
 * These tests cover the older API, meaning AddLogging, UseLogging and the Logging and LoggingS3
 * attributes, through the same TestApp. With the defaults, each request writes titled records to
 * the app log. An attribute overrides levels for its endpoint, and SaveToS3 or LoggingS3 store the
 * records as one text file in the shared moto bucket, in place of the app log lines.
 */
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Tallenix.Libraries.CSharp.Logging.Abstractions;
using Tallenix.Libraries.CSharp.Logging.Abstractions.Models;
using Tallenix.Libraries.CSharp.Logging.Implementations;
using Tallenix.Libraries.CSharp.ObjectStorage.S3.Abstractions.Models;

namespace Tallenix.Libraries.CSharp.Logging.Tests;

[Collection(nameof(MotoServer))]
public class LegacyLoggingTests(MotoServer moto)
{
	/// <summary>
	/// Each record is a title, a newline, then its value. Records are matched by their start, so
	/// "/" matches the /echo URL and the header records are checked only up to the title.
	/// </summary>
	private static readonly string[] _records =
	{
		"Request query url:\n/", "Request query string:\n?a=1&b=2", "Request headers:\n", "Request body:\nhello",
		"Response headers:\n", "Response body:\necho:hello"
	};

	private static void AllAt(LoggingSettings s, LogLevel level)
		=> s.RequestUrl = s.RequestQuery = s.RequestHeaders = s.RequestBody = s.ResponseHeaders = s.ResponseBody = level;

	[Logging(LogLevel.Warning)]
	private static Task Warning(HttpContext context) => TestApp.Echo(context);

	[Logging(RequestBody = LogLevel.None)]
	private static Task NoBody(HttpContext context) => TestApp.Echo(context);

	[LoggingS3]
	private static Task Stored(HttpContext context) => TestApp.Echo(context);

	/// <summary>
	/// Every app starts with all six levels at Information and S3 options pointing at moto. The
	/// test's own settings are applied last, so they win.
	/// </summary>
	private Task<TestApp> StartAsync(Action<LoggingSettings> settings)
		=> TestApp.StartAsync(
			s => s.AddLogging(o =>
			{
				AllAt(o, LogLevel.Information);
				o.S3Options = new ObjectStorageS3ServiceOptions { Host = moto.Host, AccessKey = "test", SecretKey = "test" };
				settings(o);
			}),
			a => a.UseLogging(),
			a =>
			{
				a.MapPost("/warning", Warning);
				a.MapPost("/nobody", NoBody);
				a.MapPost("/stored", Stored);
			});

	[Fact]
	public async Task RecordsGoToTheAppLogWhenTheRequestEnds()
	{
		// RoutingDebug adds the Executing and Executed endpoint lines, which the test expects at
		// Debug.
		await using var app = await StartAsync(o => o.RoutingDebug = true);

		await app.PostAsync("/echo");

		Assert.All(_records, record => Assert.Equal(LogLevel.Information, app.Single(record).Level));
		Assert.Contains("X-Test: t", app.Single("Request headers:").Message);
		Assert.DoesNotContain("Authorization", app.Single("Request headers:").Message);
		Assert.Contains("X-Reply: yes", app.Single("Response headers:").Message);
		Assert.Equal(LogLevel.Debug, app.Single("Executing endpoint 'HTTP: POST /echo'").Level);
		Assert.Equal(LogLevel.Debug, app.Single("Executed endpoint 'HTTP: POST /echo'").Level);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public async Task BothServiceVersionsKeepCookiesOutAndLetAnOuterHandlerAnswerAFailure(bool older)
	{
		await using var app = await TestApp.StartAsync(
			s =>
			{
				s.AddLogging(o => AllAt(o, LogLevel.Information));
				if (older)
				{
					// With the same service type registered again, the container resolves this
					// later LoggingService for a single ILoggingService.
					s.AddTransient<ILoggingService, LoggingService>();
				}
			},
			a =>
			{
				a.Use(TestApp.Catch);
				a.UseLogging();
			});

		await app.PostAsync("/echo");
		Assert.Contains(app.Records, e => e.Message.Contains("X-Test: t"));
		Assert.Contains(app.Records, e => e.Message.Contains("X-Reply: yes"));
		// "secret" appears in the cookie, the Authorization header and Set-Cookie, so its absence
		// from every record covers all three.
		Assert.DoesNotContain(app.Records, e => e.Message.Contains("secret"));

		await app.PostToFailingEndpointAsync();
	}

	[Fact]
	public async Task EndpointAttributeOverridesOnlyWhatItSets()
	{
		await using var app = await StartAsync(_ => { });

		await app.PostAsync("/warning");
		Assert.All(_records, record => Assert.Equal(LogLevel.Warning, app.Single(record).Level));
		// RoutingDebug is not set here, and the test asserts that no Executing line appears.
		Assert.False(app.Has("Executing endpoint"));

		app.Clear();
		await app.PostAsync("/nobody");
		Assert.False(app.Has("Request body:"));
		Assert.All(_records.Where(e => !e.StartsWith("Request body")), record => Assert.Equal(LogLevel.Information, app.Single(record).Level));
	}

	[Fact]
	public async Task RecordsAreStoredAsOneTextFileInsteadOfTheAppLog()
	{
		await moto.CreateBucketAsync("legacy-logs");
		await using var app = await StartAsync(o =>
		{
			// With SaveToS3 on, every request is stored, and its records are left out of the app
			// log.
			o.SaveToS3 = true;
			o.Bucket   = "legacy-logs";
		});

		await app.PostAsync("/echo");

		var key = Assert.Single(await moto.ListAsync("legacy-logs"));
		// \1\2\3 requires the file name to start with the three folder names joined together.
		Assert.Matches(@"^(\w\w)/(\w\w)/(\w\w)/\1\2\3\w*\.log$", key);
		var text = await moto.ReadAsync("legacy-logs", key);
		Assert.All(_records, record => Assert.Contains(record, text));
		Assert.DoesNotContain("Authorization", text);
		Assert.DoesNotContain("secret", text);
		Assert.All(_records, record => Assert.False(app.Has(record)));
	}

	[Fact]
	public async Task LoggingS3AttributeStoresOnlyItsEndpoint()
	{
		await moto.CreateBucketAsync("legacy-endpoint-logs");
		// Only Bucket is set, so /echo is not stored and logs normally. /stored, which carries
		// LoggingS3, goes to the bucket instead.
		await using var app = await StartAsync(o => o.Bucket = "legacy-endpoint-logs");

		await app.PostAsync("/echo");
		Assert.Empty(await moto.ListAsync("legacy-endpoint-logs"));
		Assert.True(app.Has("Request body:"));

		app.Clear();
		await app.PostAsync("/stored");
		Assert.Contains("Request body:\nhello", await moto.ReadAsync("legacy-endpoint-logs", Assert.Single(await moto.ListAsync("legacy-endpoint-logs"))));
		Assert.False(app.Has("Request body:"));
	}

	[Fact]
	public async Task AFailedUploadIsOnlyAWarning()
	{
		await using var app = await StartAsync(o =>
		{
			o.SaveToS3 = true;
			o.Bucket   = "no-such-legacy-bucket";
		});

		await app.PostAsync("/echo");

		Assert.Equal(LogLevel.Warning, app.Single("Can't upload log file to S3 bucket").Level);
	}
}
