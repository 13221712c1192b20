/*
 * Hex RGB color strings in #rrggbb form, grouped under a nested Tertiary class. Being const, each
 * value is compiled into the code that uses it, so changing one means rebuilding that code too.
 */
namespace cyviRix.FrameworkBO.HomeDashboard
{
    /// <summary>
    /// List of color palette in Hex RGB format.
    /// </summary>
    public static class HdColorPalette
    {
        public class Tertiary
        {
            public const string Purple = "#7733a3";
            public const string Lilac = "#c39bd3";
            public const string Mauve = "#ba5fa6";
            public const string Pink = "#faa5c2";

            public const string Salmon = "#fd7456";
            public const string Orange = "#ffad49";

            public const string Gold = "#ffd51e";
            public const string Yellow = "#fff098";

            public const string Aqua = "#a2d9ce";
            public const string Teal = "#36aa9f";

            public const string Sky = "#9be7ff";
            public const string Blue = "#59a4fb";

            public const string Cornflower = "#4475c5";
            public const string Periwinkle = "#c1caff";
        }
    }
}
