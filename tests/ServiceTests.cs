/*
 * Runs the service's start and stop handlers in-process through reflection and checks how it
 * treats disks that arrive afterwards. Start writes the FixedMedia and RemovableMedia policies
 * under KeyName in HKLM before invoking OnStart. Dispose invokes OnStop, deletes that key tree and
 * disposes the Machine. Each test adds disks through Machine.Edit, then checks hotplug state,
 * stored settings or event log text.
 */
using System;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Xml.Linq;
using Core;
using Microsoft.Win32;
using Xunit;

namespace DiskPerformance.Tests
{
	public class ServiceTests : IDisposable
	{
		/// <summary>
		/// Policy key written by Start. Dispose deletes the whole tree and passes false, so a key
		/// that is already missing does not throw.
		/// </summary>
		private const string KeyName = @"SOFTWARE\IXDEFEN\Disk Performance\CurrentVersion\Settings\AutomaticPerformance";
		/// <summary>
		/// Instance IDs of the two disks added in the arrival tests. Fixed is created with
		/// removableMedia false and Removable with true.
		/// </summary>
		private const string Fixed = @"SCSI\DISK&VEN_ST&PROD_ST4000\5&2B1&0&020000";
		private const string Removable = @"USBSTOR\DISK&VEN_KINGSTON&PROD_DT\0019E06B&0";

		private readonly Machine _machine = new Machine();
		/// <summary>
		/// The service type is loaded by assembly-qualified name and created with nonPublic set to
		/// true, so a non-public constructor can be used.
		/// </summary>
		private readonly ServiceBase _service = (ServiceBase)Activator.CreateInstance(Type.GetType("ServiceApp.Service, IXDEFEN Disk Performance Service"), true);

		public void Dispose()
		{
			// OnStart and OnStop are protected members of ServiceBase, so they are reached by
			// reflection with NonPublic | Instance. The service is stopped before its key and the
			// Machine are removed.
			typeof(ServiceBase).GetMethod("OnStop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_service, null);
			Registry.LocalMachine.DeleteSubKeyTree(KeyName, false);
			_machine.Dispose();
		}

		private void Start(string fixedMedia, string removableMedia)
		{
			using (var key = Registry.LocalMachine.CreateSubKey(KeyName))
			{
				key.SetValue("FixedMedia", fixedMedia);
				key.SetValue("RemovableMedia", removableMedia);
			}
			// OnStart takes one string array. The empty array is wrapped in an object[] so that it
			// is passed as that single argument.
			typeof(ServiceBase).GetMethod("OnStart", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_service, new object[] { new string[0] });
		}

		[Fact]
		public void ArrivingDisksGetTheSettingOfTheirMedia()
		{
			Start("BetterPerformance", "QuickerRemoval");
			// Each disk arrives with the opposite of what its policy sets: the fixed disk as
			// hotplug and the removable one as not hotplug. A change in both therefore shows that
			// both policies were applied.
			_machine.Edit(root => root.Add(Machine.NewDisk(Fixed, 3, removableMedia: false, hotplug: true), Machine.NewDisk(Removable, 4, removableMedia: true, hotplug: false)));

			Machine.Eventually(() => !_machine.IsHotplug(Fixed) && _machine.IsHotplug(Removable));
			Assert.Equal(PerformanceSetting.BetterPerformance, DiskPerformanceSettingsService.GetValue(Machine.DiskInterface(Fixed)));
			Assert.Equal(PerformanceSetting.QuickerRemoval, DiskPerformanceSettingsService.GetValue(Machine.DiskInterface(Removable)));
			Machine.Eventually(() => _machine.EventLog().Contains("Automatically changed performance setting to QuickerRemoval for Disk 4."));
			// The automatic choice is also stored as an integer device property. The TryGetValue
			// result is ignored, so a missing property leaves automatic at 0 for the comparison.
			Machine.DiskInterface(Removable).Device.Properties.TryGetValue(IXDEFEN.Devices.PropertyKeys.DEVPKEY_IXDEFEN_DiskPerformance_AutomaticPerformanceSetting, out int automatic);
			Assert.Equal((int)PerformanceSetting.QuickerRemoval, automatic);
		}

		[Fact]
		public void AskAndIgnoreLeaveArrivingDisksAlone()
		{
			Start("Ask", "Ignore");
			_machine.Edit(root => root.Add(Machine.NewDisk(Fixed, 3, removableMedia: false, hotplug: true), Machine.NewDisk(Removable, 4, removableMedia: true, hotplug: false)));

			// Nothing is expected to change, so there is no condition to poll. The test waits a
			// fixed time, then checks that both disks kept the hotplug state they arrived with.
			Thread.Sleep(1500);
			Assert.True(_machine.IsHotplug(Fixed));
			Assert.False(_machine.IsHotplug(Removable));
		}

		[Fact]
		public void ADiskSetByHandIsLeftAloneWhenItArrivesAgain()
		{
			// The disk is set by hand first, then removed and added back after the service starts
			// with BetterPerformance for both media. The automatic policy would otherwise change
			// it on arrival.
			DiskPerformanceSettingsService.SetValue(Machine.DiskInterface(Machine.SataDisk), PerformanceSetting.QuickerRemoval, "IXDEFEN Disk Performance Console", false);
			// The device element is captured before removal so that Edit can add the same element
			// back.
			var disk = _machine.Device(Machine.SataDisk);
			_machine.Remove(Machine.SataDisk);
			Start("BetterPerformance", "BetterPerformance");
			_machine.Edit(root => root.Add(disk));

			Machine.Eventually(() => _machine.EventLog().Contains("Ignoring automatic performance setting for manually-configured device WDC WD20EZRZ-00Z5HB0."));
			// Still being hotplug shows the hand-set QuickerRemoval survived the arrival.
			Assert.True(_machine.IsHotplug(Machine.SataDisk));
		}
	}
}
