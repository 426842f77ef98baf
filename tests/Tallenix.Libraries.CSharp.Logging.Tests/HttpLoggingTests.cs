/*
 * These tests run the HTTP logging inside TestApp, an in-memory web app. Each test starts an app
 * with its own settings, posts to an endpoint with body hello, query a=1&b=2 and secret
 * credentials, and finds log lines by their opening text to check their levels and content. A few
 * tests call the handler, Apply on the settings and the path builder directly. The second class
 * shares one moto_server through the MotoServer collection: it stores each request as a JSON
 * document and reads that document back from the bucket.
 */
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using Tallenix.Libraries.CSharp.Logging.Attributes;
using Microsoft.Extensions.Logging.Testing;
using Tallenix.Libraries.CSharp.Logging.Implementations.Http;
using Tallenix.Libraries.CSharp.Logging.Implementations.Http.Handlers;
using Tallenix.Libraries.CSharp.Logging.Tools.Http;
using Tallenix.Libraries.CSharp.ObjectStorage.S3.Abstractions.Models;

namespace Tallenix.Libraries.CSharp.Logging.Tests;

public class HttpLoggingTests
{
	/// <summary>
	/// Sets all eight part levels at once and leaves UseObjectStorage and the S3 settings
	/// unchanged.
	/// </summary>
	private static void AllAt(HttpLoggingSettings s, LogLevel level)
	{
		s.RequestExecutingLevel = s.RequestUrlLevel = s.RequestQueryLevel = s.RequestHeadersLevel = level;
		s.RequestBodyLevel = s.ResponseStatusCodeLevel = s.ResponseHeadersLevel = s.ResponseBodyLevel = level;
	}

	/// <summary>
	/// These are the opening texts of the eight part lines. Single and Has match a record by the
	/// start of its message, so these prefixes are enough.
	/// </summary>
	private static readonly string[] _parts =
	{
		"Executing endpoint", "Request query url", "Request query parameters", "Request headers",
		"Request body", "Response status code", "Response headers", "Response body"
	};

	[Fact]
	public async Task EachPartIsLoggedAtItsOwnLevel()
	{
		// Each part gets a different level, so each assertion ties one setting to exactly one
		// line.
		await using var app = await TestApp.StartAsync(
			s => s.AddTallenixHttpLogging(o =>
			{
				o.RequestExecutingLevel   = LogLevel.Information;
				o.RequestUrlLevel         = LogLevel.Warning;
				o.RequestQueryLevel       = LogLevel.Information;
				o.RequestHeadersLevel     = LogLevel.Debug;
				o.RequestBodyLevel        = LogLevel.Error;
				o.ResponseStatusCodeLevel = LogLevel.Information;
				o.ResponseHeadersLevel    = LogLevel.Trace;
				o.ResponseBodyLevel       = LogLevel.Critical;
			}),
			a => a.UseTallenixHttpLogging());

		await app.PostAsync("/echo");

		Assert.Equal(LogLevel.Information, app.Single("Executing endpoint 'HTTP: POST /echo'").Level);
		Assert.Equal(LogLevel.Warning, app.Single("Request query url:").Level);
		Assert.Contains("/echo", app.Single("Request query url:").Message);
		Assert.Equal(LogLevel.Information, app.Single("Request query parameters:").Level);
		Assert.Contains("a: 1", app.Single("Request query parameters:").Message);
		Assert.Contains("b: 2", app.Single("Request query parameters:").Message);
		var headers = app.Single("Request headers:");
		Assert.Equal(LogLevel.Debug, headers.Level);
		Assert.Contains("X-Test: t", headers.Message);
		// The Authorization and cookie values are both "secret", so its absence shows that neither
		// reached the headers line.
		Assert.DoesNotContain("Authorization", headers.Message);
		Assert.DoesNotContain("secret", headers.Message);
		Assert.Equal(LogLevel.Error, app.Single("Request body:").Level);
		Assert.EndsWith("hello", app.Single("Request body:").Message);
		var status = app.Single("Response status code:");
		Assert.Equal(LogLevel.Information, status.Level);
		Assert.Contains("Code: 200", status.Message);
		Assert.Contains("Status: OK", status.Message);
		Assert.Equal(LogLevel.Trace, app.Single("Response headers:").Level);
		Assert.Contains("X-Reply: yes", app.Single("Response headers:").Message);
		// The echo endpoint sets Set-Cookie to session=secret, so this checks that the response
		// cookie is kept out too.
		Assert.DoesNotContain("secret", app.Single("Response headers:").Message);
		Assert.Equal(LogLevel.Critical, app.Single("Response body:").Level);
		Assert.EndsWith("echo:hello", app.Single("Response body:").Message);
		Assert.Equal(LogLevel.Debug, app.Single("Executed endpoint 'HTTP: POST /echo'").Level);
	}

