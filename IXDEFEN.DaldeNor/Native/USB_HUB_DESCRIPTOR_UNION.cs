/*
 * Overlays the 2.0 and 3.0 hub descriptors at offset 0, so both views read the same bytes and the
 * union takes the size of the larger one.
 */
using System.Runtime.InteropServices;

namespace DaldeNor.Native
{
	[StructLayout(LayoutKind.Explicit, Pack = 1)]
	struct USB_HUB_DESCRIPTOR_UNION
	{
		[FieldOffset(0)]
		public USB_HUB_DESCRIPTOR HubDescriptor;
		[FieldOffset(0)]
		public USB_30_HUB_DESCRIPTOR Hub30Descriptor;
	};
}
