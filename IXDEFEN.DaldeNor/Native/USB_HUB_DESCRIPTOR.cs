/*
 * Byte-packed USB hub descriptor of 71 bytes: seven header bytes followed by 64 single-byte mask
 * fields. With Pack = 1, every field lands right after the previous one, so the layout has no
 * gaps.
 */
using System.Runtime.InteropServices;

namespace DaldeNor.Native
{
	[StructLayout(LayoutKind.Sequential, Pack =1)]
	struct USB_HUB_DESCRIPTOR
	{
		public byte bDescriptorLength;

		public byte bDescriptorType;

		public byte bNumberOfPorts;

		/// <summary>
		/// This two-byte value sits at offset 3. Without Pack = 1 it would be moved to offset 4 and
		/// every later field would shift by one.
		/// </summary>
		public short wHubCharacteristics;

		public byte bPowerOnToPowerGood;

		public byte bHubControlCurrent;

		/// <summary>
		/// The masks are written as 64 separate byte fields instead of an array, so the struct
		/// holds its bytes inline; they fill offsets 7 to 70.
		/// </summary>
		public byte bRemoveAndPowerMask0;

		public byte bRemoveAndPowerMask1;

		public byte bRemoveAndPowerMask2;

		public byte bRemoveAndPowerMask3;

		public byte bRemoveAndPowerMask4;

		public byte bRemoveAndPowerMask5;

		public byte bRemoveAndPowerMask6;

		public byte bRemoveAndPowerMask7;

		public byte bRemoveAndPowerMask8;

		public byte bRemoveAndPowerMask9;

		public byte bRemoveAndPowerMask10;

		public byte bRemoveAndPowerMask11;

		public byte bRemoveAndPowerMask12;

		public byte bRemoveAndPowerMask13;

		public byte bRemoveAndPowerMask14;

		public byte bRemoveAndPowerMask15;

		public byte bRemoveAndPowerMask16;

		public byte bRemoveAndPowerMask17;

		public byte bRemoveAndPowerMask18;

		public byte bRemoveAndPowerMask19;

		public byte bRemoveAndPowerMask20;

		public byte bRemoveAndPowerMask21;

		public byte bRemoveAndPowerMask22;

		public byte bRemoveAndPowerMask23;

		public byte bRemoveAndPowerMask24;

		public byte bRemoveAndPowerMask25;

		public byte bRemoveAndPowerMask26;

		public byte bRemoveAndPowerMask27;

		public byte bRemoveAndPowerMask28;

		public byte bRemoveAndPowerMask29;

		public byte bRemoveAndPowerMask30;

		public byte bRemoveAndPowerMask31;

		public byte bRemoveAndPowerMask32;

		public byte bRemoveAndPowerMask33;

		public byte bRemoveAndPowerMask34;

		public byte bRemoveAndPowerMask35;

		public byte bRemoveAndPowerMask36;

		public byte bRemoveAndPowerMask37;

		public byte bRemoveAndPowerMask38;

		public byte bRemoveAndPowerMask39;

		public byte bRemoveAndPowerMask40;

		public byte bRemoveAndPowerMask41;

		public byte bRemoveAndPowerMask42;

		public byte bRemoveAndPowerMask43;

		public byte bRemoveAndPowerMask44;

		public byte bRemoveAndPowerMask45;

		public byte bRemoveAndPowerMask46;

		public byte bRemoveAndPowerMask47;

		public byte bRemoveAndPowerMask48;

		public byte bRemoveAndPowerMask49;

		public byte bRemoveAndPowerMask50;

		public byte bRemoveAndPowerMask51;

		public byte bRemoveAndPowerMask52;

		public byte bRemoveAndPowerMask53;

		public byte bRemoveAndPowerMask54;

		public byte bRemoveAndPowerMask55;

		public byte bRemoveAndPowerMask56;

		public byte bRemoveAndPowerMask57;

		public byte bRemoveAndPowerMask58;

		public byte bRemoveAndPowerMask59;

		public byte bRemoveAndPowerMask60;

		public byte bRemoveAndPowerMask61;

		public byte bRemoveAndPowerMask62;

		/// <summary>
		/// This is the last mask byte, at offset 70, which makes the struct 71 bytes long.
		/// </summary>
		public byte bRemoveAndPowerMask63;
	}
}
