/*
 * Gives each test its own copy of the sample machine file in a new temp folder. It points the
 * devices environment variable and Mono's event log at that folder, for this process and any
 * program it starts. Its helpers read, edit and poll that file. An edit goes straight to the file,
 * and the stub event sources, which poll every tenth of a second, report it as an arrival,
 * departure or change. Because the environment variable is process-wide, the assembly attribute
 * turns off parallel tests so that two machines never compete for it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using IXDEFEN.DaldeNor;
using IXDEFEN.Devices;
using IXDEFEN.Devices.Storage;
using StorageItems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DiskPerformance.Tests
{
	/// <summary>A temp copy of stubs/devices.xml, named by IXDEFEN_DEVICES for this process and the programs it starts.</summary>
	public class Machine : IDisposable
	{
		/// <summary>
		/// These must match the InstanceID attributes in the sample file exactly: Device and Remove
		/// compare with ==, which is case-sensitive, while MachineFile's lookups ignore case.
		/// </summary>
		public const string SystemDisk = @"SCSI\DISK&VEN_&PROD_SAMSUNG_SSD_860\4&1F3A2B&0&000000";
		public const string SataDisk = @"SCSI\DISK&VEN_WDC&PROD_WD20EZRZ\4&1F3A2B&0&010000";
		public const string UsbDisk = @"USBSTOR\DISK&VEN_SANDISK&PROD_ULTRA&REV_1.00\4C530001230802115283&0";

		public Machine()
		{
			// A new GUID per instance keeps the folder apart from any folder left behind by an
			// earlier run.
			Folder = Path.Combine(Path.GetTempPath(), "ixdefen-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Folder);
			FilePath = Path.Combine(Folder, "devices.xml");
			// The sample is copied, so edits made by tests never touch the devices.xml in the
			// build output.
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices.xml"), FilePath);
			// MachineFile.FromEnvironment reads this variable. The Machine constructed most
			// recently decides which file every provider and child process uses.
			Environment.SetEnvironmentVariable("IXDEFEN_DEVICES", FilePath);
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(Folder, "eventlog"));
		}

		private readonly List<IDisposable> _started = new List<IDisposable>();

		public string Folder { get; }
		public StorageProvider Storage { get; private set; }
		public IxdefenDeviceProvider Ixdefen { get; private set; }
		public string FilePath { get; }

		/// <summary>
		/// The file is loaded fresh on each call, so changes made by a child process are seen.
		/// Single throws if the ID is missing or appears twice.
		/// </summary>
		public XElement Device(string instanceID) =>
			XDocument.Load(FilePath).Descendants("Device").Single(e => (string)e.Attribute("InstanceID") == instanceID);

		/// <summary>
		/// This saves in place rather than through MachineFile.Change's temp-file replace. A poller
		/// that reads the half-written file fails to parse it, and Poll swallows the error. Neither
		/// the cached text nor the last snapshot moves, so the next tick tries again.
		/// </summary>
		public void Edit(Action<XElement> edit)
		{
			var document = XDocument.Load(FilePath);
			edit(document.Root);
			document.Save(FilePath);
		}

		/// <summary>A disk to plug in: a device with a disk interface and a disk, hot-pluggable or not.</summary>
		public static XElement NewDisk(string instanceID, int number, bool removableMedia, bool hotplug) =>
			new XElement("Device", new XAttribute("InstanceID", instanceID), new XAttribute("Class", "GUID_DEVCLASS_DISKDRIVE"), new XAttribute("FriendlyName", "Disk " + number),
				new XElement("Property", new XAttribute("Key", "DEVPKEY_Device_Capabilities"), new XAttribute("Value", removableMedia ? "Removable, RemovableMedia" : "Removable")),
				new XElement("Interface", new XAttribute("Class", "GUID_DEVINTERFACE_DISK"), new XAttribute("Path", @"\\?\" + instanceID)),
				new XElement("Disk", new XAttribute("Number", number), new XAttribute("Size", 1L << 36), new XAttribute("Ready", true), new XAttribute("DeviceHotplug", hotplug), new XAttribute("WriteCacheEnabled", !hotplug)));

		/// <summary>
		/// Throws if no device has exactly this InstanceID.
		/// </summary>
		public void Remove(string instanceID) => Edit(root => root.Descendants("Device").Single(e => (string)e.Attribute("InstanceID") == instanceID).Remove());

		/// <summary>
		/// The explicit bool cast throws if the disk has no DeviceHotplug attribute.
		/// </summary>
		public bool IsHotplug(string instanceID) => (bool)Device(instanceID).Element("Disk").Attribute("DeviceHotplug");

		/// <summary>
		/// The condition is checked at waits of 0, 100, …, 10000 ms, 101 checks in all. The test
		/// fails at the first check made at 10000 ms that is still false, so it waits about ten
		/// seconds in total.
		/// </summary>
		public static void Eventually(Func<bool> condition)
		{
			for (var wait = 0; !condition(); wait += 100)
			{
				Assert.True(wait < 10000, "Timed out.");
				System.Threading.Thread.Sleep(100);
			}
		}

		/// <summary>
		/// A new, unstarted provider reads the file as it is now. The asserts fail the test if the
		/// device or its disk interface is missing.
		/// </summary>
		public static IDeviceInterface DiskInterface(string instanceID)
		{
			Assert.True(new LocalDeviceProvider().Devices.TryGet(instanceID, out var device));
			Assert.True(device.TryGetInterface(DeviceInterfaceClasses.GUID_DEVINTERFACE_DISK, out var diskInterface));
			return diskInterface;
		}

		/// <summary>
		/// Directory.GetFiles throws DirectoryNotFoundException if nothing has been logged yet, so
		/// call this only after something has written a log entry.
		/// </summary>
		public string EventLog() => string.Join("\n", Directory.GetFiles(Path.Combine(Folder, "eventlog"), "*.log", SearchOption.AllDirectories).Select(File.ReadAllText));

		/// <summary>The storage providers, created and started as the main program's start joins them.</summary>
		public StorageItemProvider StartStorageItems()
		{
			var devices = new LocalDeviceProvider();
			Storage = new StorageProvider(devices);
			Ixdefen = new IxdefenDeviceProvider(devices);
			var items = new StorageItemProvider(devices, Storage, Ixdefen);
			// Storage and Ixdefen poll the file on timers, so Dispose must stop them before the
			// folder is deleted.
			_started.AddRange(new IDisposable[] { Storage, Ixdefen });
			devices.Start();
			Storage.Start();
			Ixdefen.Start();
			items.Start();
			return items;
		}

		public void Dispose()
		{
			// The pollers are disposed first and the folder is deleted afterwards, so no timer is
			// left reading a file that no longer exists.
			_started.ForEach(s => s.Dispose());
			Directory.Delete(Folder, true);
		}
	}
}
