/*
 * Maps a provider's stored signature and renders it. IsImage decides whether the bytes are read as
 * an image or as Microsoft.Ink ink, and GetSignatureImage draws either kind onto a new bitmap of
 * the requested size over a solid background.
 */
using System;
using System.Drawing;
using System.IO;
using Microsoft.Ink;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ProviderSignature : EntityObject
    {
        public Guid ProviderSignatureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool IsImage { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsPermanentSignature { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Provider Provider { get { return GetRelatedObject<Provider>("ProviderUid"); } set { SetRelatedObject("ProviderUid", value); } }
        /// <summary>The signature: image bytes when IsImage, otherwise ink (ISF).</summary>
        public byte[] Signature { get { return GetValue<byte[]>(); } set { SetValue(value); } }

        /// <summary>The signature drawn on a <paramref name="width"/> x <paramref name="height"/> bitmap filled with <paramref name="background"/> (an image stretched to it, ink strokes as drawn).</summary>
        public Bitmap GetSignatureImage(int width, int height, Color background)
        {
            // The caller owns the returned bitmap and must dispose it. Bitmap throws
            // ArgumentException when the width or height is not positive.
            var bitmap = new Bitmap(width, height);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(background);
                // Missing or empty bytes give a bitmap of the background colour only. Returning
                // inside the using block still disposes the Graphics.
                if (Signature == null || Signature.Length == 0)
                    return bitmap;
                if (IsImage)
                {
                    // The stream stays open until the image has been drawn, because GDI+ needs the
                    // source stream while an image from Image.FromStream is in use.
                    using (var stream = new MemoryStream(Signature))
                    using (var image = Image.FromStream(stream))
                        graphics.DrawImage(image, 0, 0, width, height);
                }
                else
                {
                    using (var ink = new Ink())
                    {
                        // Strokes are drawn at their own ink coordinates with a default Renderer,
                        // so they are not scaled to width and height.
                        ink.Load(Signature);
                        new Renderer().Draw(graphics, ink.Strokes);
                    }
                }
            }
            return bitmap;
        }
    }
}
