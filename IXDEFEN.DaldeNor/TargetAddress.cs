/*
 * A three-part bus, target and LUN address that can be read from two text formats and has its own
 * exact equality and hashing.
 */
using System;
using System.Linq;

namespace IXDEFEN.DaldeNor
{
	class TargetAddress : DeviceAddress
	{
		public TargetAddress(params int[] addressParts) : base(addressParts)
		{
		}



		/// <summary>
		/// Accepts plain numbers such as "1, 0, 2". The count is checked only after every piece has
		/// parsed, so non-numeric text fails in int.Parse first.
		/// </summary>
		public static TargetAddress ParseXmlValue(string value)
		{
			var parts = value.Split(new char[] { ',' }).Select(v => v.Trim()).Select(v => int.Parse(v)).ToArray();
			if(parts.Length != 3)
			{
				throw new ArgumentException();
			}
			return new TargetAddress(parts);
		}


		public static TargetAddress ParsePropertyValue(string value)
		{
			var parts = Parse(value, "Bus Number", "Target Id", "LUN");
			return new TargetAddress(parts);
		}



		public int Bus => AddressParts[0];
		public int Target => AddressParts[1];
		public int LUN => AddressParts[2];



		public override int GetHashCode()
		{
			return this.Bus ^ this.Target ^ this.LUN;
		}


		/// <summary>
		/// Compares all three parts exactly, unlike the base CompareTo, so a -1 here is not a
		/// wildcard.
		/// </summary>
		public override bool Equals(object obj)
		{
			if(!(obj is TargetAddress address))
			{
				return false;
			}
			if(this.Bus.Equals(address.Bus) && this.Target.Equals(address.Target) && this.LUN.Equals(address.LUN))
			{
				return true;
			}
			return false;
		}
	}
}
