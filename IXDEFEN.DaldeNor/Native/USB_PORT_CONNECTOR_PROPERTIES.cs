/*
 * Byte-packed port connector data of 16 bytes: index, length, property flags and companion port
 * information.
 */
using System.Runtime.InteropServices;

namespace DaldeNor.Native
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	struct USB_PORT_CONNECTOR_PROPERTIES
	{
		public int ConnectionIndex;
		public int ActualLength;
		public USB_PORT_PROPERTIES UsbPortProperties;
		public short CompanionIndex;
		public short CompanionPortNumber;
	};
}
