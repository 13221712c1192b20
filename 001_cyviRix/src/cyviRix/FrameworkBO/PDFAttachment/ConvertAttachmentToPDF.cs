/*
 * Converts attachment bytes to PDF with TX Text Control's ServerTextControl, choosing a route by
 * extension. Word, RTF and text files are loaded as documents. TIFFs are split into frames, and
 * each frame is placed on its own page sized to it. DICOM data is turned into JPEG and then
 * follows the image route, which scales the picture to the page width. ConvertAttachment
 * dispatches to these routes, returns a new DTO holding only the PDF bytes and ".pdf", and saves
 * the supplied context.
 */
using AppService.Core.Models.Attachments;
using FrameworkBO.MobileLogging;
using cyviRix.FrameworkBO.Util.ClincalDocument;
using log4net;
using Neo.Core;
using Neo.Core.Qualifiers;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using TXTextControl;
using TXTextControl.DocumentServer;
using Image = System.Drawing.Image;

namespace cyviRix.FrameworkBO.PDFAttachment
{
    public class ConvertAttachmentToPDF
    {
        private readonly IMobileLog _logger = MobileLogger.Current;

        public AttachmentContentsDto ConvertAttachment(AttachmentContentsDto attachmentContentsDto,
            ObjectContext objectContext, string attachmentId)
        {
            AttachmentContentsDto convertedAttachment = new AttachmentContentsDto();

            string extension = attachmentContentsDto.Extension;
            string filename = attachmentContentsDto.FileName;
            byte[] attachmentByteArray = attachmentContentsDto.Data;
            
            byte[] pdfConverted = null;
            // Matching is exact and case-sensitive without a leading dot. For example, "docx" is
            // accepted here, while ".docx" or "DOCX" falls through to the exception.
            if (extension == "doc" || extension == "docx" || extension == "rtf" || extension == "txt")
            {
                pdfConverted = ConvertTextToPDF(attachmentByteArray, filename, extension);
            }
            else if (extension.Contains("tif"))
            {
                // Contains accepts "tif", "tiff" and dotted forms; TIFF pages start in the
                // document's first section because startAtNewPage is false.
                pdfConverted = ConvertTiffToPDF(attachmentByteArray, filename, false);
            }
            else if (extension.Contains("dcm"))
            {
                pdfConverted = ConvertDCMToPDF(attachmentByteArray, filename);
            }
            else if (imageExtensions.Contains(extension))
            {
                pdfConverted = ConvertImageToPDF(attachmentByteArray, filename);
            }
            else
            {
                // Any other extension stops here, before the context is saved.
                throw new Exception("File extension could not be converted to PDF " );
            }

            // Only Data and Extension are set; FileName and other fields of the returned DTO keep
            // their defaults.
            convertedAttachment.Data = pdfConverted;
            convertedAttachment.Extension = ".pdf";
            
            // Reached only after a successful conversion, so a thrown conversion leaves pending
            // context changes unsaved.
            objectContext.SaveChanges(true, 30, null, null);

            return convertedAttachment;
        }

        /// <summary>
        /// Exact, lowercase, dot-less names sent to ConvertImageToPDF.
        /// </summary>
        readonly string[] imageExtensions = new string[] { "jpg", "jpeg", "png", "gif", "bmp" };

        public byte[] ConvertImageToPDF(byte[] attachmentByteArray, string filename)
        {
            var image = ConvertByteArrayToImage(attachmentByteArray);                       

            TXTextControl.BinaryStreamType extension = BinaryStreamType.AdobePDF;
            using (TXTextControl.ServerTextControl tx = new TXTextControl.ServerTextControl())
            {
                tx.Create();
                // Zero margins make the page width used for scaling below the full width of the
                // page.
                tx.Sections[1].Format.PageMargins = new PageMargins(0, 0, 0, 0);
                tx.PageUnit = MeasuringUnit.Pixel;
                TXTextControl.Image img = new TXTextControl.Image(image);
                img.FileName = filename;
                tx.Images.Add(img, -1);
                
                // For example, a page 800 units wide and an image 1600 wide give pctg 0.5, so both
                // scalings become 50 and the aspect ratio is kept.
                float pctg = ((float)tx.Sections[1].Format.PageSize.Width / img.Size.Width);
                img.HorizontalScaling = (int)(pctg * 100);
                img.VerticalScaling = (int)(pctg * 100);
                tx.Save(out byte[] pdfArray, extension);
                return pdfArray;
            }
        }      

