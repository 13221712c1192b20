/*
 * Applies formatting to a TX Text Control document through two services.
 * TXTextControlFormattingService switches symbol characters to a font that can draw them, replaces
 * a selected placeholder with plain text or a hyperlink, and inserts a QR code at a field, scaled
 * by a percentage read from the field's name. TXTextControlWatermarkService fills gaps in a
 * watermark description with defaults, draws the text on a transparent page-sized bitmap, and adds
 * that bitmap as a fixed, centered image on every page. All watermark images share one name, which
 * is how RemoveWatermarkImages picks them out again.
 */
using FrameworkBO.FormattingTemplates;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Font = System.Drawing.Font;

using cyviRix.Framework.Xml;

using TXTextControl;
using TXTextControl.DataVisualization;
using TXTextControl.Barcode;

namespace FrameworkBO.FormattingTemplates.TXTextControlServices
{
    public class TXTextControlFormattingService
    {

        /// <summary>
        /// Font given to each occurrence of the characters in Symbols_To_Fix.
        /// </summary>
        protected readonly string _symbolFont = "Segoe UI Symbol";
        protected readonly string _checkboxCharacter = FrameworkBO.Util.DataFormatters.ContentSourceUtils.SpecialCharacters.SelectedCheckbox;
        protected readonly string _selectedRadioButton = "🔘"; // Make sure it matches with fisheye.
        protected readonly string _fisheyeCharacter = FrameworkBO.Util.DataFormatters.ContentSourceUtils.SpecialCharacters.SelectedRadioButton;
        private readonly string _unchecked = FrameworkBO.Util.DataFormatters.ContentSourceUtils.SpecialCharacters.UnselectedCheckbox;
        /// <summary>
        /// Built in the constructor, since an instance field initializer cannot refer to the other
        /// instance fields; FixSymbolFonts searches for the entries in this order.
        /// </summary>
        protected readonly string[] Symbols_To_Fix;

        public TXTextControlFormattingService()
        {
            Symbols_To_Fix = new string[] { _checkboxCharacter, _selectedRadioButton, _unchecked, _fisheyeCharacter };
        }
        /// <summary>
        /// Walks the whole document once per symbol, sets the symbol font on each case-sensitive
        /// match, then restores the caller's selection; a null control is ignored.
        /// </summary>
        public void FixSymbolFonts(ITextControl textControl)
        {
            if (textControl == null)
                return;

            // Saved because the searches below move the selection; 0 is used when there is no
            // selection.
            int sStart = textControl.Selection?.Start ?? 0;
            int sLength = textControl.Selection?.Length ?? 0;

            foreach (string symbol in Symbols_To_Fix)
            {
                // Collapsing the selection to the start makes each symbol's search cover the whole
                // document, not just the text after the previous symbol's last match.
                textControl.Select(0, 0);
                // Find returns -1 once no match remains from the current selection start; on a
                // match the found text becomes the selection, so the next line restyles exactly
                // that text.
                while (textControl.Find(symbol, textControl.Selection.Start, FindOptions.MatchCase) != -1)
                {
                    textControl.Selection.FontName = _symbolFont;
                    // Moving one past the match start makes the next Find begin after this
                    // occurrence instead of matching it again.
                    textControl.Select(textControl.Selection.Start + 1, 0);
                }
            }

            textControl.Select(sStart, sLength);
        }

        /// <summary>
        /// Replaces the current selection with plain text when no link is given, otherwise with a
        /// hyperlink that shows text and points at link. Nothing happens without a control or a
        /// selection.
        /// </summary>
        public void InsertHyperLink(ITextControl textControl, string text, string link = null)
        {
            if (textControl?.Selection == null)
                return;

            if (string.IsNullOrEmpty(link))
            {
                textControl.Selection.Text = text;
                return;
            }

            // delete the placeholder
            textControl.Selection.Text = "";

            // The link goes in where the emptied selection now sits.
            textControl.HypertextLinks.Add(new HypertextLink(text, link));
        }

        /// <summary>
        /// Moves the caret to the field's start, builds a QR code from the inner XML of node,
        /// scaled by the factor parsed from the field's name, and adds it at that caret.
        /// </summary>
        public void InsertQRCode(ITextControl textControl, TextField field, System.Xml.Linq.XElement node)
        {
            textControl.Select(field.Start, 0);
            var Percent = GetTheScaleFactor(field.Name);
            TXBarcodeControl barcode = GetBarcode(node.InnerXml(), Percent);

            var qrCode = new BarcodeFrame(barcode);
            textControl.Barcodes.Add(qrCode, -1);
        }

