/*
 * Eight-byte header: the extent count plus padding, matching the header that comes before the
 * DISK_EXTENT entries in the native result.
 */
using System.Runtime.InteropServices;

namespace DaldeNor.Native
{
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	struct VOLUME_DISK_EXTENTS
	{
		public int NumberOfDiskExtents;
		public int Padding1;
	}
}
