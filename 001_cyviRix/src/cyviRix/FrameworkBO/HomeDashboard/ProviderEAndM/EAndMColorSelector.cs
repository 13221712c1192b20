/*
 * Hands out chart colors in a fixed cycle of fourteen hex values; Reset restarts the cycle, and
 * the E and M response builder resets it before each chart.
 */
using cyviRix.FrameworkBO.Interfaces.HomeDashboard.ProviderEAndM;

namespace cyviRix.FrameworkBO.HomeDashboard.ProviderEAndM
{
    public class EAndMColorSelector : IEAndMColorSelector
    {
        private int colorIndex;

        private static readonly string[] Colors = {"#7733a3", "#c39bd3", "#a2d9ce", "#ba5fa6", "#36aa9f", "#faa5c2", "#9be7ff", "#fd7456", "#59a4fb", "#ffad49", "#4475c5", "#ffd51e", "#c1caff", "#fff098"};

        public string NextColor => Colors[NextColorIndex];

        public void Reset()
        {
            colorIndex = 0;
        }

        private int NextColorIndex
        {
            get
            {
                // Wraps before reading, so the fifteenth call after a Reset returns Colors[0]
                // again.
                if (colorIndex >= Colors.Length)
                {
                    colorIndex = 0;
                }
                return colorIndex++;
            }
            set => colorIndex = value;
        }
    }
}
