/*
 * Describes one disk extent: the disk number, then offset and length, with an explicit padding
 * field that places StartingOffset at byte 8.
 */
using System.Runtime.InteropServices;

namespace DaldeNor.Native
{
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	public struct DISK_EXTENT
	{
		public int DiskNumber;
		private int Padding1;
		public long StartingOffset;
		public long ExtentLength;
	}
}
