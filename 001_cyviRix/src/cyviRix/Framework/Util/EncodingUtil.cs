using System.Text;

namespace cyviRix.Framework.Util
{
    /// <summary>
    /// Text documents (RTF, HTML, plain) held as bytes: decoded to and encoded from strings in UTF-8.
    /// </summary>
    public static class EncodingUtil
    {
        public static string BytesToString(byte[] bytes) { return Encoding.UTF8.GetString(bytes); }
        public static byte[] StringToBytes(string text) { return Encoding.UTF8.GetBytes(text); }
    }
}
