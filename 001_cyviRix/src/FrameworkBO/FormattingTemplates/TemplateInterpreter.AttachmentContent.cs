using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using ApplicationServer.Interfaces;
using Leadtools;
using Leadtools.Codecs;
using Leadtools.ImageProcessing;
using Neo.Core;
using cyviRix.ApplicationServer.Images;
using cyviRix.Framework;
using cyviRix.Framework.Util;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using TXTextControl;
using Image = System.Drawing.Image;

namespace FrameworkBO.FormattingTemplates {
    /// <summary>
    /// This class walks though the XML creating fields and adding their default values or (if provided) updating them with
    /// their values.  The XML is walked using LinQ and the node names base upon its tpType (Template Type) is selected.
    /// </summary>
    public partial class TemplateInterpreter {
        /// <summary>
        /// Inserts Wrapping text for a field
        /// </summary>
        /// <returns></returns>
        private bool InsertBorderTextInSelection(BorderTextType borderTextType, TXTextControlUtil.FieldInfo fi, Selection selection) {
            // if the leading text is null, exit
            string leadingText = XUtil.GetAttributeValue(fi.Parameters, borderTextType + "Text");
            // Returns false and leaves the selection untouched when no text is configured for this
            // border type.
            if (string.IsNullOrEmpty(leadingText)) {
                return false;
            }

            // get the formatting
            string font = XUtil.GetAttributeValue(fi.Parameters, borderTextType + "FontName");
            // A missing or zero size leaves the font size as it is. A size in points is stored
            // multiplied by 20, so 10 becomes 200.
            int fontSize = (int)XUtil.GetAttributeValue(fi.Parameters, borderTextType + "FontSize", 0.0d);
            selection.Bold = XUtil.GetAttributeValue(fi.Parameters, borderTextType + "FontBold", false);
            selection.Italic = XUtil.GetAttributeValue(fi.Parameters, borderTextType + "FontItalic", false);
            if (XUtil.GetAttributeValue(fi.Parameters, borderTextType + "FontUnderline", false)) {
                selection.Underline = FontUnderlineStyle.WordSingle;
            }
            if (!string.IsNullOrEmpty(font)) {
                selection.FontName = font;
            }
            if (fontSize > 0) {
                selection.FontSize = fontSize * 20;
            }

            // process leading text
            if (!string.IsNullOrEmpty(leadingText)) {
                // add a newline to the leading text if required
                if (XUtil.GetAttributeValue(fi.Parameters, "Newline", false)) {
                    // The newline goes before the text when NewlineBeforeLeadingText is set,
                    // otherwise after it.
                    bool newlineBeforeLeadingText = XUtil.GetAttributeValue(fi.Parameters, NewlineBeforeLeadingText, false);
                    selection.Text = XmlLib.Unescape(newlineBeforeLeadingText ? "\n" + leadingText : leadingText + "\n");
                } else {
                    selection.Text = XmlLib.Unescape(leadingText);
                }
            }

            return true;
        }

        /// <summary>
        /// inserts attachment content either by content or file
        /// </summary>
        /// <param name="node"></param>
        /// <param name="field"></param>
        /// <param name="textControl"></param>
        private void InsertAttachmentContent(XElement node, TextField field, ITextControl textControl) {
            // Attachments are handled in reverse order because each one is inserted at the end of
            // the field, in front of anything inserted before it. Working backwards leaves the
            // final order in the document matching the order in the XML.
            List<XElement> children = node.Elements("Attachment").Reverse().ToList();

            children.ForEach(x => InsertIndividualAttachmentContent(x, field, textControl));
        }

