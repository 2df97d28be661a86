/*
 * Tracks devices as a startable, disposable service and raises events when a device arrives,
 * departs or changes a slot's content.
 */
using IXDEFEN.Core;
using IXDEFEN.Devices;
using System;

namespace IXDEFEN.DaldeNor
{
	public interface IIxdefenDeviceProvider : IDisposable, IStartable
	{



		IDaldeNorCollection Devices { get; }



		event EventHandler<IxdefenDeviceEventArgs> DeviceArrived;



		event EventHandler<IxdefenDeviceEventArgs> DeviceDeparted;



		event EventHandler<SlotEventArgs> SlotDeviceChanged;



		bool IsClaimedByIxdefenDevice(IDevice device);
	}
}
