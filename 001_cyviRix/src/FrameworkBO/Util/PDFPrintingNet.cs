/*
 * Sends PDF content to a printer through PdfPrint, scaled with FitSmall, and reports the outcome
 * as an ActionResult. Any status other than OK sets IsSuccess to false. ResultMessage then gets
 * the status name followed by a readable description from DecodeStatusCode.
 */
using System;
using System.Drawing.Printing;
using cyviRix.Framework.Interfaces;
using PdfPrintingNet;

namespace FrameworkBO.Util
{
    public class PDFPrintingNet
    {
        private static readonly string licenseKey = "YOUR_PDFPRINTINGNET_LICENSE_KEY";

        public static ActionResult Print(byte[] content, PrinterSettings printerSettings, string fileName,
            string pdfPassword = "")
        {
            // Starts as success and only a non-OK status changes it, so no message is set on
            // success.
            ActionResult actionResult = new ActionResult { IsSuccess = true };
            PdfPrint printer = new PdfPrint("Dralano", licenseKey) { Scale = PdfPrint.ScaleTypes.FitSmall };
            PdfPrint.Status status = printer.Print(content, printerSettings, pdfPassword, fileName);
            if (status != PdfPrint.Status.OK)
            {
                actionResult.IsSuccess = false;
                string detailedError = DecodeStatusCode(status);
                // For example, a PasswordIncorect status gives "PDFPrintingNet Print error code
                // PasswordIncorect Invalid password".
                actionResult.ResultMessage = String.Format("PDFPrintingNet Print error code {0} {1}", status, detailedError);
            }

            return actionResult;
        }

        /// <summary>
        /// Maps each known print status to a readable message for ResultMessage.
        /// </summary>
        private static string DecodeStatusCode(PdfPrint.Status status)
        {
            switch (status)
            {
                case PdfPrint.Status.OK:
                    return "OK";

                case PdfPrint.Status.FileNameDoesnt_Exist:
                    return "Filename doesn't exist";

                case PdfPrint.Status.CanNotPrintFile:
                    return "Cannot print file";

                case PdfPrint.Status.PrinterDoesntExist:
                    return "Printer doesn't exist";

                case PdfPrint.Status.InvalidPrinterProperties:
                    return "Invalid printer properties structure.";

                case PdfPrint.Status.PrinterPropertiesUnavailable:
                    return "Not available printer properties";

                case PdfPrint.Status.PrinterNotInitialized:
                    return "Can't initialize printer";

                case PdfPrint.Status.PasswordIncorect:
                    return "Invalid password";

                case PdfPrint.Status.InvalidPdf:
                    return "Invalid pdf";

                case PdfPrint.Status.FileNameNotSet:
                    return "File name not set";

                case PdfPrint.Status.PasswordNotProvided:
                    return "PDF is password protected and password isn't provided.";

                case PdfPrint.Status.UnhandledError:
                    return "Unknown error";

                case PdfPrint.Status.InvalidPageRange:
                    return "Invalid print range";

                case PdfPrint.Status.InvalidAdobePageRange:
                    return "Invalid print range for adobe. It could be from-to, single page or empty.";

                case PdfPrint.Status.PageDoesntExist:
                    return "Page number doesn't exist";

                case PdfPrint.Status.PrintingCancelled:
                    return "Printing cancelled";

                case PdfPrint.Status.InvalidImageType:
                    return "Invalid image type.";

                case PdfPrint.Status.Wrong32Library:
                    return "Printing with Adobe is supported only in 32 bit application.";

                // Status values not listed above fall back to a generic message, whose trailing
                // period tells it apart from the UnhandledError text.
                default:
                    return "Unknown error.";
            }
        }
    }
}
