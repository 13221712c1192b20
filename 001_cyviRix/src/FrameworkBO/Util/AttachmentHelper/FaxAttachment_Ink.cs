/*
 * Builds one fax page image for an attachment on a 715 by 925 white bitmap. The patient's report
 * caption goes at the top, and a printed-on footer and page label go at the bottom. The attachment
 * group's notes go near the foot when present, and the attachment's picture with its ink is fitted
 * into the space between. The constructor loads the attachment and the patient through one object
 * context and renders the page once; FaxImage then returns that bitmap.
 */
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using System;
using System.Drawing;
using Neo.Core;

namespace FrameworkBO.Util.AttachmentHelper
{
    public class FaxAttachment_Ink
    {
        const int leftMargin = 0;
        const int topMargin = 0;
        const int XResolution = 715;
        const int YResolution = 925;
        Attachment attachment;
        private Image faxImage;

        protected string header = "";
        protected string printedBy = "";

        public FaxAttachment_Ink(IDBContext dbContext, Guid attachmentUid, Guid patientUid, string printedBy)
        {
            this.printedBy = printedBy;
            using (var objContext = dbContext.GetObjectContext(GetType().ToString(), true, null))
            {
                AttachmentFactory attachmentFactory = new AttachmentFactory(objContext);
                PatientFactory patientFactory = new PatientFactory(objContext);
                attachment = attachmentFactory.FindObject(attachmentUid);
                Patient patient = patientFactory.FindObject(patientUid);
                header = patient.ReportCaption;

                if (attachment.GraphicNoteUid != Guid.Empty)
                {
                    ListGraphicNoteFactory listGraphicNoteBaseFactory = new ListGraphicNoteFactory(objContext);
                    listGraphicNoteBaseFactory.FindObject(attachment.GraphicNoteUid);
                }
                // Rendering runs inside the context's using block, so anything read through
                // attachment while drawing is read while objContext is still in scope.
                BuildImage();
            }
        }

        protected void BuildImage()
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

                    printedBy = "Printed on " + System.DateTime.Now.ToShortDateString() + " by " + printedBy;
                    g.DrawString(printedBy, regularFont, brush, 0, YResolution - regularFont.Height);

                    StringFormat sf = new StringFormat();
                    sf.Alignment = StringAlignment.Far;
                    // The rectangle runs from x 357 to 715, the page's right edge, so far
                    // alignment puts the page label flush right on the footer row.
                    RectangleF rectF2 = new RectangleF(357, YResolution - regularFont.Height, 358, 50);
                    g.DrawString("Page 1 of 1", regularFont, brush, rectF2, sf);

                    if (attachment.AttachmentGroup != null && !attachment.AttachmentGroup.IsDBNullValue("Notes"))
                    {
                        string notes = attachment.AttachmentGroup.Notes;
                        if (!string.IsNullOrEmpty(notes))
                        {
                            // With a font height of 16, Y = 825 - 24 = 801 and H = 925 - 24 = 901.
                            // NoteHeight is then 901 - 801 + 8 = 108, which the picture area below
                            // loses.
                            int Y = 825 - (int)(regularFont.Height * 1.5f);
                            int H = YResolution - (int)(regularFont.Height * 1.5f);
                            rectF2 = new RectangleF(0, Y, 715, H);
                            g.DrawString(notes, regularFont, brush, rectF2);
                            NoteHeight = H - Y + regularFont.Height / 2;
                        }
                    }

                    CombineImageAndInk imageCombine = new CombineImageAndInk();
                    // Passing the graphics DPI makes the ink scale 96 / DpiX, so at 96 DPI the
                    // strokes are drawn at their stored size.
                    using (Image combinedImage = imageCombine.Combine(attachment, g.DpiX))
                    {
                        int W1 = XResolution;
                        int H1 = YResolution - regularFont.Height * 3 - NoteHeight;
                        int W2 = W1;
                        int H2 = H1;
                        // The picture is first sized to the available height, and if that makes it
                        // wider than the page it is sized to the page width instead. For a 1430 by
                        // 1000 picture and an H1 of 877, height scaling gives a W2 of 1254, which
                        // is over 715. Width scale 0.5 then gives 715 by 500.
                        float widthScale = (float)W1 / (float)combinedImage.Width;
                        float heightScale = (float)H1 / (float)combinedImage.Height;
                        W2 = (int)(combinedImage.Width * heightScale);
                        if (W2 > W1)
                        {
                            H2 = (int)(combinedImage.Height * widthScale);
                            W2 = W1;
                        }
                        // The picture starts one and a half lines below the top, clear of the
                        // header.
                        Rectangle destRect = new Rectangle(0, (int)(regularFont.Height * 1.5f), W2, H2);
                        g.DrawImage(combinedImage, destRect);
                    }
                }

            }
            this.faxImage = faxImage;
        }

        public Image FaxImage
        {
            get
            {
                return faxImage;
            }
        }
    }
}
