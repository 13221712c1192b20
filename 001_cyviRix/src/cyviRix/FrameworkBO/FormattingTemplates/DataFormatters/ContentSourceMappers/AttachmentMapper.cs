/*
 * Renders the attachments of an AttachmentGroup XML element into a TX Text Control document at a
 * template field's position. MapToField picks a handler for each attachment by its content type or
 * file extension. Images are decoded, optionally overlaid with ink strokes, and inserted frame by
 * frame as scaled JPEGs. Document types are loaded into a hidden cloned control and pasted back in
 * internal format. GetAttachmentData resolves the bytes from disk, a graphic note or the stored
 * attachment. One firstImage flag, passed by reference through every handler, ensures only the
 * first inserted item lands at the field, while later ones go below the first-page header.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using FrameworkBO.FormattingTemplates;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using TXTextControl;
using Image = TXTextControl.Image;
using cyviRix.Framework.Xml;
using cyviRix.Framework.Util;

namespace cyviRix.FrameworkBO.FormattingTemplates.DataFormatters.ContentSourceMappers
{
	public class AttachmentMapper : IContentFieldMapper
	{
        private static NeoTracing trace = new NeoTracing("FormattingTemplates");

        /// <summary>
        /// Accepts either the AttachmentGroup element itself or a parent, in which case the first
        /// AttachmentGroup child is used. With no group, or no Attachment children, the document is
        /// left unchanged.
        /// </summary>
        public void MapToField(ITextControl textControl, HeaderFooterCollection hfs, TXTextControlUtil.FieldInfo field, XElement eRoot, ObjectContext objectContext, TemplateInterpreter.UIParameters uiParameters)
        {

            if (eRoot.Name != "AttachmentGroup")
            {
                eRoot = eRoot.Elements().Where(e => e.Name == "AttachmentGroup").FirstOrDefault();
            }
            if (eRoot == null)
            {
                return;
            }

            IEnumerable<XElement> attachments = from e in eRoot.Elements("Attachment")
                                                select e;

            if (attachments.Count() == 0)
            {
                return;
            }
            // Selects one character two positions before the field. The page unit is then switched
            // to twips so all size and position math below works in twips, and it is restored
            // after the loop.
            textControl.Select(field.Start - 2, 1);

            MeasuringUnit munit = textControl.PageUnit;
            textControl.PageUnit = TXTextControl.MeasuringUnit.Twip;
            bool firstImage = true;
            foreach (XElement eAttachment in attachments)
            {
                // ContentType is tried before FileExtension, and a leading dot is stripped, so
                // ".PNG" becomes "PNG" and then matches "png" after ToLower. A null extension
                // reaches the default branch through the null-conditional call.
                string ext = XUtil.GetAttributeValue(eAttachment, "ContentType");
                if (string.IsNullOrEmpty(ext))
                {
                    ext = XUtil.GetAttributeValue(eAttachment, "FileExtension");
                }
                if (!string.IsNullOrEmpty(ext) && ext.StartsWith("."))
                {
                    ext = ext.Substring(1);
                }
                switch (ext?.ToLower())
                {
                    case "png":
                    case "jpg":
                    case "tif":
                    case "bmp":
                    case "wmf":
                    case "jpeg":
                    case "tiff":
                        ProcessImageAttachment(uiParameters, objectContext, textControl, hfs, field, eAttachment, ref firstImage);
                        break;
                    // The bool argument tells ProcessDocumentAttachment whether to load the bytes
                    // directly or to decode them as UTF-8 text. The int is cast back to the
                    // matching stream type enum there.
                    case "pdf":
                        // Binary
                        ProcessDocumentAttachment(objectContext, textControl, hfs, field, eAttachment, true, (int)BinaryStreamType.AdobePDF, ref firstImage);
                        break;
                    case "rtf":
                        // Rtf
                        ProcessDocumentAttachment(objectContext, textControl, hfs, field, eAttachment, false, (int)StringStreamType.RichTextFormat, ref firstImage);
                        break;
                    case "doc":
                    case "docx":
                        ProcessDocumentAttachment(objectContext, textControl, hfs, field, eAttachment, true, (int)BinaryStreamType.MSWord, ref firstImage);
                        break;
                    case "txt":
                    case "text":
                        // Plain Text
                        ProcessDocumentAttachment(objectContext, textControl, hfs, field, eAttachment, false, (int)StringStreamType.PlainText, ref firstImage);
                        break;
                    case "htm":
                    case "html":
                        ProcessDocumentAttachment(objectContext, textControl, hfs, field, eAttachment, false, (int)StringStreamType.HTMLFormat, ref firstImage);
                        break;
                    case "xml":
                        ProcessDocumentAttachment(objectContext, textControl, hfs, field, eAttachment, false, (int)BinaryStreamType.XMLFormat, ref firstImage);
                        break;
                    default:
                        // check if this is an image without mime type.
                        if (XUtil.GetAttributeValue(eAttachment, "GraphicNoteUid", Guid.Empty) != Guid.Empty)
                        {

                            ProcessImageAttachment(uiParameters, objectContext, textControl, hfs, field, eAttachment, ref firstImage);
                        }
                        else
                        {
                            textControl.Selection = new Selection(field.Start, field.Length);
                            field.Text = string.Format("The attachment {0} could not be displayed becasuse type {1} cannot be loaded", XUtil.GetAttributeValue(eAttachment, "FileName"), XUtil.GetAttributeValue(eAttachment, "FileExtension"));
                        }
                        break;
                }
            }
            textControl.PageUnit = munit;
        }
        /// <summary>
        /// Uses one of three sources. With no graphic note and an AttachmentContentSize of 0, the
        /// bytes are read from FilePath on disk. With a graphic note, its content is used.
        /// Otherwise the RawAttachment content is used. In every branch inkImage comes from the
        /// RawAttachment looked up by AttachmentUid, or is null when none is found. When the
        /// graphic note or attachment is missing, the method returns null.
        /// </summary>
        protected byte[] GetAttachmentData(ObjectContext objectContext, XElement eAttachment, out byte[] inkImage)
        {
            if (XUtil.GetAttributeValue(eAttachment, "GraphicNoteUid", Guid.Empty) == Guid.Empty && XUtil.GetAttributeValue(eAttachment, "AttachmentContentSize", 0) == 0)
            {
                // File read errors propagate to the caller's catch block, which writes the message
                // into the field.
                var data = System.IO.File.ReadAllBytes(XUtil.GetAttributeValue(eAttachment, "FilePath"));
                var att = objectContext.GetObjectFromTable<RawAttachment>(XUtil.GetAttributeValue(eAttachment, "AttachmentUid", Guid.Empty), ObjectContext.LoadRules.LoadCore);
                inkImage = att == null ? null : att.InkImage;
                return data;
            }


            if (XUtil.GetAttributeValue(eAttachment, "GraphicNoteUid", Guid.Empty) != Guid.Empty)
            {
                var ln = objectContext.GetObjectFromTable<ListGraphicNote>(XUtil.GetAttributeValue(eAttachment, "GraphicNoteUid", Guid.Empty), ObjectContext.LoadRules.LoadCore);
                var att = objectContext.GetObjectFromTable<RawAttachment>(XUtil.GetAttributeValue(eAttachment, "AttachmentUid", Guid.Empty), ObjectContext.LoadRules.LoadCore);
                inkImage = att == null ? null : att.InkImage;
                if (ln != null)
                {
                    return ln.AttachmentContent;
                }
                else
                {
                    return null;
                }

            }
            else
            {
                var att = objectContext.GetObjectFromTable<RawAttachment>(XUtil.GetAttributeValue(eAttachment, "AttachmentUid", Guid.Empty), ObjectContext.LoadRules.LoadCore);
                inkImage = att == null ? null : att.InkImage;
                if (att != null)
                {
                    return att.AttachmentContent;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Any exception, including null data or bytes that are not a decodable image, is caught,
        /// and the field text is replaced with the file name and the exception message.
        /// </summary>
        protected void ProcessImageAttachment(TemplateInterpreter.UIParameters uiParameters, ObjectContext objectContext, ITextControl textControl, HeaderFooterCollection hfs, TXTextControlUtil.FieldInfo field, XElement eAttachment, ref bool firstImage)
        {
            try
            {
                if (trace.IsTraceInformationEnabled)
                {
                    TXTextControlUtil.SaveCommonStorage(textControl, "Debug\\Before Image " + XUtil.GetAttributeValue(eAttachment, "FileName"), BinaryStreamType.InternalFormat);
                }

                byte[] inkImage;

                using (MemoryStream ms = new MemoryStream(GetAttachmentData(objectContext, eAttachment, out inkImage)))
                {

                    // An image that is not already a Bitmap is copied into a new Bitmap, so its
                    // frames can be selected and ink drawn onto it.
                    using (System.Drawing.Image srcImage = System.Drawing.Image.FromStream(ms))
                    using (Bitmap bmp = srcImage as Bitmap ?? new Bitmap(srcImage))
                    {
                        int frameCount = bmp.GetFrameCount(FrameDimension.Page);
                        // Ink is merged only into single-frame images, and before any frame is
                        // saved, so the strokes appear in the JPEG output.
                        if (frameCount == 1 && inkImage != null && inkImage.Length > 0)
                        {
                            MergeImageInk(uiParameters, bmp, inkImage);
                        }
                        // Each page frame becomes its own JPEG image. For example, a three-page
                        // TIFF adds three images, and only the first image of the whole run is
                        // placed at the field.
                        for (int frame = 0; frame < frameCount; frame++)
                        {
                            bmp.SelectActiveFrame(FrameDimension.Page, frame);
                            using (MemoryStream ms2 = new MemoryStream())
                            {
                                bmp.Save(ms2, ImageFormat.Jpeg);
                                // The pixel size is converted to twips using the bitmap's own
                                // resolution, which matches the twip page unit set in MapToField.
                                Size imgSize = TXTextControlUtil.PixelToTwips(bmp.Size, new SizeF(bmp.HorizontalResolution, bmp.VerticalResolution));
                                Image txtimg = new Image(ms2);
                                AddImage(textControl, hfs, field, txtimg, imgSize, firstImage);
                                // Cleared after the first insert, so every later frame or
                                // attachment is placed below the header instead of at the field.
                                firstImage = false;
                                if (trace.IsTraceInformationEnabled)
                                {
                                    // These trace-only dumps go to common storage and do not
                                    // change the document.
                                    using (FileStream fs = CommonStorageLib.CreateFile("Debug\\Image " + XUtil.GetAttributeValue(eAttachment, "FileName") + " " + frame + ".jpg"))
                                    {
                                        ms2.Position = 0;
                                        fs.Write(ms2.GetBuffer(), 0, (int)ms2.Length);
                                        fs.Close();
                                    }
                                }
                                if (trace.IsTraceInformationEnabled)
                                {
                                    TXTextControlUtil.SaveCommonStorage(textControl, "Debug\\After Image " + XUtil.GetAttributeValue(eAttachment, "FileName"), BinaryStreamType.InternalFormat);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                textControl.Selection = new Selection(field.Start, field.Length);
                field.Text = string.Format("The attachment {0} could not be loaded becasuse {1}", XUtil.GetAttributeValue(eAttachment, "FileName"), e.Message);
            }
        }

        /// <summary>
        /// When xDPI is positive, the strokes are scaled by 96 divided by xDPI; otherwise they are
        /// drawn at scale 1. Drawing goes straight onto the passed bitmap, which changes it in
        /// place.
        /// </summary>
        protected void MergeImageInk(TemplateInterpreter.UIParameters uiParameters, Bitmap bmp, byte[] inkImage)
        {
            using (Microsoft.Ink.Ink ink = new Microsoft.Ink.Ink())
            {
                ink.Load(inkImage);
                float dpiAdjust = 1.0f;
                if (uiParameters.xDPI > 0)
                {
                    dpiAdjust = (96 / uiParameters.xDPI) * dpiAdjust;
                }
                Microsoft.Ink.Renderer r = new Microsoft.Ink.Renderer();
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    r.Scale(dpiAdjust, dpiAdjust);
                    r.Draw(g, ink.Strokes);
                }
            }
        }

        /// <summary>
        /// Loads the attachment into a cloned text control, saves that clone in internal format,
        /// and loads the result into the main document just after the field. Any failure is caught
        /// and replaces the field text with an error message.
        /// </summary>
        protected void ProcessDocumentAttachment(ObjectContext objectContext, ITextControl textControl, HeaderFooterCollection hfs, TXTextControlUtil.FieldInfo field, XElement eAttachment, bool binary, int streamType, ref bool firstImage)
        {
            try
            {
                byte[] inkImage;
                byte[] data = GetAttachmentData(objectContext, eAttachment, out inkImage);

                using (ITextControl textControlAttach = textControl.Clone())
                {
                    // The clone is created first. When it is not a server control, it copies the
                    // original's size and view mode and stays hidden, so nothing appears on
                    // screen.
                    textControlAttach.Create();
                    if (!textControlAttach.IsServerTextControl)
                    {
                        textControlAttach.Size = textControl.Size;
                        textControlAttach.ViewMode = textControl.ViewMode;
                        textControlAttach.Visible = false;
                    }

                    textControlAttach.PageUnit = TXTextControl.MeasuringUnit.Twip;
                    textControlAttach.Append(" ", TXTextControl.StringStreamType.PlainText);
                    if (binary)
                    {
                        textControlAttach.Load(data, (BinaryStreamType)streamType);
                    }
                    else
                    {
                        textControlAttach.Load(Encoding.UTF8.GetString(data), (StringStreamType)streamType);
                    }
                    // If the loaded document contains any image, firstImage is cleared, so a later
                    // image attachment goes below the header. Processing the first image also
                    // moves the main control's input position to just before the field.
                    foreach (TXTextControl.Image img in textControlAttach.Images)
                    {
                        Point imgPosition;
                        if (firstImage)
                        {
                            textControl.InputPosition = new InputPosition(field.Start - 1);
                            Line line = textControl.Lines[textControl.InputPosition.Line];
                            imgPosition = new Point(textControl.InputPosition.Location.X + line.TextBounds.Width - ((textControl.InputPosition.Page - 1) * textControl.PageSize.Width),
                                                    textControl.InputPosition.Location.Y + line.TextBounds.Height - ((textControl.InputPosition.Page - 1) * textControl.PageSize.Height));
                        }
                        else
                        {
                            imgPosition = new Point(0, GetHeaderHeight(hfs));
                        }


                        firstImage = false;
                    }
                    if (trace.IsTraceInformationEnabled)
                    {
                        TXTextControlUtil.SaveCommonStorage(textControlAttach, "Debug\\Attachment " + XUtil.GetAttributeValue(eAttachment, "FileName"), BinaryStreamType.InternalFormat);
                        TXTextControlUtil.SaveCommonStorage(textControlAttach, "Debug\\Attachment " + XUtil.GetAttributeValue(eAttachment, "FileName"), BinaryStreamType.AdobePDF);
                        TXTextControlUtil.SaveCommonStorage(textControl, "Debug\\Before " + XUtil.GetAttributeValue(eAttachment, "FileName"), BinaryStreamType.InternalFormat);
                    }

                    // Overwrites data with the clone's content in internal format; that is what
                    // gets inserted into the main document.
                    textControlAttach.Save(out data, BinaryStreamType.InternalFormat);

                    // The field text is emptied first. The selection is then set to zero length,
                    // one position past the field's end, and the saved content is loaded there.
                    field.Text = string.Empty;
                    textControl.Selection = new Selection(field.Start + field.Length + 1, 0);
                    textControl.Selection.Load(data, BinaryStreamType.InternalFormat);
                    TXTextControlUtil.SaveCommonStorage(textControl, "Debug\\After " + XUtil.GetAttributeValue(eAttachment, "FileName"), BinaryStreamType.InternalFormat);
                }
            }
            catch (Exception e)
            {
                textControl.Selection = new Selection(field.Start, field.Length);
                field.Text = string.Format("The attachment {0} could not be loaded becasuse {1}", XUtil.GetAttributeValue(eAttachment, "FileName"), e.Message);
            }

        }

        /// <summary>
        /// The first image replaces the field text. Its position is the input position at the field
        /// start minus all whole preceding pages, which keeps the coordinates page-relative; for
        /// example, on page 3 two page heights are subtracted from Y. Later images start at the
        /// left edge, below the first-page header.
        /// </summary>
        protected void AddImage(ITextControl textControl, HeaderFooterCollection hfs, TXTextControlUtil.FieldInfo field, Image txtimg, Size size, bool firstImage)
        {
            Point pt;
            if (firstImage)
            {
                textControl.InputPosition = new InputPosition(field.Start);
                pt = firstImage ? new Point((int)(textControl.InputPosition.Location.X - ((textControl.InputPosition.Page - 1) * textControl.PageSize.Width)), (int)(textControl.InputPosition.Location.Y - ((textControl.InputPosition.Page - 1) * textControl.PageSize.Height))) : new Point(0, 0);
                textControl.Selection = new Selection(field.Start, field.Length);
                field.Text = string.Empty;
            }
            else
            {
                pt = new Point(0, GetHeaderHeight(hfs));
            }

            // The same percentage is applied to both axes, so the aspect ratio is kept. The image
            // is inserted at the selection start with the mode that adjusts the page count.
            int percent = ScaleImage(textControl, hfs, pt, size, firstImage);
            txtimg.VerticalScaling = txtimg.HorizontalScaling = percent;
            textControl.Images.Add(txtimg, HorizontalAlignment.Left, textControl.Selection.Start, ImageInsertionMode.ImageInsertModeAdjustPageCount);
        }

        /// <summary>
        /// Returns the bottom of the header line at index Lines.Count plus the header's distance,
        /// or 0 when the document has no first-page header.
        /// </summary>
        private int GetHeaderHeight(HeaderFooterCollection hfs)
        {
            HeaderFooter headerFooter = hfs.GetItem(HeaderFooterType.HeaderOnFirstPage);

            int headerHeight = (headerFooter == null ? 0 : (headerFooter.Lines[headerFooter.Lines.Count]).TextBounds.Y +
                headerFooter.Lines[headerFooter.Lines.Count].TextBounds.Height + headerFooter.Distance);
            return headerHeight;
        }

        /// <summary>
        /// Returns the largest scale that fits from the location to the page's right edge and to
        /// its bottom less the first-page footer, capped at 100 so images are never enlarged.
        /// Example: page width 12240 twips, X 1440 and image width 21600 give
        /// (12240-1440)/21600*100 = 50, unless the height limit is smaller.
        /// </summary>
        private int ScaleImage(ITextControl textControl, HeaderFooterCollection hfs, Point location, System.Drawing.Size size, bool firstImage)
        {
            HeaderFooter footer = hfs.GetItem(HeaderFooterType.FooterOnFirstPage);

            int footerHeight = (footer == null ? 0 : (footer).Lines[footer.Lines.Count].TextBounds.Y +
                footer.Lines[footer.Lines.Count].TextBounds.Height + footer.Distance);
            int maxWidthPercent = (int)(((double)textControl.PageSize.Width - location.X) / size.Width * 100);

            int maxHeightPercent = (int)(((double)textControl.PageSize.Height - location.Y - footerHeight) / size.Height * 100);
            int percent = Math.Min(Math.Min(maxWidthPercent, maxHeightPercent), 100);
            return percent;
        }
    }
}
