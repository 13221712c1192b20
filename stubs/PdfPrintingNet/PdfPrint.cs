// Stand-in for PdfPrintingNet (PdfPrint): prints a PDF on a Windows printer. The document is opened with iTextSharp
// and each page is drawn by the PDFiumSharp stand-in onto the printer's pages through System.Drawing.Printing;
// the answer is the Status of what happened. The licence passed in is taken and has no other effect.
using System;
using System.Drawing;
using System.Drawing.Printing;
using iTextSharp.text.pdf;

namespace PdfPrintingNet
{
    /// <summary>
    /// The checks run in a fixed order: job name, then the %PDF- header, then the printer settings,
    /// then opening with the password. The first failure decides the Status. After that, PrintPage
    /// is raised once per page. Each page is rendered at twice its printed size and drawn within
    /// the margin bounds, scaled as Scale says.
    /// </summary>
    public class PdfPrint
    {
        public enum ScaleTypes { None, FitSmall, FitAll, Stretch }

        public enum Status
        {
            OK, FileNameDoesnt_Exist, CanNotPrintFile, PrinterDoesntExist, InvalidPrinterProperties, PrinterPropertiesUnavailable, PrinterNotInitialized,
            PasswordIncorect, InvalidPdf, FileNameNotSet, PasswordNotProvided, UnhandledError, InvalidPageRange, InvalidAdobePageRange, PageDoesntExist,
            PrintingCancelled, InvalidImageType, Wrong32Library
        }

        public PdfPrint(string company, string licenseKey) { }

        public ScaleTypes Scale { get; set; } = ScaleTypes.FitSmall;

        /// <summary>Prints the PDF bytes; documentName names the print job.</summary>
        public Status Print(byte[] pdf, PrinterSettings printerSettings, string password, string documentName)
        {
            if (string.IsNullOrEmpty(documentName)) return Status.FileNameNotSet;
            if (pdf == null || pdf.Length < 5 || System.Text.Encoding.ASCII.GetString(pdf, 0, 5) != "%PDF-") return Status.InvalidPdf;
            if (printerSettings == null) return Status.InvalidPrinterProperties;
            try
            {
                if (!printerSettings.IsValid) return Status.PrinterDoesntExist;
            }
            catch (Exception)
            {
                return Status.PrinterPropertiesUnavailable;
            }
            PDFiumSharp.PdfDocument document;
            try
            {
                document = new PDFiumSharp.PdfDocument(pdf, string.IsNullOrEmpty(password) ? null : password);
            }
            catch (iTextSharp.text.exceptions.BadPasswordException)
            {
                return string.IsNullOrEmpty(password) ? Status.PasswordNotProvided : Status.PasswordIncorect;
            }
            catch (Exception)
            {
                return Status.InvalidPdf;
            }
            try
            {
                using (document)
                using (var job = new PrintDocument { PrinterSettings = printerSettings, DocumentName = documentName })
                {
                    int next = 0;
                    job.PrintPage += (sender, e) =>
                    {
                        PDFiumSharp.PdfPage page = document.Pages[next++];
                        Rectangle area = e.MarginBounds;
                        double fit = Math.Min(area.Width / (page.Width / 72 * 100), area.Height / (page.Height / 72 * 100));
                        if (Scale == ScaleTypes.None || (Scale == ScaleTypes.FitSmall && fit > 1)) fit = 1;
                        int w = (int)(page.Width / 72 * 100 * fit), h = (int)(page.Height / 72 * 100 * fit);
                        using (var bitmap = new Bitmap(Math.Max(1, w * 2), Math.Max(1, h * 2)))
                        {
                            PDFiumSharp.RenderingExtensionsGdiPlus.Render(page, bitmap);
                            e.Graphics.DrawImage(bitmap, area.Left, area.Top, w, h);
                        }
                        e.HasMorePages = next < document.Pages.Count;
                    };
                    job.Print();
                }
                return Status.OK;
            }
            catch (InvalidPrinterException)
            {
                return Status.PrinterNotInitialized;
            }
            catch (Exception)
            {
                return Status.CanNotPrintFile;
            }
        }
    }
}
