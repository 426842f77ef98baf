using System.Net.Http.Headers;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Testing;

namespace Tallenix.Libraries.CSharp.Logging.Tests;

/// <summary>
/// An in-process web app joined to the library as a caller joins it, with an echo endpoint at
/// /echo and the log kept in memory.
/// </summary>
internal sealed class TestApp : IAsyncDisposable
{
	private readonly WebApplication _app;

	private TestApp(WebApplication app) => _app = app;

	public static async Task<TestApp> StartAsync(Action<IServiceCollection> services,
	                                             Action<WebApplication>     pipeline,
	                                             Action<WebApplication>?    endpoints = null)
	{
		var builder = WebApplication.CreateBuilder();
		builder.WebHost.UseTestServer();
		builder.Logging.ClearProviders().AddFakeLogging().SetMinimumLevel(LogLevel.Trace);
		services(builder.Services);

		var app = builder.Build();
		pipeline(app);
		app.MapPost("/echo", Echo);
		app.MapPost("/throw", _ => throw new InvalidOperationException("endpoint failed"));
		endpoints?.Invoke(app);
		await app.StartAsync();

		return new TestApp(app);
	}

	/// <summary>
	/// Reads the whole request body and answers it back, with a response header.
	/// </summary>
	public static async Task Echo(HttpContext context)
	{
		var body = await new StreamReader(context.Request.Body).ReadToEndAsync();
		context.Response.Headers["X-Reply"] = "yes";
		context.Response.Headers.SetCookie = "session=secret";
		await context.Response.WriteAsync("echo:" + body);
	}

	/// <summary>
	/// An outer error handler, registered before the library: answers a failure further in with
	/// 500 and "failed".
	/// </summary>
	public static async Task Catch(HttpContext context, RequestDelegate next)
	{
		try
		{
			await next(context);
		}
		catch (InvalidOperationException)
		{
			context.Response.StatusCode = 500;
			await context.Response.WriteAsync("failed");
		}
	}

	/// <summary>
	/// Posts the body with a query, a plain header, a cookie and an Authorization header; asserts the
	/// endpoint read the whole body and the client got the whole answer.
	/// </summary>
	public async Task PostAsync(string path, string body = "hello")
	{
		var request = new HttpRequestMessage(HttpMethod.Post, path + "?a=1&b=2") { Content = new StringContent(body) };
		request.Headers.Add("X-Test", "t");
		request.Headers.Add("Cookie", "session=secret");
		request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", "secret");

		var response = await _app.GetTestClient().SendAsync(request);

		Assert.Equal(200, (int)response.StatusCode);
		Assert.Equal("echo:" + body, await response.Content.ReadAsStringAsync());
	}

	/// <summary>
	/// Posts to /throw, whose endpoint fails; asserts that <see cref="Catch"/> answered the client.
	/// </summary>
	public async Task PostToFailingEndpointAsync()
	{
		var response = await _app.GetTestClient().PostAsync("/throw", new StringContent("hello"));

		Assert.Equal(500, (int)response.StatusCode);
		Assert.Equal("failed", await response.Content.ReadAsStringAsync());
	}

	/// <summary>
	/// Log records of the library's own categories, in order; like the usual providers, lines at
	/// None are left out.
	/// </summary>
	public IReadOnlyList<FakeLogRecord> Records
		=> _app.Services.GetFakeLogCollector().GetSnapshot()
		       .Where(e => e.Category?.StartsWith("Tallenix.") == true && e.LevelEnabled && e.Level != LogLevel.None)
		       .ToList();

	/// <summary>
	/// The one record whose message starts with the text.
	/// </summary>
	public FakeLogRecord Single(string start) => Assert.Single(Records, e => e.Message.StartsWith(start));

	public bool Has(string start) => Records.Any(e => e.Message.StartsWith(start));

	public void Clear() => _app.Services.GetFakeLogCollector().Clear();

	public async ValueTask DisposeAsync() => await _app.DisposeAsync();
}
