/*
 * Converts a string to UTF-8 bytes with one trailing zero byte, and back.
 */
namespace EventLogs
{
	internal static class StringHelper
	{
		public static byte[] ToRawData( string value)
		{
			byte[] binaryData = System.Text.Encoding.UTF8.GetBytes( value);
			// The extra last byte keeps its default zero.
			byte[] rawData = new byte[ binaryData.Length + 1]; // zero-terminated
			 System.Buffer.BlockCopy( src: binaryData, srcOffset: 0, dst: rawData, dstOffset: 0, count: binaryData.Length);
			return rawData;
		}
		 public static string FromRawData( byte[] raw)
		{
			// Drops the final byte whatever its value, so raw must hold at least one byte.
			return System.Text.Encoding.UTF8.GetString( raw, index: 0, count: raw.Length - 1);
		}
	}
}
