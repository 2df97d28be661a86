/*
 * Converts strings to and from event log raw data as UTF-8 bytes followed by one zero byte.
 */
namespace EventLogs
{
    using System;
    using System.Text;

    internal static class StringHelper
    {
        public static byte[] ToRawData(String value)
        {
            var valueBytes = Encoding.UTF8.GetBytes(value);
            // The extra byte stays zero and acts as a terminator, so "abc" becomes 4 bytes.
            var rawData = new byte[valueBytes.Length + 1];
            Buffer.BlockCopy(valueBytes, 0, rawData, 0, valueBytes.Length);
            return rawData;
        }

        public static String FromRawData(byte[] raw)
        {
            // Drops the last byte as the terminator; an empty array gives a count of -1 and
            // throws.
            return Encoding.UTF8.GetString(raw, 0, raw.Length - 1);
        }
    }
}
