using System;
using System.Drawing;

namespace cyviRix.Framework.Util
{
    /// <summary>
    /// Small preview images of attachments: the image scaled to fit a square of ThumbnailPixels, keeping its aspect.
    /// </summary>
    public static class ThumbnailGenerator
    {
        public const int ThumbnailPixels = 96;

        public static Image CreateThumbnail(Image image)
        {
            if (image == null)
            {
                return null;
            }
            float scale = (float)ThumbnailPixels / Math.Max(image.Width, image.Height);
            int width = Math.Max(1, (int)(image.Width * scale));
            int height = Math.Max(1, (int)(image.Height * scale));
            return image.GetThumbnailImage(width, height, () => false, IntPtr.Zero);
        }
    }
}
