/*
 * These tests cover timed operation logs and level-bound logging delegates, using FakeLogger. Two
 * extension classes share the name ILogger_Extensions, so both are aliased and each call names the
 * one it uses.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Testing;
using Tallenix.Libraries.CSharp.Logging.Tools.Delegates;
using Tallenix.Libraries.CSharp.Logging.Extensions;
using TallenixLoggerExtensions = Tallenix.Libraries.CSharp.Logging.Extensions.ILogger_Extensions;
using LoggerExtensions = Microsoft.Extensions.Logging.ILogger_Extensions;

namespace Tallenix.Libraries.CSharp.Logging.Tests;

public class OperationLogTests
{
	/// <summary>
	/// Matches an elapsed time with seven fraction digits and a final period, such as "elapsed:
	/// 00:00:00.0001234.".
	/// </summary>
	private const string Elapsed = @"elapsed: \d\d:\d\d:\d\d\.\d{7}\.$";

	[Fact]
	public void OperationLogsStartAtOnceAndCompleteWithElapsedTimeWhenDisposed()
	{
		var logger = new FakeLogger();

		// The Start line exists inside the using, before Dispose. The Complete line appears only
		// after Dispose, at the same level.
		using (LoggerExtensions.LogOperationInformation(logger, "Import {File}", "a.csv"))
			Assert.Equal("Start \"Import a.csv\".", logger.LatestRecord.Message);
		Assert.Equal(LogLevel.Information, logger.LatestRecord.Level);
		Assert.Matches("^Complete \"Import a.csv\", " + Elapsed, logger.LatestRecord.Message);

		using (TallenixLoggerExtensions.LogOperationError(logger, "Export {File} to {Target}", "b.csv", "s3"))
			Assert.Equal("Start \"Export b.csv to s3\".", logger.LatestRecord.Message);
		Assert.Equal(LogLevel.Error, logger.LatestRecord.Level);
		Assert.Matches("^Complete \"Export b.csv to s3\", " + Elapsed, logger.LatestRecord.Message);

		// Building OperationLog directly behaves like the extensions, with the level passed
		// explicitly.
		using (new OperationLog(logger, LogLevel.Warning, "op"))
			Assert.Equal("Start \"op\".", logger.LatestRecord.Message);
		Assert.Equal(LogLevel.Warning, logger.LatestRecord.Level);
		Assert.Matches("^Complete \"op\", " + Elapsed, logger.LatestRecord.Message);
	}

	[Fact]
	public void DelegateLogsAtItsCapturedLevel()
	{
		var logger = new FakeLogger();

		// Delegate fixes the level. The returned Logger then takes a template and arguments, so 93
		// renders as "Disk 93% full".
		Logger log = logger.Delegate(LogLevel.Warning);
		log("Disk {Pct}% full", 93);

		Assert.Equal(LogLevel.Warning, logger.LatestRecord.Level);
		Assert.Equal("Disk 93% full", logger.LatestRecord.Message);
	}
}
