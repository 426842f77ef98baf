using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using Minio;
using Minio.DataModel.Args;

namespace Tallenix.Libraries.CSharp.Logging.Tests;

/// <summary>
/// moto_server, the local S3 server, on 127.0.0.1 and a free port for the tests of one
/// collection; buckets are made and read with unsigned requests.
/// </summary>
public sealed class MotoServer : IDisposable
{
	private readonly Process    _process;
	private readonly HttpClient _http = new();

	public MotoServer()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		var port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();

		Host     = $"127.0.0.1:{port}";
		_process = Process.Start(new ProcessStartInfo("moto_server", $"-H 127.0.0.1 -p {port}")
		                         {
			                         RedirectStandardOutput = true,
			                         RedirectStandardError  = true
		                         })!;
		_process.BeginOutputReadLine();
		_process.BeginErrorReadLine();

		for (var started = Stopwatch.StartNew(); ; Thread.Sleep(200))
		{
			try
			{
				_http.GetAsync($"http://{Host}/").Result.EnsureSuccessStatusCode();
				return;
			}
			catch (Exception) when (started.Elapsed < TimeSpan.FromSeconds(30) && !_process.HasExited)
			{
			}
		}
	}

	/// <summary>
	/// host:port, as the S3 options take it.
	/// </summary>
	public string Host { get; }

	public async Task CreateBucketAsync(string bucket)
		=> (await _http.PutAsync($"http://{Host}/{bucket}", null)).EnsureSuccessStatusCode();

	public async Task<List<string>> ListAsync(string bucket)
	{
		var xml = await _http.GetStringAsync($"http://{Host}/{bucket}?list-type=2");

		return XDocument.Parse(xml).Descendants().Where(e => e.Name.LocalName == "Key").Select(e => e.Value).ToList();
	}

	/// <summary>
	/// Objects are private to their owner, so they are read with a signed request.
	/// </summary>
	public async Task<string> ReadAsync(string bucket, string key)
	{
		using var client = new MinioClient().WithEndpoint(Host).WithCredentials("test", "test").Build();
		var text = "";
		await client.GetObjectAsync(new GetObjectArgs().WithBucket(bucket).WithObject(key)
		                                               .WithCallbackStream(s => text = new StreamReader(s).ReadToEnd()));

		return text;
	}

	public void Dispose()
	{
		_process.Kill(true);
		_process.Dispose();
		_http.Dispose();
	}
}

[CollectionDefinition(nameof(MotoServer))]
public class MotoServerCollection : ICollectionFixture<MotoServer>
{
}