        /// <summary>
        /// inserts attachment content either by content or file
        /// </summary>
        /// <param name="node"></param>
        /// <param name="field"></param>
        /// <param name="textControl"></param>
        private void InsertIndividualAttachmentContent(XElement node, TextField field, ITextControl textControl) {
            // Elements with no AttachmentUid, or an empty one, are skipped and the field is left
            // as it is.
            Guid attachmentUid = XUtil.GetAttributeValue(node, "AttachmentUid", Guid.Empty);
            if (attachmentUid == Guid.Empty) {
                return;
            }
            var filesSource = ServerCustomChartPrintDtos.Files.GetFile(files, attachmentUid);

            // When the field still shows its "[[" placeholder, the note replaces it. Otherwise the
            // note is appended after " / ".
            if (tpParameters.attachmentContentOutputToFile) {
                if (field.Text.StartsWith("[[")) {
                    field.Text = filesSource == null ? "The file was not found to be output" : "The file has been output to the Attachment directory as " + filesSource.FileName;
                } else {
                    field.Text += filesSource == null ? " / The file was not found to be output" : (" / The file has been output to the Attachment directory as " + filesSource.FileName);
                }
            }

            // With embedding off, a leftover placeholder is blanked and nothing is inserted.
            if (!tpParameters.attachmentContentEmbed) {
                if (field.Text.StartsWith("[[")) {
                    field.Text = "";
                }  // if field has text
                return;
            }  // if not embed or export

            AttachmentFactory attachmentFactory = new AttachmentFactory(localContext);
            RawAttachmentFactory rawAttachmentFactory = new RawAttachmentFactory(localContext);
            ListGraphicNoteFactory lgnFactory = new ListGraphicNoteFactory(this.localContext);

            // This collapses the selection to the point just after the field, so each
            // Selection.Load below inserts content there instead of replacing the field text.
            textControl.Select(field.Start + field.Length, 0);

            Attachment attachment = attachmentFactory.FindObject(attachmentUid);

            // Pull out raw if it isn't too big
            RawAttachment raw = null;
            // Raw bytes are fetched only below maxTifAttachmentAllowed. A missing attachment
            // counts as size zero.
            int size = attachment != null ? attachment.AttachmentContentSize : 0;
            if (attachment != null && size < maxTifAttachmentAllowed) {
                raw = rawAttachmentFactory.FindObject(attachmentUid);
            }

            // Pull out a list graphic note if there is one.
            ListGraphicNote lgn = null;
            if (attachment != null) {
                if (attachment.GraphicNoteUid != Guid.Empty) {
                    lgn = lgnFactory.FindObject(attachment.GraphicNoteUid);
                }
            }

            // The return happens after the lookups; a missing record leaves the field text
            // unchanged.
            if (attachment == null) {
                return;
            }

            // Sometimes only the thumbnail content type is set
            string attachmentType = RationalizeContentType(attachment.AttachmentContentType, attachment.ThumbnailAttachmentContentType, size);

            // See if we can even display this here - if it isn't in our printable list just add an error on the screen.
            if (attachment.FilePath != null) {
                // A file-path attachment without stored bytes cannot be embedded, so the field
                // shows the path to print from instead.
                if (raw == null || raw.AttachmentContent == null) {
                    StringBuilder s = new StringBuilder();
                    s.Append("This attachment cannot be rendered, but must be printed from the original file:  ");
                    s.Append(attachment.FilePath);
                    SetFieldText(textControl, field, s.ToString());
                    return;
                }
            }
            // A zero size is accepted only when ink notes exist, because the notes can be drawn
            // without the image.
            if (size < 1 && lgn == null) {
                field.Text = "Attachment has no size.";
                return;
            }
            if (raw == null && size > maxTifAttachmentAllowed) {
                StringBuilder s = new StringBuilder();
                s.Append("File size of ");
                s.Append((size.ToString() + " is too large to include in this document."));
                SetFieldText(textControl, field, s.ToString());
                return;
            }

            // See if this is a printable image of either directed that ink be drawn, or we have a list graphic note.  We keep it in an if - because it might
            // just return false and cause the logic not to work.
            if (PrintableImage(attachmentType, lgn, size)) {
                if (lgn == null) {
                    // A TIF without ink goes through the temporary-file path, which re-encodes it
                    // through LEADTOOLS. Any returned error text replaces the field.
                    if (attachmentType.StartsWith("tif", StringComparison.OrdinalIgnoreCase)) {
                        String error = CreateTifImageFromFile(attachment, raw, textControl, attachmentType, localContext);
                        if (error.Length > 0)
                            SetFieldText(textControl, field, error);
                        return;
                    }

                    // Images above maxAttachmentAllowed are loaded from a temporary file rather
                    // than as in-memory RTF.
                    if (size > maxAttachmentAllowed) {
                        String error = CreateImageFromFile(attachment, raw, textControl, attachmentType, localContext);
                        if (error.Length > 0)
                            SetFieldText(textControl, field, error);
                        return;
                    } else if (string.Compare(attachmentType, "tif", true) == 0) {
                        try {
                            List<Image> images = new List<Image>();
                            using (MemoryStream stream = new MemoryStream(raw.AttachmentContent)) {
                                using (Bitmap bitmap = (Bitmap)Bitmap.FromStream(stream)) {
                                    int count = bitmap.GetFrameCount(System.Drawing.Imaging.FrameDimension.Page);
                                    for (var i = 0; i < count; i++) {
                                        bitmap.SelectActiveFrame(System.Drawing.Imaging.FrameDimension.Page, i);
                                    }
                                }
                            }
                        } catch (Exception e) {
                            textControl.Clear();
                            field.Text = "Unable to include this document.  Failure: " + e.Message;
                        }
                        return;
                    } else {
                        // First we need to merge attachment and ink (the list graphic notes) and then convert that image to a form we can load.
                        using (Image mergedImage = CombineImageAndInk(raw, lgn, null)) {
                            if (mergedImage != null) {
                                try {
                                    // The merged image is wrapped in RTF so it can be loaded into
                                    // the current selection.
                                    string rtf = ImageToRTFString(mergedImage);
                                    textControl.Selection.Load(rtf, StringStreamType.RichTextFormat);
                                    return;
                                } catch (Exception e) {
                                    // On failure the control is cleared and the reason is shown in
                                    // the field.
                                    textControl.Clear();
                                    field.Text = "Unable to include this document.  Failure: " + e.Message;
                                    return;
                                }
                            } else {
                                field.Text = @"Unable to render this attachment within a document.";
                                return;
                            }
                        }
                    }
                } else {
                    // We need to merge the attachment and ink (the list graphic notes) and then convert that image to a form we can load.
                    using (Image mergedImage = CombineImageAndInk(raw, lgn, null)) {
                        if (mergedImage != null) {
                            string rtf = ImageToRTFString(mergedImage);
                            textControl.Selection.Load(rtf, StringStreamType.RichTextFormat);
                            return;
                        } else {
                            field.Text = @"Unable to render this attachment within a document.";
                            return;
                        }
                    }
                }
            } else if (LoadableFile(attachmentType)) { // If this particular file type is a format we can display.  Yay!
                                                       // Load the file into a local text control that we can use to save off or pass to the template
                string documentContents = null;
                using (ITextControl localControl = (ITextControl)Activator.CreateInstance(textControl.GetType())) {
                    try {
                        if (PDFFile(attachmentType) && size < this.maxPDFAttachmentAllowed) {
                            // Create the instance of the Text Control to parse the PDF into - Check this class to see whether or not the instance is a server only instance
                            localControl.Create();
                            // Size, view mode and visibility are copied only for a windowed
                            // control; a server control is left as created.
                            if (!localControl.IsServerTextControl) {
                                localControl.Size = textControl.Size;
                                localControl.ViewMode = textControl.ViewMode;
                                localControl.Visible = false;
                            }

                            // Copy in the margins from the top text control to the embedded one we're making - 
                            TXTextControlUtil.CopyPageMargins(textControl, localControl);

                            // Consent-form attachments take their PDF bytes from the consent data,
                            // not from the raw content.
                            if (attachment.ConsentFormUid != Guid.Empty) {
                                this.AddPdfImagesToTextControl(localControl, field, attachment.GetConsentAttachmentData);
                            } else {
                                this.AddPdfImagesToTextControl(localControl, field, raw.AttachmentContent);
                            }

                            if (tpParameters.attachmentContentOutputToFile) //two strings in this case, want a line break between them
                            {
                                field.Text = filesSource == null ? "The file was not found to be output" : "The file has been output to the Attachment directory as " + filesSource.FileName;
                            }

                            // This reads the character three positions before the field start,
                            // clamped at zero. For example, a field starting at position 2 reads
                            // position 0.
                            int fieldStartPos = (field.Start - 3 < 0) ? 0 : field.Start - 3;
                            textControl.Select(fieldStartPos, 1); //Get a char behind the field
                            string characterBehindField = textControl.Selection.Text; //and check if it is a space or line break character
                            textControl.Selection = new Selection(field.Start + field.Length + 1, 0);
                            // A form feed goes in front of the rendered PDF pages unless a line or
                            // page break already comes before the field, so the pages start on a
                            // fresh page.
                            if (characterBehindField != "\r\n" && characterBehindField != "\n" && characterBehindField != "\f") {
                                textControl.Selection.Text = "\f";
                            }
                            TXTextControlUtil.AppendTextControlasImage(textControl, localControl, attachment != null ? attachment.FileName : null, this.hfs);
                            return;
                        } else {
                            localControl.Create();
                            if (!localControl.IsServerTextControl) {
                                localControl.Size = textControl.Size;
                                localControl.ViewMode = textControl.ViewMode;
                                localControl.Visible = false;
                            }
                            if (WordFile(attachmentType)) {
                                // Content typed as "doc" is checked for the two-byte "PK" zip
                                // signature that docx packages begin with, so a mislabelled docx
                                // still loads as WordprocessingML. The content needs at least two
                                // bytes, or the indexing throws and the catch below reports it.
                                if (ReallyDocx(raw.AttachmentContent[0], raw.AttachmentContent[1])) {
                                    localControl.Load(raw.AttachmentContent, BinaryStreamType.WordprocessingML);
                                } else {
                                    localControl.Load(raw.AttachmentContent, BinaryStreamType.MSWord);
                                }
                            }
                            else if (WordXMLFile(attachmentType)) {
                                localControl.Load(raw.AttachmentContent, BinaryStreamType.WordprocessingML);
                            }

                            localControl.Save(out documentContents, StringStreamType.RichTextFormat);
                            // Output shorter than 600 characters of RTF is treated as a failed
                            // load, and a message goes in its place.
                            if (documentContents.Length < 600) {
                                field.Text = @"Image load was unsuccessful.  This file must be printed separately.";
                            }
                            else {
                                textControl.Selection.Load(documentContents, StringStreamType.RichTextFormat);
                            }
                            return;
                        }
                    } catch (Exception e) {
                        // Any load, save or indexing exception in this branch ends up as text in
                        // the field instead of propagating.
                        StringBuilder s = new StringBuilder();
                        s.Append("Unable to include this attachment in a document.  Exception: ");
                        s.Append(e.Message);
                        SetFieldText(textControl, field, s.ToString());
                        return;
                    }
                }
            } else if (AppendableFile(attachmentType)) {
                using (ITextControl localControl = (ITextControl)Activator.CreateInstance(textControl.GetType())) {
                    localControl.Create();
                    if (!localControl.IsServerTextControl) {
                        localControl.Size = textControl.Size;
                        localControl.ViewMode = textControl.ViewMode;
                        localControl.Visible = false;
                    }
                    // The leading space here and the trailing one below surround the loaded
                    // content, so the later append does not disturb it.
                    localControl.Append(" ", StringStreamType.PlainText, AppendSettings.None);
                    try {
                        if (attachmentType.StartsWith("htm")) {
                            localControl.Load(System.Text.Encoding.UTF8.GetString(raw.AttachmentContent), StringStreamType.HTMLFormat);
                        } else if (attachmentType.StartsWith("rtf")) {
                            localControl.Load(System.Text.Encoding.UTF8.GetString(raw.AttachmentContent), StringStreamType.RichTextFormat);
                        } else {
                            localControl.Load(System.Text.Encoding.UTF8.GetString(raw.AttachmentContent), StringStreamType.PlainText);
                        }
                    } catch {
                        // If the load fails, a fixed note is appended so the field still receives
                        // something.
                        localControl.Append("Unable to format attachment contents", StringStreamType.PlainText, AppendSettings.None);
                    }
                    localControl.Append(" ", StringStreamType.PlainText, AppendSettings.None); //Need this terminator so it can append a ctrl+l and not mess things up.
                    // With a formatting template the internal format keeps the formatting. Without
                    // one, only the plain text is copied.
                    if (attachment.FormattingTemplateUid != Guid.Empty) {
                        byte[] documentBytes;
                        localControl.Save(out documentBytes, BinaryStreamType.InternalUnicodeFormat);
                        textControl.Selection.Load(documentBytes, BinaryStreamType.InternalUnicodeFormat);
                    } else {
                        string documentString;
                        localControl.Save(out documentString, StringStreamType.PlainText);
                        textControl.Selection.Load(documentString, StringStreamType.PlainText);
                    }
                    return;
                }
            }
            // If this is an image and some error happened along the way.  The only way it can be in this condition is we could never get it into
            // a raster image.  Will take that as meaning something badly screwed up and will just atttempt to render the list graphics note on their
            // own.
            else if (lgn != null) {
                // Raw can be null when the size reached maxTifAttachmentAllowed, so it is fetched
                // here regardless of size.
                if (raw == null) {
                    raw = rawAttachmentFactory.FindObject(attachmentUid);
                }
                using (Image mergedImage = CombineImageAndInk(raw, lgn, null)) {
                    if (mergedImage != null) {
                        string rtf = ImageToRTFString(mergedImage);
                        textControl.Selection.Load(rtf, StringStreamType.RichTextFormat);
                        return;
                    } else {
                        field.Text = @"Unable to render this attachment within a document.";
                        return;
                    }
                }
            } else {
                // If we've gotten to this point - we can't include it for some reason.  Growl about that in the field
                StringBuilder s = new StringBuilder();
                s.Append("This attachment cannot be rendered.  ");
                // This uses the stored content size, while the size check below uses the same
                // value held in size.
                if (attachment.AttachmentContentSize < 1) {
                    s.Append("Attachment has no size.");
                } else if (size > maxAttachmentAllowed || ((attachmentType == "tiff" || attachmentType == "tif") && size > maxTifAttachmentAllowed)) {
                    s.Append("File size of ");
                    s.Append((size.ToString() + " is too large to include in this document."));
                } else if (attachment.AttachmentContentType != null) {
                    s.Append((attachment.AttachmentContentType + " files cannot be printed."));
                }
                SetFieldText(textControl, field, s.ToString());
                return;
            }
        }

