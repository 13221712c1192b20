/*
 * Reads the title, author, subject and creation date from a PDF's Info dictionary with iTextSharp.
 * When the bytes are null or can't be read, it returns an empty or partly filled
 * PdfDocumentProperties instead of throwing.
 */
using System;
using iTextSharp.text;
using iTextSharp.text.pdf;
namespace cyviRix.FrameworkBO.Util
{
    public static class PdfReaderUtil
    {
        /// <summary>
        /// Extracts document properties from pdf
        /// </summary>
        /// <param name="pdf">A byte array representation of PDF</param>
        /// <returns>PdfDocumentProperties object</returns>
        public static PdfDocumentProperties GetDocumentPropertiesFromPdf(byte[] pdf)
        {
            PdfDocumentProperties pdfDocumentProperties = new PdfDocumentProperties();
            if (pdf == null)
            {
                return pdfDocumentProperties;
            }

            try
            {
                var pdfReader = new PdfReader(pdf);
                pdfDocumentProperties.Title = GetPropertyFromDocument(pdfReader, "Title");
                pdfDocumentProperties.Author = GetPropertyFromDocument(pdfReader, "Author");
                pdfDocumentProperties.Subject = GetPropertyFromDocument(pdfReader, "Subject");

                // The creation date is stored as a PDF date string and decoded with
                // PdfDate.Decode; when it is absent, CreationDate stays default(DateTime).
                string creationDate = GetPropertyFromDocument(pdfReader, "CreationDate");
                if(!string.IsNullOrEmpty(creationDate))
                {
                    pdfDocumentProperties.CreationDate = PdfDate.Decode(creationDate);
                }

                return pdfDocumentProperties;
            }
            catch (Exception)
            {
                // Any failure, including an unreadable file or a bad date string, returns the
                // properties set so far.
                return pdfDocumentProperties;
            }
        }

        // Privates

        private static string GetPropertyFromDocument(PdfReader pdfReader, string propertyName)
        {
            string propertyValue;
            // TryGetValue leaves propertyValue null when the key is missing.
            pdfReader.Info.TryGetValue(propertyName, out propertyValue);

            return propertyValue;
            }
    }

    public class PdfDocumentProperties
    {
        public string Author { get; set; }
        public string Subject { get; set; }
        public string Title { get; set; }
        public DateTime CreationDate { get; set; }
    }
}
