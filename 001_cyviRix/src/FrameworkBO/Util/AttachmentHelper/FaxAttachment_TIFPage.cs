/*
 * Turns a multipage image attachment into fax page images, one 715 by 925 bitmap per source page.
 * Each page carries the patient's report caption on top, a printed-on footer, a "Page N of M"
 * label and that page's picture fitted between. The constructor decodes the attachment with
 * LEADTOOLS, then for each page re-encodes that single page into attachmentContext, sets
 * pageOfPageNumber and calls BuildImage. BuildImage reads both fields, so they must be set before
 * each call. FaxImage returns the array, indexed from 0.
 */
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using System;
using System.Drawing;
using Neo.Core;
using Leadtools.WinForms;
using Leadtools.Codecs;
using System.IO;
using cyviRix.ApplicationServer.Images;
using Leadtools;
using Leadtools.Drawing;

namespace FrameworkBO.Util.AttachmentHelper
{
    public class FaxAttachment_TIFPage
    {
        const int leftMargin = 0;
        const int topMargin = 0;
        const int XResolution = 715;
        const int YResolution = 925;
        protected byte[] attachmentContext;

        private Image[] faxImage;

        protected string header = "";
        protected string printedBy = "";
        protected string pageOfPageNumber = "Page 1 of 1";

        public FaxAttachment_TIFPage(IDBContext dbContext, Guid patientUid, string sender, Attachment attachment)
        {
            this.printedBy = sender;
            // The resolve handler is attached only around the LEADTOOLS load. Removing a new
            // delegate for the same static method detaches it, because delegates compare by method
            // and target.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(PrmImageUtilities.CurrentDomain_AssemblyResolve);
            PrmImageUtilities.UnlockLeadTool();
            RasterImageViewer rstView = new RasterImageViewer();
            using (MemoryStream stm = new MemoryStream(attachment.RawAttachment.AttachmentContent))
            {
                using (RasterCodecs codecs = new RasterCodecs())
                {
                    rstView.Image = codecs.Load(stm);
                    var paintProperties = rstView.PaintProperties;
                    paintProperties.RasterOperation = RasterPaintProperties.SourceCopy;
                    paintProperties.PaintDisplayMode = RasterPaintDisplayModeFlags.Resample;
                    rstView.PaintProperties = paintProperties;
                }
            }
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(PrmImageUtilities.CurrentDomain_AssemblyResolve);
            using (var objContext = dbContext.GetObjectContext(GetType().ToString(), true, null))
            {
                AttachmentFactory attachmentFactory = new AttachmentFactory(objContext);
                PatientFactory patientFactory = new PatientFactory(objContext);
                Patient patient = patientFactory.FindObject(patientUid);
                header = patient.ReportCaption;
            }
            // LEADTOOLS pages are numbered from 1, so page i goes into slot i - 1.
            faxImage = new Image[rstView.Image.PageCount];
            for (int i = 1; i <= rstView.Image.PageCount; i++)
            {
                using (RasterCodecs codecs = new RasterCodecs())
                {
                    using (MemoryStream stm = new MemoryStream())
                    {
                        // One-bit images are saved as CCITT Group 3 2D TIFF and deeper ones as LZW
                        // TIFF. Each stream holds only page i at the source bit depth.
                        if (rstView.Image.BitsPerPixel == 1)
                        {
                            codecs.Save(rstView.Image, stm, RasterImageFormat.CcittGroup32Dim, rstView.Image.BitsPerPixel, i, i, 1, CodecsSavePageMode.Replace);
                        }
                        else
                        {
                            codecs.Save(rstView.Image, stm, RasterImageFormat.TifLzw, rstView.Image.BitsPerPixel, i, i, 1, CodecsSavePageMode.Replace);
                        }
                        // Save leaves the stream positioned at its end, so it is rewound before
                        // the bytes are copied out.
                        stm.Position = 0;
                        this.attachmentContext = new byte[stm.Length];
                        stm.Read(attachmentContext, 0, (int)stm.Length);
                        // For example, the second of three pages is labelled "Page 2 of 3".
                        pageOfPageNumber = "Page " + i.ToString() + " of " + rstView.Image.PageCount.ToString();
                        faxImage[i - 1] = BuildImage();
                    }
                }
            }
            // The viewer and its image are released once every page is rendered; each returned
            // bitmap was drawn fresh by BuildImage.
            rstView.Image.Dispose();
            rstView.Dispose();
        }

        protected Image BuildImage()
        {
            Bitmap faxImage = new Bitmap(XResolution, YResolution);
            int NoteHeight = 0;
            using (Graphics g = System.Drawing.Graphics.FromImage(faxImage))
            {

                g.Clear(Color.White);
                using (Font regularFont = new Font("Arial", 14, GraphicsUnit.Pixel))
                {
                    Brush brush = Brushes.Black;
                    g.DrawString(header, regularFont, brush, 0f, 0f);

                    // The footer is built in a local, so printedBy keeps the sender's name for
                    // every page.
                    string footer = "Printed on " + System.DateTime.Now.ToShortDateString() + " by " + printedBy;
                    g.DrawString(footer, regularFont, brush, 0, YResolution - regularFont.Height);

                    StringFormat sf = new StringFormat();
                    sf.Alignment = StringAlignment.Far;
                    RectangleF rectF2 = new RectangleF(357, YResolution - regularFont.Height, 358, 50);
                    g.DrawString(pageOfPageNumber, regularFont, brush, rectF2, sf);

                    CombineImageAndInk imageCombine = new CombineImageAndInk();

                    // The page bytes are decoded afresh on each call, and the stream and decoded
                    // bitmap are disposed after drawing.
                    using (MemoryStream stm = new MemoryStream(attachmentContext))
                    {
                        using (Image combinedImage = new Bitmap(stm))
                        {
                            int W1 = XResolution;
                            // NoteHeight stays 0 here, so the picture area is the page height less
                            // three font heights, e.g. 925 - 48 = 877 with a 16-pixel font height.
                            // The same fit-to-height-then-width rule as the ink page follows.
                            int H1 = YResolution - regularFont.Height * 3 - NoteHeight;
                            int W2 = W1;
                            int H2 = H1;
                            float widthScale = (float)W1 / (float)combinedImage.Width;
                            float heightScale = (float)H1 / (float)combinedImage.Height;
                            W2 = (int)(combinedImage.Width * heightScale);
                            if (W2 > W1)
                            {
                                H2 = (int)(combinedImage.Height * widthScale);
                                W2 = W1;
                            }
                            Rectangle destRect = new Rectangle(0, (int)(regularFont.Height * 1.5f), W2, H2);
                            g.DrawImage(combinedImage, destRect);
                        }
                    }

                }

            }
            return faxImage;
        }

        public Image[] FaxImage
        {
            get
            {
                return faxImage;
            }
        }
    }
}
