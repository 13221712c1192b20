/*
 * Wraps TemplateInterpreter to render formatting templates to HTML or PDF on a server text control
 * and turns failed output into TemplateGenerationException. HTML is searched for known error
 * phrases that can appear in the returned text. A PDF is accepted only when its bytes start with
 * the "%PDF" header. Otherwise the request details and the raw bytes are logged and sent to an
 * error report, and then an exception is thrown. One interpreter is created per generator and
 * reused for every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FrameworkBO.FormattingTemplates;
using FrameworkBO.MobileLogging;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Util;

namespace cyviRix.FrameworkBO.FormattingTemplates
{
    public class TemplateGenerator : ITemplateGenerator
    {
        private readonly TemplateInterpreter _templateInterpreter;
        /// <summary>
        /// The logger is taken from MobileLogger.Current once, when the generator is constructed,
        /// and is not looked up again.
        /// </summary>
        private readonly IMobileLog _logger = MobileLogger.Current;

        public TemplateGenerator()
        {
            _templateInterpreter = new TemplateInterpreter();
        }

        /// <summary>
        /// Searches the returned HTML case-insensitively. The first three phrases each log the full
        /// HTML and throw; the last pair only logs a warning and still returns the HTML. For
        /// example, a document whose ordinary text mentions "txtextcontrol" is logged as a possible
        /// error but returned unchanged.
        /// </summary>
        public string GenerateHtmlFromTemplate(IDBContext dbContext, Guid uid, Guid templateUid)
        {
            var html = _templateInterpreter.InterpretToHTML<PrmServerTextControl>(dbContext, uid, templateUid);

            if (html.IndexOf("Could not load file or assembly", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                _logger.Error("Error generating HTML from Formatting Template. HTML contains 'Could not load file or assembly'. UID({0}), TemplateUid({1}), HTML({2})", uid, templateUid, html);
                throw new TemplateGenerationException("Could not load file or assembly when generating HTML from formatting template");
            }

            if (html.IndexOf("Failed trying to get Type with a type name of", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                _logger.Error("Error generating HTML from Formatting Template. HTML contains 'Failed trying to get Type with a type name of'. UID({0}), TemplateUid({1}), HTML({2})", uid, templateUid, html);
                throw new TemplateGenerationException("Failed trying to get Type when generating HTML from formatting template");
            }

            if (html.IndexOf("The following control could not be licensed", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                _logger.Error("Error generating HTML from Formatting Template. HTML contains 'The following control could not be licensed'. UID({0}), TemplateUid({1}), HTML({2})", uid, templateUid, html);
                throw new TemplateGenerationException("Could not license TXTextControl when generating HTML from formatting template");
            }

            // This broad check comes after the specific ones, so a known failure throws before it
            // is reduced to a warning here.
            if (html.IndexOf("TXTextControl", StringComparison.InvariantCultureIgnoreCase) >= 0 ||
                html.IndexOf("TemplateInterpreter.InterpretToHTML", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                _logger.Error("Potential error when generating HTML from Formatting Template. Text contains the string 'TXTextControl' or 'TemplateInterpreter.InterpretToHTML' and may indicate an exception. UID({0}), TemplateUid({1}), HTML({2})", uid, templateUid, html);
            }
            return html;
        }

        /// <summary>
        /// Single root object rendered with one template; the settings and parameters are passed
        /// through unchanged, null by default.
        /// </summary>
        private byte[] GeneratePdfFromTemplate(IDBContext dbContext, Guid uid, Guid templateUid, TemplateInterpreter.DocumentSaveSettings documentSettings = null, System.Collections.Specialized.NameValueCollection aofParameters = null)
        {
            return _templateInterpreter.InterpretToPDF<PrmServerTextControl>(dbContext, uid, templateUid, documentSettings, aofParameters);
        }
        
        /// <summary>
        /// Several root objects rendered with the same template into one PDF.
        /// </summary>
        private byte[] GeneratePdfFromTemplate(IDBContext dbContext, Guid templateUid, Guid[] uids, System.Collections.Specialized.NameValueCollection aofParameters = null)
        {
            return _templateInterpreter.InterpretToPDF<PrmServerTextControl>(dbContext, templateUid, uids, aofParameters);
        }

        /// <summary>
        /// Returns the PDF only when it passes the header check. Otherwise the failure message
        /// includes the raw bytes decoded as ASCII, so any error text the interpreter produced
        /// shows up in the log and the report.
        /// </summary>
        public byte[] GeneratePdfFromTemplateWithErrorLogging(IDBContext dbContext, Guid uid, Guid templateUid, string userName, string errorReportNoteToSave,
            TemplateInterpreter.DocumentSaveSettings documentSettings = null, System.Collections.Specialized.NameValueCollection aofParameters = null)
        {
            var pdf = GeneratePdfFromTemplate(dbContext, uid, templateUid, documentSettings, aofParameters);

            if (VerifyPdfFromTemplate(pdf)) return pdf;

            var sb = new StringBuilder();
            sb.AppendFormat("Error generating PDF from Formatting Template.  UID({0}), TemplateUid({1})", uid, templateUid);

            if (pdf != null)
            {
                sb.AppendFormat(", Document({0})", Encoding.ASCII.GetString(pdf));
            }

            _logger.Error(sb.ToString());

            // The value returned by ReportException is not used; the exception is thrown right
            // after the call.
            var edrTask = ErrorReport.ReportException(dbContext, new Exception(sb.ToString()), null, errorReportNoteToSave, userName, "WebAPI Exception");
            throw new TemplateGenerationException("Could not generate PDF from formatting template.");
        }
        public byte[] GeneratePdfFromTemplateWithErrorLogging(IDBContext dbContext, Guid[] uids, Guid templateUid, string userName, string errorReportNoteToSave, 
            System.Collections.Specialized.NameValueCollection aofParameters = null )
        {
            var pdf = GeneratePdfFromTemplate(dbContext, templateUid, uids, aofParameters);

            if (VerifyPdfFromTemplate(pdf)) return pdf;
            
            var sb = new StringBuilder();
            // A null uids array gives an empty value in the message instead of a joined list.
            sb.AppendFormat("Error generating PDFs from Formatting Template.  UIDs({0}), TemplateUid({1})", uids == null ? null : string.Join(", ", uids), templateUid);

            if (pdf != null)
            {
                sb.AppendFormat(", Document({0})", Encoding.ASCII.GetString(pdf));
            }

            _logger.Error(sb.ToString());

            var edrTask = ErrorReport.ReportException(dbContext, new Exception(sb.ToString()), null, errorReportNoteToSave, userName,  "WebAPI Exception");
            throw new TemplateGenerationException("Could not generate PDF from formatting template.");
        }

        /// <summary>
        /// Renders a list of template and root-object pairs. On failure it writes one line per
        /// request into the error message before reporting and throwing.
        /// </summary>
        public byte[] GeneratePdfFromTemplateWithErrorLogging(IDBContext dbContext, IList<FormattingTemplateIdentifier> documentRequests, string userName, string errorReportNoteToSave, System.Collections.Specialized.NameValueCollection aofParameters = null)
        {
            var pdf = GeneratePdfFromTemplate(dbContext, documentRequests, aofParameters);

            if (VerifyPdfFromTemplate(pdf)) return pdf;

            var sb = new StringBuilder();
            sb.AppendFormat("Error generating PDFs from Formatting Template.  ");

            foreach (var documentRequest in documentRequests)
                sb.AppendFormat("{0}Uid({1}), TemplateUid({2})", Environment.NewLine, documentRequest.RootObjectUid, documentRequest.FormattingTemplateUid);

            if (pdf != null)
            {
                sb.AppendFormat(", Document({0})", Encoding.ASCII.GetString(pdf));
            }

            _logger.Error(sb.ToString());

            var edrTask = ErrorReport.ReportException(dbContext, new Exception(sb.ToString()), null, errorReportNoteToSave, userName, "WebAPI Exception");
            throw new TemplateGenerationException("Could not generate PDF from formatting template.");
        }
        /// <summary>
        /// Different function then overloaded version since we know what TEMPLATE and document uids we need to generate
        /// this doc for.
        /// </summary>
        private byte[] GeneratePdfFromTemplate(IDBContext dbContext, IList<FormattingTemplateIdentifier> documentRequests, System.Collections.Specialized.NameValueCollection aofParameters = null)
        {
            return _templateInterpreter.InterpretToPDF<PrmServerTextControl>(dbContext, documentRequests, aofParameters);
        }

        /// <summary>
        /// Requires more than four bytes, the first four being '%', 'P', 'D', 'F'. A null array
        /// fails, a four-byte "%PDF" fails on length, and error text such as "Error…" fails at the
        /// first byte.
        /// </summary>
        private bool VerifyPdfFromTemplate(byte[] document)
        {
            return document != null && document.Length > 4 &&
                document[0] == '%' &&
                document[1] == 'P' &&
                document[2] == 'D' &&
                document[3] == 'F';
        }

    }
}
