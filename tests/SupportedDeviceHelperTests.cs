/*
 * Checks SupportedDeviceHelper.IsDiskDeviceSupported against the Machine's disk interfaces: the
 * USB and SATA disks pass and the system disk does not. The Machine is then edited to give the USB
 * disk an extra interface of the class in volumeInterface and to give the SATA disk soft-RAID
 * member hardware IDs. After that, the new interface and the SATA disk are both rejected.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Core;
using IXDEFEN.Devices;
using Xunit;

namespace DiskPerformance.Tests
{
	public class SupportedDeviceHelperTests : IDisposable
	{
		private readonly Machine _machine = new Machine();

		public void Dispose() => _machine.Dispose();

		[Fact]
		public void RemovableDisksAreSupportedButNotFixedOnesRaidMembersOrOtherInterfaces()
		{
			Assert.True(SupportedDeviceHelper.IsDiskDeviceSupported(Machine.DiskInterface(Machine.UsbDisk)));
			Assert.True(SupportedDeviceHelper.IsDiskDeviceSupported(Machine.DiskInterface(Machine.SataDisk)));
			Assert.False(SupportedDeviceHelper.IsDiskDeviceSupported(Machine.DiskInterface(Machine.SystemDisk)));

			var volumeInterface = new Guid("53f5630d-b6bf-11d0-94f2-00a0c91efb8b");
			_machine.Edit(root =>
			{
				var usb = root.Descendants("Device").Single(e => (string)e.Attribute("InstanceID") == Machine.UsbDisk);
				usb.Add(new XElement("Interface", new XAttribute("Class", volumeInterface), new XAttribute("Path", @"\\?\storage#volume#usb")));
				root.Descendants("Device").Single(e => (string)e.Attribute("InstanceID") == Machine.SataDisk).SetAttributeValue("HardwareIDs", @"SCSI\DiskSoftRAID_Member;GenDisk");
			});

			// A new LocalDeviceProvider is created after the edit so that the USB device is read
			// with its added interface.
			Assert.True(new LocalDeviceProvider().Devices.TryGet(Machine.UsbDisk, out var device));
			Assert.True(device.TryGetInterface(volumeInterface, out var other));
			Assert.False(SupportedDeviceHelper.IsDiskDeviceSupported(other));
			Assert.False(SupportedDeviceHelper.IsDiskDeviceSupported(Machine.DiskInterface(Machine.SataDisk)));
		}
	}
}
