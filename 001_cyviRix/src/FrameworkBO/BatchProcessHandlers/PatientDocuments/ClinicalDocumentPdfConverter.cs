/*
 * Turns a CCDA clinical document string into PDF bytes. The XML is transformed with the stylesheet
 * configured for the CCD document type, and the resulting markup is loaded into a server-side
 * TXTextControl as HTML and saved as Adobe PDF. ConvertToPdf calls TransformCcdaToHtml, which
 * calls GetXsl, so the stylesheet is looked up, parsed and compiled again on every conversion.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using FrameworkBO.Util.ChartDocParsing;
using FrameworkBO.Util.Cat1Config;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
using System.Xml.Xsl;
using Neo.Core;
using TXTextControl;

namespace FrameworkBO.BatchProcessHandlers.PatientDocuments
{
    public class ClinicalDocumentPdfConverter
    {
        /// <summary>
        /// The stopwatch starts only after the XSL transform, so the logged elapsed time covers the
        /// text-control rendering, not the transform.
        /// </summary>
        public byte[] ConvertToPdf(ObjectContext objectContext, string document)
        {
            // Transform the CCDA to HTML
            XDocument xslDoc = TransformCcdaToHtml(objectContext,document);

            string convertedText = xslDoc.ToString();

            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            IsServerSide();
            byte[] clinicalDocumentByteData;

            using (var cleint = new TXTextControl.ServerTextControl())
            {
                cleint.Create();
                // The transform output is serialized back to text and handed to the control as
                // HTML.
                cleint.Load(convertedText, StringStreamType.HTMLFormat);
                // The title is stored in the PDF, and images are saved at quality 100 with a
                // maximum resolution of 100.
                var saveSettings = new SaveSettings() { DocumentTitle = "Clinical Document", ImageCompressionQuality = 100, ImageMaxResolution = 100 };

                cleint.Save(out clinicalDocumentByteData, BinaryStreamType.AdobePDF, saveSettings);                
            }
            stopWatch.Stop();
            TimeSpan ts = stopWatch.Elapsed;
            // The logger is configured for the BatchProcessLogging setting before
            // BatchProcessLogger.Current is used for the debug line.
            Log4NetBatchProcessLogger.CreateWithLoggingLevel(objectContext, "BatchProcessLogging");

            BatchProcessLogger.Current.DebugFormat("BatchProcess ConvertCcdaToPdf elapsed {0}", ts);
            return clinicalDocumentByteData;
        }

        private XDocument TransformCcdaToHtml(ObjectContext objectContext, string document)
        {
            XDocument xslDoc = GetXsl(objectContext);

            XDocument ccdaDocument = XDocument.Parse(document); // this may not be strictly valid

            // The result is read only after the using block has closed the writer, which completes
            // the content written into oDoc.
            var oDoc = new XDocument();
            using (var oWriter = oDoc.CreateWriter())
            {
                var xsl = new XslCompiledTransform();
                xsl.Load(XmlReader.Create(new StringReader(xslDoc.ToString())));
                xsl.Transform(ccdaDocument.CreateReader(), oWriter);
            }

            return oDoc;
        }

        /// <summary>
        /// Returns an empty XDocument when the document type maps to no id or the configured
        /// Cat1Xsl is null or empty; otherwise it returns the parsed stylesheet.
        /// </summary>
        private XDocument GetXsl(ObjectContext objectContext,
                                 XMLChartDocumentType docType = XMLChartDocumentType.CCDA_CCD)
        {
            var xsl = new XDocument();
            Guid documentTypeUid = ClinicalDocumentType.ToDocumentTypeId(docType);

            if (documentTypeUid == Guid.Empty)
            {
                return xsl;
            }

            Cat1DocumentTypeConfig config;
            config = new Cat1DocumentConfigurationLookup().Lookup(objectContext, documentTypeUid);

            string xslString = config.Cat1Xsl;

            if (!string.IsNullOrEmpty(xslString))
            {
                xsl = XDocument.Parse(xslString);
            }

            return xsl;
        }

        private bool IsServerSide()
        {
            ClientRuntimeContext clientRuntimeContext = ClientRuntimeContext.CurrentRuntimeContext;
            return clientRuntimeContext == null;
            
        }
    }
}
