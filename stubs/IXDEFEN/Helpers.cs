// Stand-in for the maker's IXDEFEN.Helpers and IXDEFEN.Linq libraries.
using System;
using System.Collections.Generic;

namespace IXDEFEN.Helpers
{
	public static class ByteSize
	{
		private static readonly string[] Units = { "bytes", "KB", "MB", "GB", "TB", "PB" };

		/// <summary>A size as Windows shows it: binary units, three significant digits ("1.81 TB", "57.3 GB").</summary>
		public static string ToString(long bytes)
		{
			double value = bytes;
			var unit = 0;
			for (; value >= 1000 && unit < Units.Length - 1; unit++)
				value /= 1024;
			return unit == 0 ? $"{bytes} bytes" : value.ToString(value < 10 ? "0.##" : value < 100 ? "0.#" : "0", System.Globalization.CultureInfo.InvariantCulture) + " " + Units[unit];
		}
	}
}

namespace IXDEFEN.Linq
{
	public static class EnumerableExtensions
	{
		public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
		{
			foreach (var item in items)
				action(item);
		}
	}
}
