using System;
using System.Globalization;

namespace AppService.Core.Utilities
{
    /// <summary>
    /// Colors are stored as ARGB integers (as Color.ToArgb gives them); clients get them as "#RRGGBB" or "rgba(r,g,b,a)".
    /// </summary>
    public static class CustomColorConverter
    {
        public static string ConvertFromIntegerToRGBAString(int argb)
        {
            var a = (argb >> 24) & 0xFF;
            var r = (argb >> 16) & 0xFF;
            var g = (argb >> 8) & 0xFF;
            var b = argb & 0xFF;
            return string.Format(CultureInfo.InvariantCulture, "rgba({0},{1},{2},{3})", r, g, b, Math.Round(a / 255.0, 2));
        }

        /// <summary>
        /// "#RRGGBB" or "#AARRGGBB" (the "#" may be left out) as "rgba(r,g,b,a)"; null or empty stays null.
        /// </summary>
        public static string HexToRGBAString(string hex)
        {
            return string.IsNullOrWhiteSpace(hex) ? null : ConvertFromIntegerToRGBAString(FromHexToInt(hex));
        }

        /// <summary>
        /// A stored ARGB integer given as text, as "#RRGGBB".
        /// </summary>
        public static string FromIntToHex(this string argb)
        {
            var value = int.Parse(argb, CultureInfo.InvariantCulture);
            return "#" + (value & 0xFFFFFF).ToString("X6", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// "#RRGGBB" (opaque) or "#AARRGGBB" as an ARGB integer.
        /// </summary>
        public static int FromHexToInt(this string hex)
        {
            var digits = hex.Trim().TrimStart('#');
            var value = uint.Parse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            if (digits.Length <= 6)
            {
                value |= 0xFF000000;
            }
            return unchecked((int)value);
        }
    }
}
