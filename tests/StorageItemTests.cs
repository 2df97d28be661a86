/*
 * Checks how StorageItemProvider groups the Machine's disks into storage items. The enclosure at
 * Dock becomes one item whose slots hold its disks, unless the GroupByEnclosure registry value is
 * 0. The tests also follow slot-change and departure events as devices are removed.
 * DeviceRecognizer and TargetAddress parsing are exercised directly on a device taken from
 * LocalDeviceProvider. Each test builds a fresh Machine, and Dispose releases it.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Core;
using IXDEFEN.DaldeNor;
using IXDEFEN.Devices;
using Microsoft.Win32;
using StorageItems;
using Xunit;

namespace DiskPerformance.Tests
{
	public class StorageItemTests : IDisposable
	{
		/// <summary>
		/// Instance IDs of the enclosure and of the disk in its second bay. The recognizer test
		/// expects to find that disk as the dock's child at target 0, 0, 1.
		/// </summary>
		public const string Dock = @"USB\VID_174C&PID_55AA\201503310007F";
		public const string Bay2Disk = @"USBSTOR\DISK&VEN_WDC&PROD_WD10EZEX\201503310007F&1";

		private readonly Machine _machine = new Machine();
		private readonly LocalDeviceProvider _devices = new LocalDeviceProvider();

		public void Dispose() => _machine.Dispose();

		private StorageItemProvider Start() => _machine.StartStorageItems();

		[Fact]
		public void TheEnclosureIsOneItemWithItsDisksAndTheOtherDisksStandAlone()
		{
			var items = Start().StorageItems.ToList();

			var dock = Assert.Single(items, i => i.Slots.Any());
			Assert.Equal("IXDEFEN Dual Drive Dock", dock.FriendlyName);
			Assert.Equal(new[] { "Bay 1", "Bay 2" }, dock.Slots.Select(s => s.Name));
			// Disks 3 and 4 sit in the dock. Sorting the numbers makes the check independent of
			// enumeration order.
			Assert.Equal(new[] { 3, 4 }, dock.Disks.Select(d => d.DeviceNumber).OrderBy(n => n));
			// Every item without slots holds exactly one disk, and across them these are disks 0,
			// 1 and 2.
			Assert.Equal(new[] { 0, 1, 2 }, items.Where(i => !i.Slots.Any()).Select(i => i.Disks.Single().DeviceNumber).OrderBy(n => n));
			Assert.Equal(PerformanceSetting.BetterPerformance, items.Single(i => i.FriendlyName == "Samsung SSD 860 EVO 500GB").GetPerformanceSetting());

			// The dock reports QuickerRemoval while both its disks agree. Switching only the Bay 2
			// disk to BetterPerformance makes them differ, and the item then reports Undefined.
			Assert.Equal(PerformanceSetting.QuickerRemoval, dock.GetPerformanceSetting());
			DiskPerformanceSettingsService.SetValue(Machine.DiskInterface(Bay2Disk), PerformanceSetting.BetterPerformance, "IXDEFEN Disk Performance", false);
			Assert.Equal(PerformanceSetting.Undefined, dock.GetPerformanceSetting());
		}

		[Fact]
		public void WithoutGroupByEnclosureEveryDiskStandsAlone()
		{
			// Path relative to LocalMachine. The value is deleted in finally, so later tests see
			// the default grouping.
			const string settings = @"Software\IXDEFEN\Disk Performance\CurrentVersion\Settings";
			using (var key = Registry.LocalMachine.CreateSubKey(settings))
				key.SetValue("GroupByEnclosure", 0, RegistryValueKind.DWord);
			try
			{
				var items = Start().StorageItems.ToList();
				// Five items of one disk each: the dock's disks 3 and 4 plus disks 0 to 2.
				Assert.Equal(5, items.Count);
				Assert.All(items, i => Assert.Single(i.Disks));
			}
			finally
			{
				using (var key = Registry.LocalMachine.CreateSubKey(settings))
					key.DeleteValue("GroupByEnclosure", false);
			}
		}

		[Fact]
		public void UnpluggingASlotsDiskChangesTheSlotAndUnpluggingTheEnclosureDepartsIt()
		{
			var provider = Start();
			var dock = provider.StorageItems.Single(i => i.Slots.Any());
			ISlot changed = null;
			IStorageItem departed = null;
			// Handlers are attached after the first enumeration, so only events caused by the
			// removals below are captured.
			provider.SlotDeviceChanged += (sender, e) => changed = e.Slot;
			provider.StorageItemDeparted += (sender, e) => departed = e.StorageItem;

			// Removing one bay's disk raises SlotDeviceChanged for Bay 2 with no current device,
			// and the dock keeps disk 3. Removing the dock itself raises StorageItemDeparted and
			// drops the dock from StorageItems.
			_machine.Remove(Bay2Disk);
			Machine.Eventually(() => changed != null);
			Assert.Equal("Bay 2", changed.Name);
			Assert.Null(changed.CurrentDevice);
			Assert.Equal(3, dock.Disks.Single().DeviceNumber);

			_machine.Remove(Dock);
			Machine.Eventually(() => departed != null);
			Assert.Equal(dock, departed);
			Assert.DoesNotContain(dock, provider.StorageItems);
		}

		[Fact]
		public void TheRecognizerFindsSlotDevicesAndRejectsUnknownElementsAttributesAndClasses()
		{
			Assert.True(_devices.Devices.TryGet(Dock, out var dock));
			// A Child definition with a Target selects the dock's direct child at that address,
			// which is the Bay 2 disk. A Descendant definition at 0, 0, 2 matches nothing and
			// returns null rather than throwing.
			Assert.Equal(Bay2Disk, DeviceRecognizer.TryFind(dock, XElement.Parse("<Child Class='Disk' Target='0, 0, 1' />")).InstanceID);
			Assert.Null(DeviceRecognizer.TryFind(dock, XElement.Parse("<Descendant Class='Disk' Target='0, 0, 2' />")));

			// An unknown element name, attribute or device class throws ArgumentException, and the
			// message names the offending value.
			Assert.Equal("Unknown element: Sibling", Assert.Throws<ArgumentException>(() => DeviceRecognizer.TryFind(dock, XElement.Parse("<Sibling />"))).Message);
			Assert.Equal("Unknown attribute: Color", Assert.Throws<ArgumentException>(() => DeviceRecognizer.TryFind(dock, XElement.Parse("<Child Color='Red' />"))).Message);
			Assert.Equal("Unknown class: Printer", Assert.Throws<ArgumentException>(() => DeviceRecognizer.TryFind(dock, XElement.Parse("<Child Class='Printer' />"))).Message);
		}

		[Fact]
		public void TargetAddressesParseFromDefinitionsAndProperties()
		{
			// The property form carries Bus Number, Target Id and LUN prefixes. The XML form is
			// three comma-separated numbers, tolerates surrounding spaces and uses the same bus,
			// target, LUN order, so 0, 1, 2 is a different address.
			Assert.Equal(new TargetAddress(0, 2, 1), TargetAddress.ParsePropertyValue("Bus Number 0, Target Id 2, LUN 1"));
			Assert.Equal(new TargetAddress(0, 2, 1), TargetAddress.ParseXmlValue(" 0, 2 ,1"));
			Assert.NotEqual(new TargetAddress(0, 2, 1), TargetAddress.ParseXmlValue("0, 1, 2"));

			// The XML parser rejects two parts. In the property form, a wrong prefix and a missing
			// part each throw with their own message.
			Assert.Throws<ArgumentException>(() => TargetAddress.ParseXmlValue("0, 1"));
			Assert.Equal("Unrecognized part prefix.", Assert.Throws<ArgumentException>(() => TargetAddress.ParsePropertyValue("Bus 0, Target Id 2, LUN 1")).Message);
			Assert.Equal("Wrong number of parts in address.", Assert.Throws<ArgumentException>(() => TargetAddress.ParsePropertyValue("Bus Number 0, Target Id 2")).Message);

			// -1 stands for any value when addresses are compared.
			Assert.Equal(0, new TargetAddress(0, -1, 1).CompareTo(new TargetAddress(0, 7, 1)));
			// Without wildcards, comparison is ordered: with bus 0 and target 7 equal, LUN 0
			// against LUN 1 gives -1.
			Assert.Equal(-1, new TargetAddress(0, 7, 0).CompareTo(new TargetAddress(0, 7, 1)));
		}
	}
}
