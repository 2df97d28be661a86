/*
 * Converts strings to UTF-8 bytes plus one trailing zero byte, and back by dropping that last
 * byte.
 */
using System;
using System.Text;

namespace EventLogs
{
	static class StringHelper
	{
		public static byte[] ToRawData(String value)
		{
			var data = Encoding.UTF8.GetBytes(value);
			var result = new byte[data.Length + 1];
			Buffer.BlockCopy(data, 0, result, 0, data.Length);
			return result;
		}

		public static String FromRawData(byte[] raw)
		{
			return Encoding.UTF8.GetString(raw, 0, raw.Length - 1);
		}
	}
}