        /// <summary>
        /// Pages are added in order at the end of the control. If any page is null or there are no
        /// pages, only a message is written to the field and no image is added.
        /// </summary>
        private void AddPdfImagesToTextControl(ITextControl textControl, TextField field, byte[] pdfBytes) {
            List<Image> images = this.ConvertPdfToImages(pdfBytes, System.Drawing.Imaging.ImageFormat.Png);
            if (images.Any(x => x == null) || !images.Any()) {
                field.Text = "Unable to render this attachment within a document.";
                return;
            }
            try {
                images.ForEach(image => textControl.Images.Add(new TXTextControl.Image(image), -1));
            } catch (Exception e) {
                textControl.Clear();
                field.Text = "Unable to include this document.  Failure: " + e.Message;
            } finally {
                // The source images are disposed whether or not adding them succeeded.
                images.ForEach(x => x?.Dispose());
            }
        }

        /// <summary>
        /// Each page is rendered at 100 dpi from its size in points (72 per inch). A 612 x 792 page
        /// becomes an 850 x 1100 bitmap. Null input returns an empty list, which the caller reports
        /// as a failure.
        /// </summary>
        private List<Image> ConvertPdfToImages(byte[] pdfData, System.Drawing.Imaging.ImageFormat imageFormat) {
            const double defaultDpi = 100.0;
            const double dpiUnitPerInch = 72.0;
            List<Image> images = new List<Image>();

            if (pdfData == null) return images;
            var document = new PDFiumSharp.PdfDocument(pdfData);

            for (int pageIndex = 0; pageIndex < document.Pages.Count; pageIndex++) {
                var page = document.Pages[pageIndex];
                int width = (int)(page.Width * defaultDpi / dpiUnitPerInch);
                int height = (int)(page.Height * defaultDpi / dpiUnitPerInch);

                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height)) {
                    using (MemoryStream stream = new MemoryStream()) {
                        PDFiumSharp.RenderingExtensionsGdiPlus.Render(page, bitmap, PDFiumSharp.Enums.PageOrientations.Normal, PDFiumSharp.Enums.RenderingFlags.Annotations);

                        bitmap.Save(stream, imageFormat);
                        Image image = Image.FromStream(new MemoryStream(stream.ToArray()));
                        images.Add(image);
                    }
                }
            }
            return images;
        }

        /// <summary>
        /// With no content type, ink notes alone count as printable. PNG only counts when it has no
        /// ink. Sizes must be strictly below the relevant limit.
        /// </summary>
        private bool PrintableImage(string attachmentContentType, ListGraphicNote graphic, int attachmentSize) {
            if (attachmentContentType == null && graphic == null) {
                return false;
            }
            if (attachmentContentType == null && graphic != null) {
                return true;
            }
            if (attachmentContentType == "jpg" || attachmentContentType == "jpeg" ||
                 attachmentContentType == "bmp" || attachmentContentType == "gif" || (attachmentContentType == "png" && graphic == null)) {
                if (attachmentSize < maxAttachmentAllowed) {
                    return true;
                }
            } else if (attachmentContentType == "tiff" || attachmentContentType == "tif") {
                if (attachmentSize < maxTifAttachmentAllowed) {
                    return true;
                }
            }
            return false;
        }

        private bool LoadableFile(string attachmentContentType) {
            if (attachmentContentType == null) {
                return false;
            }
            if (attachmentContentType == "doc" || attachmentContentType == "docx" ||
                 attachmentContentType == "pdf") {
                return true;
            }
            return false;
        }

        private bool AppendableFile(string attachmentContentType) {
            if (attachmentContentType == null) {
                return false;
            }
            if (attachmentContentType == "rtf" || attachmentContentType == "txt" || attachmentContentType == "text" ||
                 attachmentContentType == "htm" || attachmentContentType == "html" || attachmentContentType == "xml") {
                return true;
            }
            return false;
        }

        private bool WordFile(string attachmentContentType) {
            if (attachmentContentType == null) {
                return false;
            }
            if (attachmentContentType == "doc") {
                return true;
            }
            return false;
        }

        private bool ReallyDocx(byte one, byte two) {
            if ((one == '\u0050') && (two == '\u004b')) {
                return true;
            }
            return false;
        }

        private bool WordXMLFile(string attachmentContentType) {
            if (attachmentContentType == null) {
                return false;
            }
            if (attachmentContentType == "docx") {
                return true;
            }
            return false;
        }

        private bool TextFile(string attachmentContentType) {
            if (attachmentContentType == null) {
                return false;
            }
            if (attachmentContentType == "txt" || attachmentContentType == "text") {
                return true;
            }
            return false;
        }

        private bool HTMLFile(string attachmentContentType) {
            if (attachmentContentType == null) {
                return false;
            }
            if (attachmentContentType == "htm" || attachmentContentType == "html") {
                return true;
            }
            return false;
        }

        private bool RtfFile(string attachmentContentType) {
            if (attachmentContentType == null) {
                return false;
            }
            if (attachmentContentType == "rtf") {
                return true;
            }
            return false;
        }

        private bool PDFFile(string attachmentContentType) {
            if (attachmentContentType == null) {
                return false;
            }
            if (attachmentContentType == "pdf") {
                return true;
            }
            return false;
        }

        private bool XMLFile(string attachmentContentType) {
            if (attachmentContentType == null) {
                return false;
            }
            if (attachmentContentType == "xml") {
                return true;
            }
            return false;
        }

        /// <summary>
        /// This normalises the type, turning ".JPG" into "jpg". A null type becomes "jpg" only when
        /// the thumbnail type mentions jpeg or jpg and the size is positive. Otherwise it becomes
        /// "unknown", which none of the type checks accept.
        /// </summary>
        private string RationalizeContentType(string attachmentContentType, string thumbnailType, int size) {
            // In the case that the attachment content type isn't filled in - try to infer it
            // from the thumbnail.  This accounts for the image case where Prodmaint didn't
            // upload it correctly.  We pull their thumbnail type set to jpeg in from Prodmaint, and
            // upon opening in the client, it sets the thumbnail type and content type to jpg.
            // Other approaches we could have taken (find a jpg jpeg or whatever with the correct file name)
            // should work as well.
            if (attachmentContentType == null) {
                if (thumbnailType != null) {
                    if (thumbnailType.Contains("jpeg") || thumbnailType.Contains("jpg")) {
                        if (size > 0) {
                            return "jpg";
                        }
                    }
                }
                return "unknown";
            }
            return attachmentContentType.Replace(".", "").ToLower();
        }

        private string CreateImageFromFile(
              Attachment attachment,
              RawAttachment raw,
              ITextControl textControl,
              string attachmentType,
              ObjectContext context) {
            // Creates a local file from the byte array stored in the database so that we can load images that are too big into
            // the TX text control container (these must be loaded via file)  rename this and just don't pull the byte array out
            // of the databse as these are too big anyway.
            string error = "";
            // The bytes are written to a temporary file, linked into the image, and the file is
            // deleted after the image has been added and scaled.
            string filename = CreateAttachmentFilename(attachment);
            FileStream fileStream = CommonStorageLib.CreateFile(filename);
            BinaryWriter writer = new BinaryWriter(fileStream);
            if (writer != null) {
                // For TIF types this is the re-encoded image. If LEADTOOLS cannot read the input,
                // it is a single zero byte.
                byte[] content = CreateUseableArray(raw.AttachmentContent, attachmentType);
                for (int i = 0, l = content.Length; i < l; i++) {
                    writer.Write(content[i]);
                }
                writer.Flush();
                writer.Close();
            }

            // Loads a not too large file from the file system and not have to store it in the database. This saves the image
            // as a temporary file, loads it into the text control and then deletes it.
            var image = new TXTextControl.Image {
                SaveMode = ImageSaveMode.Link,
                FileName = CommonStorageLib.BaseFolder + filename,
                FilterIndex = TranslateToFilterIndex(attachmentType, textControl),
                ExportFilterIndex = 4,
                ExportCompressionQuality = 75,
                ExportMaxResolution = 120
            };
            try {
                textControl.Images.Add(image, -1);
            } catch (Exception e) {
                error = "Unable to include image: " + e.Message;
            }

            // Scale the image so that it fits on the page - if we don't scale the image it in some cases is too
            // big to shove into the text control.
            int scale = ComputeScaling(image.Size, new Size((int)textControl.PageSize.Width, (int)textControl.PageSize.Height), attachmentType);
            image.HorizontalScaling = scale;
            image.VerticalScaling = scale;

            // The linked file is removed here whether or not adding the image succeeded.
            File.Delete(CommonStorageLib.BaseFolder + filename);
            return error;
        }

        /// <summary>
        ///   generates a filename with an extension based on the attachment and timestamp
        /// </summary>
        /// <param name="attachment"></param>
        /// <returns>attachmentFileName</returns>
        private string CreateAttachmentFilename(Attachment attachment) {
            // The name comes from Name, then FileName, then the uid, with invalid file-name
            // characters replaced by '_'. The current millisecond (0 to 999) is appended and TIF
            // types get a ".jpg" extension. For example, "Scan 1" at 345 ms with type ".tif" gives
            // "Scan 1345.jpg".
            StringBuilder s = new StringBuilder();
            char[] invalidChars = Path.GetInvalidFileNameChars();
            string name = null;
            if (attachment.Name != null && attachment.Name.Length > 0) {
                name = attachment.Name;
            } else if (attachment.FileName != null && attachment.FileName.Length > 0) {
                name = attachment.FileName;
            } else {
                name = attachment.AttachmentUid.ToString();
            }

            foreach (char invalidChar in invalidChars) {
                name = name.Replace(invalidChar, '_');
            }

            s.Append(name);
            s.Append(DateTime.Now.Millisecond.ToString());
            if (attachment.AttachmentContentType != null && attachment.AttachmentContentType.Length > 0) {
                if (attachment.AttachmentContentType.ToLower().Contains("tif")) {
                    s.Append(".jpg");
                } else if (attachment.AttachmentContentType.StartsWith("."))
                    s.Append(attachment.AttachmentContentType);
                else
                    s.Append("." + attachment.AttachmentContentType);
            }
            return s.ToString();
        }

        /// <summary>
        /// Things with content types that the documents can load internal to TX don't behave well.  Some of the images we
        /// pull from IFW do not load properly because TX can't translate them properly.  In that case - we push them into Leadtools and create
        /// a new complete image binary stream that will never cause us problems.
        /// </summary>
        /// <param name="content"></param>
        /// <param name="attachmentType"></param>
        /// <returns></returns>
        private byte[] CreateUseableArray(byte[] content, string attachmentType) {
            // Only types starting with "tif" are re-encoded; all others are returned unchanged.
            if (attachmentType.StartsWith("tif")) {
                // initialize pdf image
                if (!prmImageInitialized) {
                    // insert event handler to handle attachment resolutions
                    // example: System.BadImageFormatException: Could not load file or assembly 'Leadtools, Version=18.1.2020.5, Culture=neutral, PublicKeyToken=c352df0a8d1a7e6b' or one of its dependencies.  An attempt was made to load a program with an incorrect format.
                    AppDomain.CurrentDomain.AssemblyResolve += cyviRix.ApplicationServer.Images.PrmImageUtilities.CurrentDomain_AssemblyResolve;
                    rasterCodecs = new RasterCodecs();
                    prmImage = new PrmImage(rasterCodecs);
                    prmImageInitialized = true;
                }

                // attempt to set image
                try {
                    prmImage.SetImage(1, content);
                } catch {
                    return new byte[1] { 0 };
                }

                #region Code copied and mildly altered from PrmImageSaveDialog 'ValidateImage' function 
                // set dfault settings for high quality
                int destXresolution = 120;
                int destYResolution = 120;
                int destBitsPerPixel = 8;
                ImageOutputTypes destOutputType = ImageOutputTypes.AsInput;
                ImageFormats destImageFormat = ImageFormats.AsInput;

                List<byte[]> multipageImageData = null;
                // Formats with native multipage support append every page into one stream. Others
                // overwrite page 1 each time.
                CodecsSavePageMode codecsSavePageMode = PrmImage.SupportsNativeMultiPage(destImageFormat) ? CodecsSavePageMode.Append : CodecsSavePageMode.Overwrite;

                using (MemoryStream memoryStream = new MemoryStream()) {
                    if (!PrmImage.SupportsNativeMultiPage(destImageFormat) && PrmImage.SupportsNativeMultiPage(prmImage.ImageFormat) && prmImage.PageCount > 1) {
                        multipageImageData = new List<byte[]>();
                    }

                    // export all of the pages one by one
                    for (int pageNumber = 1; pageNumber <= prmImage.PageCount; pageNumber++) {
                        using (RasterImage newRasterImage = prmImage.GetRasterImage(pageNumber)) {
                            int newWidth = 0;
                            int newHeight = 0;
                            if (destXresolution != 0 && destXresolution != newRasterImage.XResolution) {
                                // The width scales with the resolution change: a 2550-pixel-wide
                                // page at 300 dpi becomes 120 / 300 * 2550 = 1020 pixels.
                                newWidth = Convert.ToInt32((((double)destXresolution) / ((double)newRasterImage.XResolution)) * newRasterImage.Width);
                                newRasterImage.XResolution = destXresolution;
                                newHeight = newRasterImage.Height;
                            }
                            if (destYResolution != 0 && destYResolution != newRasterImage.YResolution) {
                                newHeight = Convert.ToInt32((((double)destYResolution) / ((double)newRasterImage.YResolution)) * newRasterImage.Height);
                                newRasterImage.YResolution = destYResolution;
                                // When only the vertical resolution changes, the width is kept so
                                // that SizeCommand gets both dimensions.
                                if (newWidth == 0) {
                                    newWidth = newRasterImage.Width;
                                }
                            }
                            if ((newWidth > 0) && (newHeight > 0)) {
                                SizeCommand sizeCommand = new SizeCommand(newWidth, newHeight, RasterSizeFlags.None);
                                sizeCommand.Run(newRasterImage);
                            }

                            if (newRasterImage.GrayscaleMode == RasterGrayscaleMode.None) {
                                // we may use gray pixel format for some options...
                                if (destOutputType == ImageOutputTypes.BitonalByThreshold || destOutputType == ImageOutputTypes.BitonalByMono) {
                                    destBitsPerPixel = 8;

                                    // convert to gray pixel format
                                    GrayscaleCommand grayscaleCommand = new GrayscaleCommand(destBitsPerPixel);
                                    grayscaleCommand.Run(newRasterImage);
                                }
                            }

                            if (destOutputType == ImageOutputTypes.BitonalByMono && newRasterImage.BitsPerPixel != 1) {
                                destBitsPerPixel = 1;
                            }

                            if (destBitsPerPixel != newRasterImage.BitsPerPixel) {
                                ColorResolutionCommand colorResolutionCommand = new ColorResolutionCommand();
                                colorResolutionCommand.BitsPerPixel = destOutputType == ImageOutputTypes.BitonalByMono ? 1 : destBitsPerPixel;

                                if (destOutputType == ImageOutputTypes.BitonalByMono) {
                                    colorResolutionCommand.PaletteFlags = ColorResolutionCommandPaletteFlags.Optimized;
                                }

                                colorResolutionCommand.Run(newRasterImage);
                            }

                            RasterImageFormat leadImageFormat = PrmImage.ConvertImageFormat(destImageFormat);
                            if (codecsSavePageMode == CodecsSavePageMode.Overwrite)
                                memoryStream.SetLength(0);
                            rasterCodecs.Save(newRasterImage, memoryStream, leadImageFormat, newRasterImage.BitsPerPixel, 1, 1, 
                                codecsSavePageMode == CodecsSavePageMode.Overwrite ? 1 : pageNumber, codecsSavePageMode);

                            // add image data to list
                            if (multipageImageData != null) {
                                multipageImageData.Add(memoryStream.ToArray());
                            } else if (codecsSavePageMode == CodecsSavePageMode.Overwrite) {
                                // In overwrite mode each page's bytes replace that page in the
                                // image holder as they are produced.
                                prmImage.SetImage(pageNumber, memoryStream.ToArray());
                            }
                        }
                    }

                    if (multipageImageData != null) {
                        prmImage.SetImage(multipageImageData.ToArray());
                    } else if (codecsSavePageMode == CodecsSavePageMode.Append) {
                        prmImage.SetImage(memoryStream.ToArray());
                    }
                }
                #endregion

                // return a compatible, valid, sanitized tiff
                return prmImage.GetImage(1);
            } else {
                return content;
            }
        }


        /// <summary>
        /// Returns -1 when the type is not an available import filter or has no mapping here.
        /// </summary>
        private int TranslateToFilterIndex(string type, ITextControl textControl) {
            int returnVal = -1;
            if (textControl.Images.ImportFilters.Contains(type)) {
                if (type == "bmp") {
                    returnVal = 1;
                } else if (type == "tif" || type == "tiff") {
                    returnVal = 5;
                } else if (type == "wmf") {
                    returnVal = 3;
                } else if (type == "png") {
                    returnVal = 4;
                } else if (type == "jpg" || type == "jpeg") {
                    returnVal = 5;
                } else if (type == "gif") {
                    returnVal = 6;
                }
            }
            return returnVal;
        }

        /// <summary>
        /// The factors give the image size as a percentage of the page size times 20. For a page
        /// 612 wide (12240) and an image 6120 wide, the width factor is 50.
        /// </summary>
        private int ComputeScaling(Size imageSize, Size pageSize, string attachmentType) {
            double twips_width = (pageSize.Width) * 20d;
            double twips_height = (pageSize.Height) * 20d;
            int w_factor = (int)(((double)imageSize.Width / twips_width) * 100);
            int h_factor = (int)(((double)imageSize.Height / twips_height) * 100);

            // this should be for Tif images 
            if (attachmentType.StartsWith("tif")) {
                //No TX limit on these
                if (imageSize.Width > imageSize.Height) {
                    return (w_factor <= h_factor) ? w_factor : h_factor;

                } else {
                    return (w_factor <= h_factor) ? h_factor : w_factor;
                }
            }

            int scaling;

            // TX image inserts have a maximum size (whether as a file or an actual image stream) of 32,700 x 32,700 pixels.  This is 
            // roughly equidistant from the value Int16.MaxValue which is the maximum positive value of a 16-bit integer.  Apparently,
            // this value is converted to a signed integer in the background and clips at this level if you try and insert something 
            // larger.  The image is 'properly' inserted, but ends up showing up as a 1x1 pixel image on the screen.   If we are too
            // big in either dimension - then shrink us down to fit the page as it would normally.
            if (imageSize.Width < 10000 && imageSize.Height < 10000) {
                // Standard chart - taking highest value and subtracting from 200 to put them on scale between 0 and 200.
                if (imageSize.Width > imageSize.Height) {
                    scaling = (w_factor > h_factor) ? h_factor : w_factor;
                } else {
                    scaling = (w_factor > h_factor) ? w_factor : h_factor;
                }
                // invert - since we really want the largest multiplier only.
                scaling = 200 - scaling;
            } else if ((imageSize.Width >= 10000 && imageSize.Height < 10000) || (imageSize.Height >= 10000 && imageSize.Width < 10000)) {
                // When only one dimension reaches 10000, the factor of that dimension is used
                // directly.
                if (imageSize.Width >= 10000) {
                    scaling = w_factor;
                } else {
                    scaling = h_factor;
                }
            } else {
                // Different from standard template case above, whether landscape or portrait
                if (imageSize.Width > imageSize.Height) {
                    scaling = (w_factor > h_factor) ? h_factor : w_factor;
                } else {
                    scaling = (w_factor > h_factor) ? w_factor : h_factor;
                }
            }
            return scaling;
        }
    }
}
