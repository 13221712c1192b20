/*
 * Image helpers that encode an image as JPEG bytes, decode bytes back into a bitmap, and shrink an
 * image to a thumbnail whose longer side is thumbnailPixels while keeping its aspect ratio.
 * CreateThumbnail(byte[]) chains GetImage and the scaling overload, disposing the decoded image
 * once the thumbnail exists.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace FrameworkBO.Util
{
    public static class MobileAccess
    {
        /// <summary>
        /// Length in pixels of the thumbnail's longer side.
        /// </summary>
        public const int thumbnailPixels = 96;

        //<summary>
        // Convert an image to a buffer
        //</summary>
        public static Byte[] ImageToJpgBytes(Image image, bool disposeImage)
        {
            // A null image yields null instead of an exception.
            if (image == null)
                return null;
            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, ImageFormat.Jpeg);
                // The image is disposed only after it has been written to the stream, and only
                // when the caller hands over ownership through disposeImage.
                if (disposeImage)
                    image.Dispose();
                ms.Position = 0;
                return ms.ToArray();
            }
        }

        public static Image CreateThumbnail(byte[] buffer)
        {
            // The decoded image is disposed after scaling; the returned thumbnail is a separate
            // image that the caller must dispose.
            using (Image image = GetImage(buffer))
            {
                float zoomFactor = 1F;
                return CreateThumbnail(image, out zoomFactor);
            }
        }

        public static Image CreateThumbnail(Image image, out float zoomFactor)
        {
            int thumbnailImageWidth = thumbnailPixels;
            int thumbnailImageHeight = thumbnailPixels;
            zoomFactor = 1F;

            if (image == null)
            {
                return null;
            }

            Image.GetThumbnailImageAbort callback = new Image.GetThumbnailImageAbort(ThumbnailCallback);

            // Landscape and square images scale by width. An 800x600 image gives aspect 0.75, zoom
            // 0.12 and a 96x72 thumbnail; a 500x500 image gives zoom 0.192 and 96x96.
            if (image.Width >= image.Height)
            {
                thumbnailImageWidth = thumbnailPixels;
                float aspect = (float)image.Height / (float)image.Width;
                zoomFactor = (float)thumbnailPixels / (float)image.Width;
                thumbnailImageHeight = (int)(thumbnailImageWidth * aspect);
            }

            // Only strictly taller images scale by height, so squares keep the result above. A
            // 600x800 image gives zoom 0.12 and a 72x96 thumbnail.
            if (image.Height > image.Width)
            {
                thumbnailImageHeight = thumbnailPixels;
                float aspect = (float)image.Width / (float)image.Height;
                zoomFactor = (float)thumbnailPixels / (float)image.Height;
                thumbnailImageWidth = (int)(thumbnailImageHeight * aspect);
            }

            return image.GetThumbnailImage(thumbnailImageWidth, thumbnailImageHeight, callback, IntPtr.Zero);
        }

        public static Image GetImage(byte[] buffer)
        {
            // Copying into a new Bitmap lets the stream and source bitmap be disposed here, since
            // a bitmap loaded from a stream depends on that stream staying open.
            using (MemoryStream ms = new MemoryStream(buffer))
            using (Bitmap source = new Bitmap(ms))
            {
                return new Bitmap(source);
            }
        }

        /// <summary>
        /// Abort delegate that GetThumbnailImage requires; returning false means the thumbnail is
        /// never aborted.
        /// </summary>
        public static bool ThumbnailCallback()
        {
            return false;
        }
    }
}
