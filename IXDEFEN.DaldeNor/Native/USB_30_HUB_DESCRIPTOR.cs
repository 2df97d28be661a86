/*
 * Byte-packed USB 3.0 hub descriptor of 12 bytes, with no padding. The two-byte
 * wHubCharacteristics sits at offset 3, and wHubDelay and DeviceRemovable follow the latency byte.
 */
using System.Runtime.InteropServices;

namespace DaldeNor.Native
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	struct USB_30_HUB_DESCRIPTOR
	{
		public byte bLength;

		public byte bDescriptorType;

		public byte bNumberOfPorts;

		public short wHubCharacteristics;

		public byte bPowerOnToPowerGood;

		public byte bHubControlCurrent;

		public byte bHubHdrDecLat;
		public short wHubDelay;
		public short DeviceRemovable;
	}
}
