/*
 * A named slot inside a container device and whatever device it currently holds.
 */
using IXDEFEN.Devices;

namespace IXDEFEN.DaldeNor
{
	public interface ISlot
	{
		string Name { get; }

		IIxdefenDevice Container { get; }

		IDevice CurrentDevice { get; }
	}
}
