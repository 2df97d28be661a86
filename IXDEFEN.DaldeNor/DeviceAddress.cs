/*
 * Defines device addresses built from integer parts, read from comma-separated text where each
 * piece is a prefix label followed by a number. Parse splits the text and passes each piece, with
 * its matching prefix, to ParsePart. CompareTo, Equals and GetHashCode all work on the parts
 * array, which subclasses index.
 */
using System;

namespace IXDEFEN.DaldeNor
{
	abstract class DeviceAddress : IComparable<DeviceAddress>
	{
		protected DeviceAddress(int[] addressParts)
		{
			AddressParts = addressParts;
		}


		protected int[] AddressParts { get; }



		private static int ParsePart(string value, string prefix)
		{
			value = value.Trim();
			if (!value.StartsWith(prefix))
			{
				throw new ArgumentException("Unrecognized part prefix.");
			}
			value = value.Substring(prefix.Length);
			return int.Parse(value);
		}


		/// <summary>
		/// The number of pieces must equal the number of prefixes. For example, "Bus Number 1,
		/// Target Id 2" with the prefixes "Bus Number" and "Target Id" gives [1, 2], because
		/// int.Parse ignores the space left after the prefix.
		/// </summary>
		protected static int[] Parse(string value, params string[] prefixes)
		{
			var parts = value.Split(new char[] { ',' });
			if (parts.Length != prefixes.Length)
			{
				throw new ArgumentException("Wrong number of parts in address.");
			}
			int[] result = new int[parts.Length];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = ParsePart(parts[i], prefixes[i]);
			}
			return result;
		}


		public int CompareTo(DeviceAddress other)
		{
			// A part of -1 on either side is skipped, so it matches any value there; the loop runs
			// over this object's part count.
			for (int i = 0; i < AddressParts.Length; i++)
			{
				if (AddressParts[i] != -1 && other.AddressParts[i] != -1)
				{
					if (AddressParts[i] < other.AddressParts[i])
					{
						return -1;
					}
					else if (AddressParts[i] > other.AddressParts[i])
					{
						return 1;
					}
				}
			}
			return 0;
		}


		public override int GetHashCode()
		{
			int hash = 0;
			foreach (var part in AddressParts)
			{
				hash ^= part;
			}
			return hash;
		}


		public override bool Equals(object obj)
		{
			if (!(obj is DeviceAddress address))
			{
				return false;
			}
			return this.CompareTo(address) == 0;
		}
	}
}
