// Stand-in for the maker's IXDEFEN.Devices library: the device tree, device interfaces and device properties,
// read from and written to the machine file.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using IXDEFEN.Core;

namespace IXDEFEN.Devices
{
	public interface IDeviceProvider : IDisposable, IStartable
	{
		DeviceCollection Devices { get; }
		DeviceClassCollection DeviceClasses { get; }
		IDeviceInterfaceEventsSource CreateDeviceInterfaceEventsSource(Guid interfaceClassGuid);
		IDeviceEventsSource CreateDeviceEventsSource();
	}

	public interface IDeviceClass
	{
		Guid ClassGuid { get; }
	}

	public interface IDevice
	{
		string InstanceID { get; }
		string FriendlyName { get; }
		IDeviceClass Class { get; }
		IEnumerable<string> HardwareIDs { get; }
		string VendorID { get; }
		string ProductID { get; }
		string SubsystemID { get; }
		IDevice Parent { get; }
		IEnumerable<IDevice> Children { get; }
		IDevice Child(Func<IDevice, bool> predicate);
		IDevice Descendent(Func<IDevice, bool> predicate);
		bool HasDescendent(Func<IDevice, bool> predicate);
		DeviceProperties Properties { get; }
		bool TryGetInterface(Guid interfaceClassGuid, out IDeviceInterface deviceInterface);
	}

	public interface IDeviceInterface
	{
		IDevice Device { get; }
		IDeviceClass Class { get; }
		string FilePath { get; }
	}

	public class LocalDeviceProvider : Disposable, IDeviceProvider
	{
		private readonly MachineFile _file = MachineFile.FromEnvironment();

		public LocalDeviceProvider()
		{
			Devices = new DeviceCollection(_file);
			DeviceClasses = new DeviceClassCollection(_file);
		}

		internal MachineFile File => _file;

		public DeviceCollection Devices { get; }

		public DeviceClassCollection DeviceClasses { get; }

		public IDeviceEventsSource CreateDeviceEventsSource() => new DeviceEventsSource(_file);

		public IDeviceInterfaceEventsSource CreateDeviceInterfaceEventsSource(Guid interfaceClassGuid) => new DeviceInterfaceEventsSource(_file, interfaceClassGuid);

		public void Start()
		{
		}

		protected override void Dispose(bool disposing)
		{
		}
	}

	public class DeviceCollection
	{
		private readonly MachineFile _file;

		internal DeviceCollection(MachineFile file)
		{
			_file = file;
		}

		public bool TryGet(string instanceID, out IDevice device)
		{
			var element = _file.FindDevice(instanceID);
			device = element == null ? null : new Device(_file, element);
			return device != null;
		}

		public IEnumerable<IDevice> GetMembersOfClass(IDeviceClass deviceClass) => _file.Root.Descendants("Device")
			.Where(e => MachineFile.IsOfClass(e, deviceClass.ClassGuid))
			.Select(e => new Device(_file, e)).ToList();
	}

	/// <summary>The device classes that the machine's devices belong to.</summary>
	public class DeviceClassCollection
	{
		private readonly MachineFile _file;

		internal DeviceClassCollection(MachineFile file)
		{
			_file = file;
		}

		public bool TryGet(Guid classGuid, out IDeviceClass deviceClass)
		{
			var found = _file.Root.Descendants("Device").Any(e => MachineFile.IsOfClass(e, classGuid));
			deviceClass = found ? new DeviceClass(classGuid) : null;
			return found;
		}
	}

	internal class DeviceClass : IDeviceClass
	{
		public DeviceClass(Guid classGuid)
		{
			ClassGuid = classGuid;
		}

		public Guid ClassGuid { get; }

		public static DeviceClass From(XAttribute attribute) => attribute == null ? null : new DeviceClass(MachineFile.ParseGuid(attribute.Value));
	}

	internal class Device : IDevice
	{
		private readonly MachineFile _file;
		private XElement _element;

		public Device(MachineFile file, XElement element)
		{
			_file = file;
			_element = element;
			InstanceID = (string)element.Attribute("InstanceID");
		}

