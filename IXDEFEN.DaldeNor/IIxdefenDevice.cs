/*
 * Describes a device with its name, root devices, slots and icon.
 */
using IXDEFEN.Devices;
using System.Collections.Generic;

namespace IXDEFEN.DaldeNor
{
	public interface IIxdefenDevice
	{



		string Name { get; }


		IEnumerable<IDevice> RootDevices { get; }



		IEnumerable<ISlot> Slots { get; }



		string IconUri { get; }
	}
}