        public byte[] ConvertTextToPDF(byte[] attachmentByteArray, string filename, string extension)
        {
            using (ServerTextControl tx = new ServerTextControl())
            {
                tx.Create();
                // The four branches cover the extensions that ConvertAttachment sends here.
                if(extension == "docx")
                {
                    tx.Load(attachmentByteArray, BinaryStreamType.WordprocessingML);
                }
                else if(extension == "doc")
                {
                    tx.Load(attachmentByteArray, BinaryStreamType.MSWord);
                }
                else if (extension == "txt")
                {
                    // Text and RTF bytes are decoded as UTF-8 and loaded as strings, while Word
                    // formats load straight from bytes.
                    string attachmentString = Encoding.UTF8.GetString(attachmentByteArray, 0, attachmentByteArray.Length);
                    tx.Load(attachmentString, StringStreamType.PlainText);
                }
                else if (extension == "rtf")
                {
                    string attachmentString = Encoding.UTF8.GetString(attachmentByteArray, 0, attachmentByteArray.Length);
                    tx.Load(attachmentString, StringStreamType.RichTextFormat);
                }
                tx.Save(out byte[] pdf, BinaryStreamType.AdobePDF);
                return pdf;
            }
        }

        public byte[] ConvertDCMToPDF(byte[] attachmentByteArray, string filename)
        {
            byte[] imgArray; 

            // DicomToJpeg takes and returns base64 text, so the bytes are encoded here and the
            // JPEG is decoded back before the image route.
            string attachmentBase64String = Convert.ToBase64String(attachmentByteArray); //ONLY HERE IN THE METHOD, NOT PASSED AS PARAM            

            var jpeg = DocumentConversionUtil.DicomToJpeg(attachmentBase64String);
            imgArray = Convert.FromBase64String(jpeg);

            return ConvertImageToPDF(imgArray, filename);
        }

        public Image ConvertByteArrayToImage(byte[] imageArray)
        {
            // The stream stays open because GDI+ needs it for as long as the Image from FromStream
            // is in use.
            var ms = new MemoryStream(imageArray);
            var image = System.Drawing.Image.FromStream(ms);
            return image;
        }


        protected List<Image> SplitMultipageTIFF(byte[] attachmentByteArray) 
        {
            List<Image> images = new List<Image>();
            Image image = ConvertByteArrayToImage(attachmentByteArray);

            Bitmap bitmap = (Bitmap)image;
            // A single-page TIFF gives 1, so one image is returned.
            int numberOfPages = bitmap.GetFrameCount(FrameDimension.Page);

            for (int i = 0; i < numberOfPages; i++)
            {
                // Selecting a frame and saving re-encodes just that page as its own TIFF, which is
                // then loaded as a separate Image.
                bitmap.SelectActiveFrame(FrameDimension.Page, i);
                var memoryStream = new MemoryStream();
                bitmap.Save(memoryStream, ImageFormat.Tiff);
                images.Add(Image.FromStream(memoryStream));
            }

            return images;
        }

        /// <summary>
        /// Each TIFF page is placed at the origin, and the current section's margins and size are
        /// set to match that page. startAtNewPage adds a section break before the first page, and
        /// every later page starts after its own section break.
        /// </summary>
        protected byte[] ConvertTiffToPDF(byte[] attachmentByteArray, string filename, bool startAtNewPage)
        {

            TXTextControl.BinaryStreamType extension = BinaryStreamType.AdobePDF;
            byte[] pdfArray;

            // Stays false until the first image is placed, so the first page uses the existing
            // section unless startAtNewPage asks for a break.
            bool initial = false;
            List<Image> imageArray = SplitMultipageTIFF(attachmentByteArray);

            using (ServerTextControl tx = new ServerTextControl())
            {
                tx.Create();
                tx.PageUnit = MeasuringUnit.Pixel;

                foreach (var image in imageArray)
                {
                    try
                    {
                        TXTextControl.Image img = new TXTextControl.Image(image);
                        if (initial || startAtNewPage)
                        {
                            tx.Sections.Add(SectionBreakKind.BeginAtNewPage);
                        }
                        initial = true;
                        // Anchored at the page origin on the current input page, so with zero
                        // margins the picture fills the page from its corner.
                        tx.Images.Add(img, tx.InputPosition.Page, new Point(0, 0), ImageInsertionMode.MoveWithText);
                        tx.Sections.GetItem().Format.PageMargins = new PageMargins(0, 0, 0, 0);
                        // The page takes the frame's exact size, so no scaling is applied.
                        tx.Sections.GetItem().Format.PageSize = new PageSize(img.Size.Width, img.Size.Height);
                  
                    }
                    finally
                    {
                        // Each split frame is disposed even when inserting it throws.
                        image?.Dispose();
                    }
                }
                tx.Save(out pdfArray, extension);
            }
            return pdfArray;
        }
    }
}
