namespace EventLogs
{
    /// <summary>
    /// Helper used to convert between raw data and strings.
    /// </summary>
    static class StringHelper
    {
        /// <summary>
        /// Converts a string to its raw data representation.
        /// </summary>
        /// <param name="value">The string to be converted.</param>
        /// <returns>A byte array containing the raw data.</returns>
        public static byte[] ToRawData(string value)
        {
            byte[] encodedString = System.Text.Encoding.UTF8.GetBytes(value);
            // The new array is zero-filled, so the extra last byte stays a terminating zero. For
            // example, "abc" gives 4 bytes ending in 0.
            byte[] rawData       = new byte[encodedString.Length + 1];
            System.Buffer.BlockCopy(
                encodedString, 0,
                rawData      , 0,
                encodedString.Length);

            return rawData;
        }

        /// <summary>
        /// Extracts a string from its raw data representation.
        /// </summary>
        /// <param name="raw">The raw data representation of the string.</param>
        /// <returns>The extracted string.</returns>
        public static string FromRawData(byte[] raw)
        {
            // Drops the final byte added by ToRawData. An empty array gives a count of -1 and
            // throws.
            return System.Text.Encoding.UTF8.GetString(raw, 0, raw.Length - 1);
        }
    }
}
