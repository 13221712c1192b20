using System;

namespace cyviRix.FrameworkBO.Util
{
    /// <summary>
    /// Small text helpers for fixed-width identifiers: zero padding and tolerant Guid parsing.
    /// </summary>
    public class formatting
    {
        /// <summary>
        /// Pads the value on the left with zeros to the given width ("1", 3 gives "001").
        /// </summary>
        public string zeroPadString(string value, int width)
        {
            return (value ?? string.Empty).PadLeft(width, '0');
        }

        /// <summary>
        /// A run of the given number of zeros (none when the count is not positive).
        /// </summary>
        public string GetZeroPad(int count)
        {
            return count > 0 ? new string('0', count) : string.Empty;
        }

        public bool TryParse(string value, out Guid result)
        {
            return Guid.TryParse(value, out result);
        }
    }
}
