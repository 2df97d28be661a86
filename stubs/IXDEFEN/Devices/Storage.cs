// Stand-in for the maker's IXDEFEN.Devices.Storage library: disks and volumes of the machine file, and their
// arrivals, departures and changes as the file changes (see stubs/devices.xml).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using IXDEFEN.Core;
using IXDEFEN.Devices.Storage.PhysicalDisks;

namespace IXDEFEN.Devices.Storage
{
	public interface IStorageProvider : IDisposable, IStartable
	{
		IEnumerable<IDisk> Disks { get; }

		event EventHandler<DiskEventArgs> DiskArrived;
		event EventHandler<DiskEventArgs> DiskDeparted;
		event EventHandler<DiskEventArgs> DiskLayoutChanged;
		event EventHandler<VolumeEventArgs> VolumeArrived;
		event EventHandler<VolumeEventArgs> VolumeDeparted;
		event EventHandler<VolumeEventArgs> VolumeChanged;
		event EventHandler<VolumeEventArgs> VolumeMountPointsChanged;
	}

	public interface IDisk
	{
		int DeviceNumber { get; }
		long Size { get; }
		bool IsReady { get; }
		string FriendlyName { get; }
		IDeviceInterface DeviceInterface { get; }
		IEnumerable<IVolume> RelatedVolumes { get; }
	}

	public interface IVolume
	{
		string FriendlyName { get; }
		IEnumerable<string> MountPoints { get; }
		bool ContainsSystemResources { get; }
		IEnumerable<IDisk> RelatedDisks { get; }
	}

	public class DiskEventArgs : EventArgs
	{
		internal DiskEventArgs(IDisk disk)
		{
			Disk = disk;
		}

		public IDisk Disk { get; }
	}

	public class VolumeEventArgs : EventArgs
	{
		internal VolumeEventArgs(IVolume volume)
		{
			Volume = volume;
		}

		public IVolume Volume { get; }
	}

	public class StorageProvider : MachineEventsSource, IStorageProvider
	{
		public StorageProvider(IDeviceProvider deviceProvider) : base(((LocalDeviceProvider)deviceProvider).File)
		{
		}

		public IEnumerable<IDisk> Disks => File.Root.Descendants("Disk").Select(e => new Disk(File, e.Parent)).ToList();

		public event EventHandler<DiskEventArgs> DiskArrived;
		public event EventHandler<DiskEventArgs> DiskDeparted;
		public event EventHandler<DiskEventArgs> DiskLayoutChanged;
		public event EventHandler<VolumeEventArgs> VolumeArrived;
		public event EventHandler<VolumeEventArgs> VolumeDeparted;
		public event EventHandler<VolumeEventArgs> VolumeChanged;
		public event EventHandler<VolumeEventArgs> VolumeMountPointsChanged;

		private protected override void Compare(XElement before, XElement after)
		{
			Func<XElement, string> device = e => (string)e.Parent.Attribute("InstanceID");
			Func<XElement, string> name = e => (string)e.Attribute("Name");

			foreach (var disk in Missing(before, after, "Disk", device))
				DiskDeparted?.Invoke(this, new DiskEventArgs(new Disk(File, disk.Parent)));
			foreach (var disk in Missing(after, before, "Disk", device))
				DiskArrived?.Invoke(this, new DiskEventArgs(new Disk(File, disk.Parent)));
			foreach (var (old, disk) in Pairs(before, after, "Disk", device).Where(p => Changed(p.Old, p.New, "Size", "Ready")))
				DiskLayoutChanged?.Invoke(this, new DiskEventArgs(new Disk(File, disk.Parent)));

			foreach (var volume in Missing(before, after, "Volume", name))
				VolumeDeparted?.Invoke(this, new VolumeEventArgs(new Volume(File, volume)));
			foreach (var volume in Missing(after, before, "Volume", name))
				VolumeArrived?.Invoke(this, new VolumeEventArgs(new Volume(File, volume)));
			foreach (var (old, volume) in Pairs(before, after, "Volume", name))
			{
				if (Changed(old, volume, "MountPoints"))
					VolumeMountPointsChanged?.Invoke(this, new VolumeEventArgs(new Volume(File, volume)));
				if (Changed(old, volume, "FriendlyName", "System", "Disks"))
					VolumeChanged?.Invoke(this, new VolumeEventArgs(new Volume(File, volume)));
			}
		}

		private static IEnumerable<(XElement Old, XElement New)> Pairs(XElement before, XElement after, string name, Func<XElement, string> key) =>
			from o in before.Descendants(name)
			join n in after.Descendants(name) on key(o).ToUpperInvariant() equals key(n).ToUpperInvariant()
			select (o, n);

		private static bool Changed(XElement before, XElement after, params string[] attributes) =>
			attributes.Any(a => (string)before.Attribute(a) != (string)after.Attribute(a));
	}
}

namespace IXDEFEN.Devices.Storage.PhysicalDisks
{
	/// <summary>A device's &lt;Disk&gt;: the disk is the device, and equal to another for the same device.</summary>
	internal class Disk : IDisk
	{
		private readonly MachineFile _file;
		private readonly Device _device;

		public Disk(MachineFile file, XElement deviceElement)
		{
			_file = file;
			_device = new Device(file, deviceElement);
		}

		private XElement Element => _device.Element.Element("Disk");

		public int DeviceNumber => (int)Element.Attribute("Number");
		public long Size => (long)Element.Attribute("Size");
		public bool IsReady => (bool?)Element.Attribute("Ready") ?? true;
		public string FriendlyName => _device.FriendlyName;
		public IDeviceInterface DeviceInterface => _device.TryGetInterface(DeviceInterfaceClasses.GUID_DEVINTERFACE_DISK, out var diskInterface) ? diskInterface : null;
		public IEnumerable<IVolume> RelatedVolumes => _file.Root.Elements("Volume")
			.Where(v => Volume.DiskNumbers(v).Contains(DeviceNumber)).Select(v => new Volume(_file, v)).ToList();

		public override bool Equals(object obj) => obj is Disk other && _device.Equals(other._device);
		public override int GetHashCode() => _device.GetHashCode();
	}

	internal class Volume : IVolume
	{
		private readonly MachineFile _file;
		private readonly XElement _element;

		public Volume(MachineFile file, XElement element)
		{
			_file = file;
			_element = element;
		}

		private string Name => (string)_element.Attribute("Name");

		public string FriendlyName => (string)_element.Attribute("FriendlyName");
		public IEnumerable<string> MountPoints => ((string)_element.Attribute("MountPoints") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
		public bool ContainsSystemResources => (bool?)_element.Attribute("System") ?? false;
		public IEnumerable<IDisk> RelatedDisks => _file.Root.Descendants("Disk")
			.Where(d => DiskNumbers(_element).Contains((int)d.Attribute("Number"))).Select(d => new Disk(_file, d.Parent)).ToList();

		internal static IEnumerable<int> DiskNumbers(XElement volume) =>
			((string)volume.Attribute("Disks") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse);

		public override bool Equals(object obj) => obj is Volume other && string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase);
		public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(Name);
	}
}
