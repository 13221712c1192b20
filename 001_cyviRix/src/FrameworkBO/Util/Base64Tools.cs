using System;

namespace FrameworkBO.Util
{
    /// <summary>
    /// Base64 helpers that use UTF-8 for the text side.
    /// </summary>
    public static class Base64Tools
    {
        /// <summary>
        /// Returns Base64 encoding of ASCII, UTF-8 string
        /// </summary>
        /// <param name="plainText"></param>
        /// <returns></returns>
        public static string Base64Encode(this string plainText)
        {
            // A null string causes GetBytes to throw.
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }

        /// <summary>
        /// Returns Base64 encoding of ASCII, UTF-8 byte[]
        /// </summary>
        /// <param name="stringBytes"></param>
        /// <returns></returns>
        public static string Base64Encode(this byte[] stringBytes)
        {
            // Encodes the bytes as they are, with no text encoding applied.
            return System.Convert.ToBase64String(stringBytes);
        }

        /// <summary>
        /// Returns to Base64 decoded UTF-8, ASCII string
        /// </summary>
        /// <param name="encodedString"></param>
        /// <returns></returns>
        public static string Base64Decode(this string encodedString)
        {
            // Throws FormatException when the input is not valid Base64. Decoded bytes that are
            // not valid UTF-8 become replacement characters.
            var base64DecodedBytes = System.Convert.FromBase64String(encodedString);
            return System.Text.Encoding.UTF8.GetString(base64DecodedBytes);
        }

        /// <summary>
        /// Returns a UTF-8 string from encoded byte[]
        /// </summary>
        /// <param name="stringBytes"></param>
        /// <returns></returns>
        public static string ByteDecode(this byte[] stringBytes)
        {
            // Bytes that are not valid UTF-8 become replacement characters.
            return System.Text.Encoding.UTF8.GetString(stringBytes);
        }
    }
}
