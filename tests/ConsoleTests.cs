/*
 * Runs the console program under Mono as a child process and checks its exit code, its output and
 * what it changed in the test's own copy of the machine file. The child inherits the environment
 * variables that Machine's constructor set, so it reads and writes the same file and event log
 * folder as the test. xUnit creates a new instance for each test, so each test gets a fresh
 * Machine, and Dispose deletes it.
 */
using System;
using System.Diagnostics;
using System.IO;
using Core;
using Xunit;

namespace DiskPerformance.Tests
{
	public class ConsoleTests : IDisposable
	{
		private readonly Machine _machine = new Machine();

		public void Dispose() => _machine.Dispose();

		/// <summary>
		/// Each argument is wrapped in double quotes, so an instance ID with backslashes and
		/// ampersands reaches the program as one argument. Output is read to the end before
		/// WaitForExit, so a child that fills the redirected pipe is not left blocked while the
		/// parent waits for it.
		/// </summary>
		private static (int ExitCode, string Output) Run(params string[] args)
		{
			var info = new ProcessStartInfo("mono")
			{
				Arguments = "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IXDEFEN Disk Performance Console.exe") + "\" " + string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")),
				UseShellExecute = false,
				RedirectStandardOutput = true,
			};
			using (var process = Process.Start(info))
			{
				var output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return (process.ExitCode, output);
			}
		}

		[Fact]
		public void SetChangesHotplugCacheAndManualSettingOfEachDisk()
		{
			// One "set" run covers both disks. The checks below then read the setting in-process
			// and inspect the file for the write cache attribute and the manual-setting property.
			Assert.Equal(0, Run("set", "BetterPerformance", Machine.SataDisk, Machine.UsbDisk).ExitCode);

			foreach (var disk in new[] { Machine.SataDisk, Machine.UsbDisk })
			{
				Assert.Equal(PerformanceSetting.BetterPerformance, DiskPerformanceSettingsService.GetValue(Machine.DiskInterface(disk)));
				var element = _machine.Device(disk);
				Assert.Equal("true", (string)element.Element("Disk").Attribute("WriteCacheEnabled"));
				Assert.Contains(element.Elements("Property"), p => (string)p.Attribute("Key") == "DEVPKEY_IXDEFEN_DiskPerformance_ManualPerformanceSetting" && (string)p.Attribute("Value") == "1");
			}
			// The child's event log entries land under the machine's eventlog folder because
			// Machine points Mono's event log there. Only the USB disk's message is checked.
			Assert.Contains("Changed performance setting to BetterPerformance for SanDisk Ultra USB Device.", _machine.EventLog());

			Assert.Equal(0, Run("set", "QuickerRemoval", Machine.SataDisk, Machine.UsbDisk).ExitCode);

			foreach (var disk in new[] { Machine.SataDisk, Machine.UsbDisk })
			{
				// Switching to QuickerRemoval must also turn the write cache off on both disks.
				Assert.Equal(PerformanceSetting.QuickerRemoval, DiskPerformanceSettingsService.GetValue(Machine.DiskInterface(disk)));
				Assert.Equal("false", (string)_machine.Device(disk).Element("Disk").Attribute("WriteCacheEnabled"));
			}
		}

		[Fact]
		public void UsageOnNoArgumentsAndNonZeroExitOnWrongArguments()
		{
			var usage = Run();
			Assert.Equal(0, usage.ExitCode);
			Assert.StartsWith("Usage:", usage.Output);

			// Three bad calls: an unknown setting name, "get" given a setting, and "set" with no
			// disk. Each must exit non-zero and print the usage.
			foreach (var args in new[] { new[] { "set", "Faster", Machine.UsbDisk }, new[] { "get", "BetterPerformance", Machine.UsbDisk }, new[] { "set", "BetterPerformance" } })
			{
				var result = Run(args);
				Assert.NotEqual(0, result.ExitCode);
				Assert.StartsWith("Usage:", result.Output);
			}
			// After the failed runs, the USB disk's DeviceHotplug is still "true", so those runs
			// left at least that attribute unchanged.
			Assert.Equal("true", (string)_machine.Device(Machine.UsbDisk).Element("Disk").Attribute("DeviceHotplug"));
		}
	}
}