        /// <summary>
        /// Creates a QR code for URL and scales its default bounds by Percent, truncating to whole
        /// units: a 200 by 200 bounds at 0.5, for example, becomes 100 by 100.
        /// </summary>
        public static TXBarcodeControl GetBarcode(string URL, float Percent)
        {
            TXBarcodeControl Barcode = new TXBarcodeControl();

            Barcode.BarcodeType = BarcodeType.QRCode;
            Barcode.Text = URL;
            Barcode.UpperTextLength = Barcode.Text.Length;

            Rectangle rcBarcode = Barcode.Bounds;
            rcBarcode.Width = (int)(rcBarcode.Width * Percent);
            rcBarcode.Height = (int)(rcBarcode.Height * Percent);

            Barcode.Bounds = rcBarcode;
            return Barcode;
        }

        /// <summary>
        /// Reads a scale percentage from markup in the field name and returns it as a fraction.
        /// Names without Scale, and values that do not parse as an integer, give 0.5; a parsed
        /// value of 75 gives 0.75 and 150 gives 1.5.
        /// </summary>
        public static float GetTheScaleFactor(string FieldName)
        {
            float Percent = .5f;

            if (FieldName.Contains("Scale"))
            {
                // The name is wrapped in a root element so its markup parses as one XML document;
                // XElement.Parse throws if the result is not well-formed.
                System.Xml.Linq.XElement eTemp = System.Xml.Linq.XElement.Parse("<root>" + FieldName + "</root>");
                string ScaleString = eTemp.GetElementWithAttributeValue("Format", "Scale", "50");
                if (Int32.TryParse(ScaleString, out int Number))
                    Percent = (float)Number / 100;
            }

            return (Percent);
        }

    }

    public class TXTextControlWatermarkService
    {
        /// <summary>
        /// Name given to every watermark image; RemoveWatermarkImages matches images on this name.
        /// </summary>
        protected const string TxTextControlImageNameWatermark = "Watermark";

        /// <summary>
        /// Validates dto, builds the watermark text, then for each page draws a page-sized bitmap
        /// and adds it as a fixed image at the page center. Returns early for a null control or a
        /// document with no pages. A null dto is replaced by a default, and a non-null dto's
        /// properties may be changed in place.
        /// </summary>
        public void InsertWatermark(ITextControl textControl, Util.TXTextControlServices.TXTextControlServicesDtos.WatermarkDto dto)
        {
            if (textControl == null)
                return;

            if (textControl.Pages <= 0)
                return;

            // Coerced to pixels before validation, which would otherwise swap a font in any other
            // unit for the default font.
            if (dto?.Font != null && dto.Font.Unit != GraphicsUnit.Pixel)
                dto.Font.Unit = GraphicsUnit.Pixel;

            // After this call dto is non-null and its texts, font and brush hold usable values.
            ValidateWatermarkDto(ref dto);

            // Generate watermark
            var watermarkText = dto.WatermarkText;
            // With the date switched on, a second line follows: the generated-on text and today's
            // date in month/day/year order.
            if (dto.IncludeGeneratedDate)
                watermarkText = $"{watermarkText}\n{dto.GeneratedOnWatermarkText}{DateTime.Today.ToString("MM/dd/yyyy")}";

            var pages = textControl.GetPages();
            foreach (Page pg in pages)
            {
                // Page bounds are in twips, while the bitmap is sized in screen pixels.
                var w = TXTextControlUtil.TwipsToPixel(pg.Bounds.Width);
                var h = TXTextControlUtil.TwipsToPixel(pg.Bounds.Height);

                // Create bitmap
                Bitmap bmp = CreateWatermarkImage(watermarkText, w, h, dto.Font, dto.SolidBrush, dto.Orientation);

                TXTextControl.Image image = new TXTextControl.Image(bmp)
                {
                    Name = TxTextControlImageNameWatermark,
                    Sizeable = false,
                    Moveable = false,
                };

                // Because the bitmap covers the page, the centering offset comes out near zero: at
                // 96 DPI a 12240-twip wide page becomes 816 pixels and back 12240 twips, so x is
                // 6120 - 6120 = 0.
                Size size = TXTextControlUtil.PixelToTwips(bmp.Size);
                Point pt = new Point(pg.Bounds.Width / 2 - size.Width / 2, pg.Bounds.Height / 2 - size.Height / 2);

                // Absolute positioning on page pg.Number, with moving disallowed, keeps the image
                // at pt on that page.
                textControl.Images.Add(image, pg.Number, pt, ImageInsertionMode.AbsolutePosition | ImageInsertionMode.DisallowMove);
            }
        }