	[Fact]
	public async Task PartsAtNoneLeaveNoLineWhileObjectStorageIsOff()
	{
		// Only the URL level is set. Records drops lines at None, so the assertion shows that
		// every unset part leaves no visible line.
		await using var app = await TestApp.StartAsync(
			s => s.AddTallenixHttpLogging(o => o.RequestUrlLevel = LogLevel.Information),
			a => a.UseTallenixHttpLogging());

		await app.PostAsync("/echo");

		Assert.Equal(LogLevel.Information, app.Single("Request query url:").Level);
		Assert.All(_parts.Where(e => e != "Request query url"), part => Assert.False(app.Has(part), part));
	}

	[Fact]
	public async Task AnOuterErrorHandlerStillAnswersWhenTheEndpointThrows()
	{
		// Catch is registered before the library. The exception from /throw must pass back out
		// through the logging middleware for Catch to answer 500 and "failed", and the test passes
		// only if the client gets that answer.
		await using var app = await TestApp.StartAsync(
			s => s.AddTallenixHttpLogging(o => o.ResponseBodyLevel = LogLevel.Information),
			a =>
			{
				a.Use(TestApp.Catch);
				a.UseTallenixHttpLogging();
			});

		await app.PostToFailingEndpointAsync();
	}

	[Fact]
	public void NullQueryOrHeadersLogAnEmptyList()
	{
		var logger = new FakeLogger<DefaultHttpLoggingHandler>();
		var handler = new DefaultHttpLoggingHandler(logger);

		// Null query and headers must still produce one line each, with an empty list after the
		// colon.
		handler.LogRequestQuery(null, LogLevel.Information, null!);
		handler.LogRequestHeaders(null, LogLevel.Information, null!);

		Assert.Equal(new[] { "Request query parameters: ", "Request headers: " }, logger.Collector.GetSnapshot().Select(e => e.Message));
	}

	/// <summary>
	/// The attribute sets Warning for every part and None for the body alone, while the global
	/// settings say Information.
	/// </summary>
	[HttpLogging(LogLevel.Warning, RequestBodyLevel = LogLevel.None)]
	private static Task Override(HttpContext context) => TestApp.Echo(context);

	/// <summary>
	/// An attribute with nothing set changes nothing, so /bare must log exactly like /echo.
	/// </summary>
	[HttpLogging]
	private static Task Bare(HttpContext context) => TestApp.Echo(context);

	[Fact]
	public async Task EndpointAttributeReplacesOnlyWhatItSetsForThatEndpoint()
	{
		await using var app = await TestApp.StartAsync(
			s => s.AddTallenixHttpLogging(o => AllAt(o, LogLevel.Information)),
			a => a.UseTallenixHttpLogging(),
			a =>
			{
				a.MapPost("/override", Override);
				a.MapPost("/bare", Bare);
			});

		await app.PostAsync("/override");
		Assert.False(app.Has("Request body"));
		Assert.All(_parts.Where(e => e != "Request body"), part => Assert.Equal(LogLevel.Warning, app.Single(part).Level));

		foreach (var path in new[] { "/echo", "/bare" })
		{
			// Clear empties the collector between requests, so Single finds just one line for each
			// part.
			app.Clear();
			await app.PostAsync(path);
			Assert.All(_parts, part => Assert.Equal(LogLevel.Information, app.Single(part).Level));
		}
	}

