// Stand-in for the maker's IXDEFEN.Devices library: event sources. Windows raises these on plug and play
// notifications; here each source polls the machine file and raises them for what appeared or disappeared.
using System;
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

	public class DeviceInterfaceEventArgs : EventArgs
	{
		internal DeviceInterfaceEventArgs(IDeviceInterface deviceInterface)
		{
			DeviceInterface = deviceInterface;
		}

		public IDeviceInterface DeviceInterface { get; }
	}

	/// <summary>Compares the machine file with what it was at the last look, every tenth of a second after Start.</summary>
	internal abstract class MachineEventsSource : Disposable, IStartable
	{
		private readonly object _lock = new object();
		private readonly MachineFile _file;
		private Timer _timer;
		private XElement _before;

		protected MachineEventsSource(MachineFile file)
		{
			// The source reads a file of its own, which nothing changes in place: a change that this process makes
			// is seen as one from any other. The devices that it hands on belong to the provider's file.
			File = file;
			_file = new MachineFile(file.Path);
		}

		protected MachineFile File { get; }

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

		protected abstract void Compare(XElement before, XElement after);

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

		protected override void Compare(XElement before, XElement after)
		{
			var known = before.Descendants("Interface").Where(IsOfClass).Select(e => ((string)e.Attribute("Path")).ToUpperInvariant()).ToList();
			foreach (var element in after.Descendants("Interface").Where(IsOfClass).Where(e => !known.Contains(((string)e.Attribute("Path")).ToUpperInvariant())))
				DeviceInterfaceArrived?.Invoke(this, new DeviceInterfaceEventArgs(new DeviceInterface(new Device(File, element.Parent), element)));
		}

		private bool IsOfClass(XElement element) => MachineFile.ParseGuid((string)element.Attribute("Class")) == _interfaceClassGuid;
	}
}