        /// <summary>
        /// Replaces a null dto with a new default; otherwise patches each invalid part separately
        /// from a fresh default: empty texts, a font with no name, a size outside 0 to 100
        /// exclusive or a non-pixel unit, and a brush with alpha outside 0 to 255. A size of 120,
        /// for example, brings in the whole default font. The brush color itself is not checked.
        /// </summary>
        protected void ValidateWatermarkDto(ref Util.TXTextControlServices.TXTextControlServicesDtos.WatermarkDto dto)
        {
            if (dto == null)
            {
                dto = new Util.TXTextControlServices.TXTextControlServicesDtos.WatermarkDto();
                return;
            }

            var defaultDto = new Util.TXTextControlServices.TXTextControlServicesDtos.WatermarkDto();
            if (string.IsNullOrEmpty(dto.WatermarkText))
                dto.WatermarkText = defaultDto.WatermarkText;
            if (string.IsNullOrEmpty(dto.GeneratedOnWatermarkText))
                dto.GeneratedOnWatermarkText = defaultDto.GeneratedOnWatermarkText;

            if (dto.Font == null || string.IsNullOrEmpty(dto.Font.Name) || dto.Font.Size <= 0 || dto.Font.Size >= 100 || dto.Font.Unit != GraphicsUnit.Pixel)
                dto.Font = defaultDto.Font;

            if (dto.SolidBrush == null || dto.SolidBrush.Alpha < 0 || dto.SolidBrush.Alpha > 255)
                dto.SolidBrush = defaultDto.SolidBrush;
        }


        /// <summary>
        /// Returns a width by height bitmap with the text centered and, for the diagonal
        /// orientation, rotated by 45 degrees; the caller owns the returned bitmap.
        /// </summary>
        protected Bitmap CreateWatermarkImage(string watermarkText, int width, int height, Util.TXTextControlServices.TXTextControlServicesDtos.FontDto fontDto, Util.TXTextControlServices.TXTextControlServicesDtos.SolidBrushDto solidBrushDto, Util.TXTextControlServices.TXTextControlServicesDtos.WatermarkOrientation orientation)
        {
            Bitmap bmp = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                // The page-sized bitmap starts fully transparent.
                g.Clear(Color.Transparent);
                g.CompositingQuality = CompositingQuality.HighQuality;
                g.SmoothingMode = SmoothingMode.HighQuality;

                using (Font font = new Font(fontDto.Name, fontDto.Size, fontDto.Style, fontDto.Unit))
                {
                    using (SolidBrush solidBrush = new SolidBrush(Color.FromArgb(solidBrushDto.Alpha, solidBrushDto.Color)))
                    {
                        using (var format = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                        {
                            var gSize = g.VisibleClipBounds.Size;

                            // Moving the origin to the center makes the rotation turn around the
                            // bitmap's middle; -45 degrees tilts the text upward from left to
                            // right.
                            g.TranslateTransform(gSize.Width / 2, gSize.Height / 2);
                            if (orientation == Util.TXTextControlServices.TXTextControlServicesDtos.WatermarkOrientation.Diagonal)
                                g.RotateTransform(-45);
                            else
                                g.RotateTransform(0);

                            // The layout rectangle is centered on the moved origin, and the
                            // centered StringFormat puts the text in its middle; long text wraps
                            // within the rectangle's width.
                            g.DrawString(watermarkText, font, solidBrush, new RectangleF(-gSize.Width / 2, -gSize.Height / 2, gSize.Width, gSize.Height), format);
                            g.ResetTransform();
                        }
                    }
                }
            }

            return bmp;
        }

        /// <summary>
        /// Collects every image that has the watermark name first and removes them afterwards, so
        /// the image collection is not changed while it is being enumerated. Any image with that
        /// name is removed, whoever added it.
        /// </summary>
        private void RemoveWatermarkImages(ITextControl textControl)
        {
            var watermarkImages = new List<TXTextControl.Image>();
            foreach (TXTextControl.Image img in textControl.Images)
            {
                if (img.Name == TxTextControlImageNameWatermark)
                    watermarkImages.Add(img);
            }

            foreach (var img in watermarkImages)
                textControl.Images.Remove(img);
        }
    }
}
