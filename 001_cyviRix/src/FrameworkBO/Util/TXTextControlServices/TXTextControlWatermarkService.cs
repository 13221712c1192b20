/*
 * Stamps a text watermark onto every page of a TX Text Control document. For each page it converts
 * the page size from twips to screen pixels and renders the text into a bitmap of that size with
 * System.Drawing. It then inserts that bitmap centred on the page, behind the text and fixed in
 * place. Inserted images are named Watermark, the same name RemoveWatermarkImages matches when it
 * deletes them.
 */
namespace FrameworkBO.Util.TXTextControlServices
{
    using FrameworkBO.Util.TXTextControlServices.TXTextControlServicesDtos;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using TXTextControl;
    using Image = TXTextControl.Image;
    using Font = System.Drawing.Font;

    public class TXTextControlWatermarkService
    {
        private const string TxTextControlImageNameWatermark = "Watermark";

        public TXTextControlWatermarkService()
        {
        }

        public void InsertWatermark(ServerTextControl textControl, WatermarkDto dto)
        {
            // A null control or a document without pages returns with no changes.
            if (textControl == null) return;
            if (textControl.Pages <= 0) return;

            // The bitmap is measured in pixels, so the font unit is forced to Pixel; this also
            // changes the caller's FontDto.
            if (dto.Font.Unit != GraphicsUnit.Pixel)
            {
                dto.Font.Unit = GraphicsUnit.Pixel;
            }
            
            string watermarkText =  dto.WatermarkText;
            if (dto.IncludeGeneratedDate)
            {
                // The date goes on a second line directly after GeneratedOnWatermarkText; in a
                // custom format the slash becomes the current culture's date separator.
                watermarkText = $"{dto.WatermarkText}\n{dto.GeneratedOnWatermarkText}{DateTime.Today:MM/dd/yyyy}";
            }

            foreach (Page page in textControl.GetPages())
            {
                // For example, a page 12240 twips wide at 96 DPI, which is 15 twips per pixel,
                // becomes a bitmap 816 pixels wide.
                int pageWidthPixels = TwipsToPixel(page.Bounds.Width);
                int pageHeightPixels = TwipsToPixel(page.Bounds.Height);

                Bitmap watermarkBitmap = CreateWatermarkImage(watermarkText, pageWidthPixels, pageHeightPixels, dto.Font, dto.SolidBrush, dto.Orientation);
                Image pageWatermark = new Image(watermarkBitmap);
                pageWatermark.Name = TxTextControlImageNameWatermark;
                pageWatermark.Sizeable = false;
                pageWatermark.Moveable = false;

                // Centres the image by subtracting half its size, converted back to twips, from
                // the page centre. Because the bitmap is page-sized the offset is near zero: for
                // the 816-pixel example it is 6120 - 12240/2 = 0, and truncation in the
                // conversions can leave a few twips.
                Point pageWatermarkPosition = new Point(page.Bounds.Width / 2 - PixelToTwips(watermarkBitmap.Size.Width) / 2,
                    page.Bounds.Height / 2 - PixelToTwips(watermarkBitmap.Size.Height) / 2);

                // BelowTheText keeps the page text drawn over the image, and FixedOnPage ties the
                // image to this page number rather than to a text position.
                textControl.Images.Add(pageWatermark, page.Number, pageWatermarkPosition, ImageInsertionMode.BelowTheText | ImageInsertionMode.FixedOnPage);
            }
        }

        private Bitmap CreateWatermarkImage(
            string watermarkText, 
            int width, 
            int height, 
            FontDto fontDto, 
            SolidBrushDto solidBrushDto,
            WatermarkOrientation orientation)
        {
            // The bitmap is cleared to opaque white, so the half-transparent brush blends against
            // white rather than against the page behind it.
            Bitmap watermarkBitmap = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(watermarkBitmap))
            {
                graphics.Clear(Color.White);
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.SmoothingMode = SmoothingMode.HighQuality;

                using (Font font = new Font(fontDto.Name, fontDto.Size, fontDto.Style, fontDto.Unit))
                {
                    using (SolidBrush brush = new SolidBrush(Color.FromArgb(solidBrushDto.Alpha, solidBrushDto.Color)))
                    {
                        using (StringFormat stringFormat = new StringFormat()
                        {
                            Alignment = StringAlignment.Center,
                            LineAlignment = StringAlignment.Center
                        })
                        {
                            // Moving the origin to the bitmap centre makes the rotation turn
                            // around that centre. The layout rectangle then starts at minus half
                            // the size, so its centre sits on the origin, and the centred
                            // StringFormat places the text there.
                            var size = graphics.VisibleClipBounds.Size;
                            graphics.TranslateTransform(size.Width / 2, size.Height / 2);
                            if (orientation == WatermarkOrientation.Diagonal)
                            {
                                // A negative angle turns the text counter-clockwise on screen, so
                                // it rises from the lower left to the upper right.
                                graphics.RotateTransform(-45F);
                            }
                            else
                            {
                                graphics.RotateTransform(0F);
                            }
                            graphics.DrawString(watermarkText, font, brush, new RectangleF(-size.Width / 2, -size.Height / 2, size.Width, size.Height), stringFormat);
                            graphics.ResetTransform();
                        }
                    }
                }
            }

            return watermarkBitmap;
        }        

        private int PixelToTwips(int pixel)
        {
            // A twip is 1/1440 inch, so dividing by the screen's horizontal DPI gives twips per
            // pixel, which is 15 at 96 DPI; the cast truncates toward zero.
            float horizontalResolution = 1440F / Graphics.FromHwnd(IntPtr.Zero).DpiX;
            return (int)(pixel * horizontalResolution);
        }

        private int TwipsToPixel(int twips)
        {
            // DpiX is used for heights as well. At 96 DPI, 12240 twips / 15 = 816 pixels, and any
            // fraction is dropped.
            float horizontalResolution = 1440F / Graphics.FromHwnd(IntPtr.Zero).DpiX;
            return (int)(twips / horizontalResolution);
        }
        private void RemoveWatermarkImages(ServerTextControl textControl)
        {
            List<Image> imagesToRemove = new List<Image>();
            // Matching images are gathered first and removed afterwards, because removing from the
            // collection being enumerated would change it mid-loop.
            foreach (Image image in textControl.Images)
            {
                if (image.Name == TxTextControlImageNameWatermark)
                {
                    imagesToRemove.Add(image);
                }
            }

            foreach (Image image in imagesToRemove)
            {
                textControl.Images.Remove(image);
            }
        }
    }
}