		internal MachineFile File => _file;

		/// <summary>The device's element as the file has it now, or as it was last seen once it has gone.</summary>
		internal XElement Element => _element = _file.FindDevice(InstanceID) ?? _element;

		public string InstanceID { get; }
		public string FriendlyName => (string)Element.Attribute("FriendlyName");
		public IDeviceClass Class => DeviceClass.From(Element.Attribute("Class"));
		public IEnumerable<string> HardwareIDs => ((string)Element.Attribute("HardwareIDs") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
		public string VendorID => (string)Element.Attribute("VendorID");
		public string ProductID => (string)Element.Attribute("ProductID");
		public string SubsystemID => (string)Element.Attribute("SubsystemID");
		public DeviceProperties Properties => new DeviceProperties(this);
		public IDevice Parent => Element.Parent?.Name == "Device" ? new Device(_file, Element.Parent) : null;
		public IEnumerable<IDevice> Children => Element.Elements("Device").Select(e => new Device(_file, e)).ToList();
		public IDevice Child(Func<IDevice, bool> predicate) => Children.FirstOrDefault(predicate);
		public IDevice Descendent(Func<IDevice, bool> predicate) => Element.Descendants("Device").Select(e => new Device(_file, e)).FirstOrDefault(predicate);
		public bool HasDescendent(Func<IDevice, bool> predicate) => Descendent(predicate) != null;

		public bool TryGetInterface(Guid interfaceClassGuid, out IDeviceInterface deviceInterface)
		{
			var element = Element.Elements("Interface").FirstOrDefault(e => MachineFile.IsOfClass(e, interfaceClassGuid));
			deviceInterface = element == null ? null : new DeviceInterface(this, element);
			return deviceInterface != null;
		}

		public override bool Equals(object obj) => obj is Device other && string.Equals(InstanceID, other.InstanceID, StringComparison.OrdinalIgnoreCase);
		public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(InstanceID);
	}

	internal class DeviceInterface : IDeviceInterface
	{
		public DeviceInterface(IDevice device, XElement element)
		{
			Device = device;
			Class = DeviceClass.From(element.Attribute("Class"));
			FilePath = (string)element.Attribute("Path");
		}

		public IDevice Device { get; }
		public IDeviceClass Class { get; }
		public string FilePath { get; }
	}

	/// <summary>A device's properties: &lt;Property Key="DEVPKEY_..." Value="..."/&gt; children of its element.
	/// Lists are separated by ';', byte arrays are hexadecimal, enumerations by name or number.</summary>
	public class DeviceProperties
	{
		private readonly Device _device;

		internal DeviceProperties(Device device)
		{
			_device = device;
		}

		private static XElement Find(XElement device, PropertyKey key) =>
			device?.Elements("Property").FirstOrDefault(e => (string)e.Attribute("Key") == key.Name);

		public bool TryGetValue<T>(PropertyKey key, out T value)
		{
			var text = (string)Find(_device.Element, key)?.Attribute("Value");
			value = text == null ? default : (T)Parse(typeof(T), text);
			return text != null;
		}

		public T GetValue<T>(PropertyKey key, T defaultValue = default) => TryGetValue(key, out T value) ? value : defaultValue;

		public void SetValue<T>(PropertyKey key, T value)
		{
			_device.File.Change(root =>
			{
				var device = MachineFile.FindDevice(root, _device.InstanceID) ?? throw new Win32Exception(2);
				var property = Find(device, key);
				if (property == null)
					device.Add(property = new XElement("Property", new XAttribute("Key", key.Name)));
				property.SetAttributeValue("Value", Convert.ToString(value, CultureInfo.InvariantCulture));
			});
		}

		private static object Parse(Type type, string text)
		{
			if (type == typeof(string))
				return text;
			if (type == typeof(string[]))
				return text.Split(';');
			if (type == typeof(byte[]))
				return Enumerable.Range(0, text.Length / 2).Select(i => byte.Parse(text.Substring(2 * i, 2), NumberStyles.HexNumber)).ToArray();
			if (type.IsEnum)
				return Enum.Parse(type, text);
			return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}
	}
}
