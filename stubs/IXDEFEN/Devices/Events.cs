// Stand-in for the maker's IXDEFEN.Devices library: event sources. Windows raises these on plug and play
// notifications; here each source polls the machine file and raises them for what appeared or disappeared.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using IXDEFEN.Core;

namespace IXDEFEN.Devices
{
	public interface IDeviceInterfaceEventsSource : IDisposable, IStartable
	{
		event EventHandler<DeviceInterfaceEventArgs> DeviceInterfaceArrived;
	}

	public interface IDeviceEventsSource : IDisposable, IStartable
	{
		event EventHandler<DeviceEventArgs> DeviceStarted;
		event EventHandler<DeviceEventArgs> DeviceRemoved;
	}

	public class DeviceEventArgs : EventArgs
	{
		internal DeviceEventArgs(IDevice device)
		{
			Device = device;
		}

		public IDevice Device { get; }
	}

	public class DeviceInterfaceEventArgs : EventArgs
	{
		internal DeviceInterfaceEventArgs(IDeviceInterface deviceInterface)
		{
			DeviceInterface = deviceInterface;
		}

		public IDeviceInterface DeviceInterface { get; }
	}

	/// <summary>Compares the machine file with what it was at the last look, every tenth of a second after Start.</summary>
	public abstract class MachineEventsSource : Disposable, IStartable
	{
		private readonly object _lock = new object();
		private readonly MachineFile _file;
		private Timer _timer;
		private XElement _before;

		private protected MachineEventsSource(MachineFile file)
		{
			// The source reads a file of its own, which nothing changes in place: a change that this process makes
			// is seen as one from any other. The devices that it hands on belong to the provider's file.
			File = file;
			_file = new MachineFile(file.Path);
		}

		private protected MachineFile File { get; }

		public void Start()
		{
			_before = _file.Root;
			_timer = new Timer(_ => Poll(), null, 100, 100);
		}

		private void Poll()
		{
			if (!Monitor.TryEnter(_lock))
				return;
			try
			{
				var after = _file.Root;
				if (after != _before)
				{
					var before = _before;
					_before = after;
					Compare(before, after);
				}
			}
			catch
			{
			}
			finally
			{
				Monitor.Exit(_lock);
			}
		}

		private protected abstract void Compare(XElement before, XElement after);

		/// <summary>The elements named <paramref name="name"/> that one snapshot has and the other has not, by the key given.</summary>
		private protected static IEnumerable<XElement> Missing(XElement from, XElement other, string name, Func<XElement, string> key)
		{
			var keys = new HashSet<string>(other.Descendants(name).Select(key), StringComparer.OrdinalIgnoreCase);
			return from.Descendants(name).Where(e => !keys.Contains(key(e))).ToList();
		}

		protected override void Dispose(bool disposing)
		{
			_timer?.Dispose();
		}
	}

	internal class DeviceInterfaceEventsSource : MachineEventsSource, IDeviceInterfaceEventsSource
	{
		private readonly Guid _interfaceClassGuid;

		public DeviceInterfaceEventsSource(MachineFile file, Guid interfaceClassGuid) : base(file)
		{
			_interfaceClassGuid = interfaceClassGuid;
		}

		public event EventHandler<DeviceInterfaceEventArgs> DeviceInterfaceArrived;

		private protected override void Compare(XElement before, XElement after)
		{
			foreach (var element in Missing(after, before, "Interface", e => (string)e.Attribute("Path")).Where(e => MachineFile.IsOfClass(e, _interfaceClassGuid)))
				DeviceInterfaceArrived?.Invoke(this, new DeviceInterfaceEventArgs(new DeviceInterface(new Device(File, element.Parent), element)));
		}
	}
}

namespace IXDEFEN.Devices
{
	/// <summary>A device started: its element appeared in the file; removed: its element went.</summary>
	internal class DeviceEventsSource : MachineEventsSource, IDeviceEventsSource
	{
		public DeviceEventsSource(MachineFile file) : base(file)
		{
		}

		public event EventHandler<DeviceEventArgs> DeviceStarted;
		public event EventHandler<DeviceEventArgs> DeviceRemoved;

		private protected override void Compare(XElement before, XElement after)
		{
			foreach (var element in Missing(before, after, "Device", InstanceID))
				DeviceRemoved?.Invoke(this, new DeviceEventArgs(new Device(File, element)));
			foreach (var element in Missing(after, before, "Device", InstanceID))
				DeviceStarted?.Invoke(this, new DeviceEventArgs(new Device(File, element)));
		}

		private static string InstanceID(XElement element) => (string)element.Attribute("InstanceID");
	}
}