	[Fact]
	public void ApplyReplacesOnlyThePartsTheAttributeSet()
	{
		var settings = new HttpLoggingSettings { UseObjectStorage = true };
		AllAt(settings, LogLevel.Information);

		// Only RequestUrlLevel is set on the attribute. The assertions show that every other level
		// and UseObjectStorage keep their values.
		settings.Apply(new HttpLoggingAttribute { RequestUrlLevel = LogLevel.None });

		Assert.Equal(LogLevel.None, settings.RequestUrlLevel);
		Assert.Equal(LogLevel.Information, settings.RequestExecutingLevel);
		Assert.Equal(LogLevel.Information, settings.RequestBodyLevel);
		Assert.Equal(LogLevel.Information, settings.ResponseBodyLevel);
		Assert.True(settings.UseObjectStorage);
	}

	[Fact]
	public void PathBuilderMakesThreeFoldersAndRefusesABlankName()
	{
		var builder = new HttpLoggingPathBuilder();

		// For "abcdef12.log", the first six characters become three folders of two characters
		// each, giving ab/cd/ef/. A name of only whitespace throws ArgumentNullException.
		Assert.Equal("ab/cd/ef/", builder.Build("abcdef12.log"));
		Assert.Throws<ArgumentNullException>(() => builder.Build(" "));
	}
}

/// <summary>
/// All classes in this collection share one MotoServer instance, so each test uses its own bucket
/// name.
/// </summary>
[Collection(nameof(MotoServer))]
public class HttpLoggingObjectStorageTests(MotoServer moto)
{
	/// <summary>
	/// Turns on object storage against moto with the given bucket and leaves every part level at
	/// its default.
	/// </summary>
	private async Task<TestApp> StartAsync(string bucket)
		=> await TestApp.StartAsync(
			s => s.AddTallenixHttpLogging(o =>
			{
				o.UseObjectStorage = true;
				o.S3Configuration = new HttpLoggingS3Configuration
				                    {
					                    Host      = moto.Host,
					                    Ssl       = false,
					                    AccessKey = "test",
					                    SecretKey = "test",
					                    Bucket    = new ObjectStorageS3BucketName(bucket)
				                    };
			}),
			a => a.UseTallenixHttpLogging());

	[Fact]
	public async Task EachRequestIsStoredAsOneDocumentEvenWithItsPartsAtNone()
	{
		// The bucket must exist before the request, or the upload fails as in the warning test
		// below.
		await moto.CreateBucketAsync("http-logs");
		await using var app = await StartAsync("http-logs");

		await app.PostAsync("/echo");

		var key   = Assert.Single(await moto.ListAsync("http-logs"));
		// The key must be three two-character folders followed by a name ending in .log. That name
		// must start with the six folder characters and must equal the document's trace_id.
		var match = Regex.Match(key, @"^(\w\w)/(\w\w)/(\w\w)/(\w+)\.log$");
		Assert.True(match.Success, key);
		Assert.StartsWith(match.Groups[1].Value + match.Groups[2].Value + match.Groups[3].Value, match.Groups[4].Value);
		var document = JObject.Parse(await moto.ReadAsync("http-logs", key));
		Assert.Equal(match.Groups[4].Value, (string?)document["trace_id"]);
		Assert.Equal("/echo", (string?)document["request_url"]);
		Assert.Contains(document["request_query"]!, e => (string?)e["Key"] == "a" && (string?)e["Value"] == "1");
		Assert.Equal("hello", (string?)document["request_body"]);
		Assert.Equal(200, (int)document["response_status_code"]!);
		Assert.Equal("echo:hello", (string?)document["response_body"]);
		// No line starts with "Request": the document holds every part while the parts at None
		// leave the app log empty.
		Assert.False(app.Has("Request"));
	}

	[Fact]
	public async Task AFailedUploadIsOnlyAWarning()
	{
		// This bucket is never created, so the upload fails. PostAsync still asserts a 200 and the
		// echo, and the only sign of the failure is a Warning line.
		await using var app = await StartAsync("no-such-bucket");

		await app.PostAsync("/echo");

		Assert.Equal(LogLevel.Warning, app.Single("Can't upload log file to S3 bucket").Level);
	}
}
