/*
 * ASP.NET Core middleware that runs the rest of the pipeline inside a logging operation from the
 * scoped operations service. The service is an InvokeAsync parameter, so it is resolved per
 * request. await using disposes the operation after the downstream call completes or throws.
 */
using Tallenix.Libraries.CSharp.Logging.Abstractions.Http;
using Microsoft.AspNetCore.Http;

namespace Tallenix.Libraries.CSharp.Logging.Implementations.Http;

internal class HttpLoggingMiddleware
{
	private readonly RequestDelegate _nextAsync;
	public HttpLoggingMiddleware(RequestDelegate nextAsync)
		=> _nextAsync = nextAsync;


	public async Task InvokeAsync(HttpContext _, IHttpLoggingOperationsService service)
	{
		await using var operation = service.LogOperation();
		await operation.ExecuteAndLogAsync(_nextAsync);
	}
}
