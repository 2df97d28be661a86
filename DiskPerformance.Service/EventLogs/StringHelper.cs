/*
 * Round-trips strings through UTF-8 byte arrays ending in one extra zero byte.
 */
using System;
using System.Text;

namespace EventLogs
{
	internal static class StringHelper
	{
		public static byte[] ToRawData(String value)
		{
			var enc = Encoding.UTF8.GetBytes(value);
			var rawData = new byte[enc.Length + 1];     // Extra \0 for trailing null.
			Buffer.BlockCopy(enc, 0, rawData, 0, enc.Length);
			return rawData;
		}

		/// <summary>
		/// Drops the last byte, so input must be non-empty.
		/// </summary>
		public static String FromRawData(byte[] raw) =>
			Encoding.UTF8.GetString(raw, 0, raw.Length - 1);
	}
}
