using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Neo.Core;

namespace FrameworkBO.FormattingTemplates
{
    /// <summary>
    /// RTF pictures sized for the screen the document is shown on.
    /// </summary>
    public static class RtfHelper
    {
        private static readonly Regex BitmapSize = new Regex(@"BitmapSize:\s*(?<w>\d+)\s*[,x]\s*(?<h>\d+)", RegexOptions.IgnoreCase);

        /// <summary>
        /// Rebuilds the picture size of RTF that carries its bitmap size ("BitmapSize:width,height" in pixels): the
        /// picture's goal width and height (\picwgoal, \pichgoal, in twips) become the bitmap's size at xDPI and yDPI.
        /// RTF without a bitmap size is returned as it is.
        /// </summary>
        public static string RecreateMetaFile8(string rtf, float xDPI, float yDPI, ObjectContext context)
        {
            Match size = rtf == null ? Match.Empty : BitmapSize.Match(rtf);
            if (!size.Success || xDPI <= 0 || yDPI <= 0)
            {
                return rtf;
            }
            int width = (int)Math.Round(int.Parse(size.Groups["w"].Value, CultureInfo.InvariantCulture) * 1440 / xDPI);
            int height = (int)Math.Round(int.Parse(size.Groups["h"].Value, CultureInfo.InvariantCulture) * 1440 / yDPI);
            rtf = Regex.Replace(rtf, @"\\picwgoal-?\d+", @"\picwgoal" + width);
            return Regex.Replace(rtf, @"\\pichgoal-?\d+", @"\pichgoal" + height);
        }
    }
}
