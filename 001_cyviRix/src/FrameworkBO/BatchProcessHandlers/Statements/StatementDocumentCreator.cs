/*
 * Builds a StatementBatchProcessDocument for one statement batch detail. It reads the responsible
 * party view and names the document, and unless PDF output is skipped, it renders the statement
 * through TemplateInterpreter and attaches the result. CreateDocument drives every step: it gets
 * the party from GetResponsibleParty, the display name from CreateStatementName, the file name
 * from StatementFileNameCreator and the template id from GetStatementModelTemplate, then calls
 * CreateStatement. A single timestamp taken at the start flows into the display name, CreationTime
 * and the PDF metadata.
 */
using System;
using FrameworkBO.FormattingTemplates;
using cyviRix.FrameworkBO.ServerLogging.BatchProcessLogging;
using cyviRix.FrameworkBO.Util.BatchProcessing.StatementBatch;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Context;
using cyviRix.Framework.Exceptions;
using Neo.Core;

namespace FrameworkBO.BatchProcessHandlers.Statements
{
    public class StatementDocumentCreator
    {
        /// <summary>
        /// With skipPdfGeneration set, the returned document carries names and party details but no
        /// content, ContentType or MimeType.
        /// </summary>
        public StatementBatchProcessDocument CreateDocument(ObjectContext objectContext, 
                                                            StatementBatchDetail statmentBatchDetail,
                                                            Guid nameFormatUid,
                                                            bool skipPdfGeneration = false,
                                                            string fileNameExtension = ".pdf")
        {

            // Local time. Sharing this one value keeps the display name, CreationTime, PDF title
            // and PDF creation date consistent even if rendering is slow.
            DateTime creationTimestamp = DateTime.Now;


            ViewResponsibleParty viewResponsibleParty = GetResponsibleParty(objectContext, statmentBatchDetail.AccountResponsiblePartyUid);
            // A missing party row stops the detail with a BatchProcessDetailException naming both
            // uids, before any naming or PDF work is done.
            if (viewResponsibleParty == null)
                throw new BatchProcessDetailException("Unable to read ViewResponsibleParty " 
                    + statmentBatchDetail.AccountResponsiblePartyUid.ToString() 
                    + " for statmentBatchDetail " + statmentBatchDetail.StatementBatchDetailUid.ToString());

            // The FinancialCenter relation is read only when a center uid is set; otherwise the
            // name stays empty and is left out of the display name.
            string financialCenterName = statmentBatchDetail.FinancialCenterUid != Guid.Empty ? statmentBatchDetail.FinancialCenter.Name : string.Empty;

            string fileName = CreateStatementName(viewResponsibleParty, financialCenterName, creationTimestamp);
            
            StatementBatchProcessDocument statementBatchProcessDocument = new StatementBatchProcessDocument(fileName,
                                                                                                          statmentBatchDetail.AccountResponsiblePartyUid,
                                                                                                          statmentBatchDetail.FinancialCenterUid)
            {
                CreationTime = creationTimestamp,
                ResponsiblePartyName = viewResponsibleParty.Name,
                ResponsiblePartyFirstName = viewResponsibleParty.FirstName,
                ResponsiblePartyLastName = viewResponsibleParty.LastName,
                ResponsiblePartyMiddleName = viewResponsibleParty.MiddleName,
                FullFileName = CreateFileName(objectContext,
                                                statmentBatchDetail.AccountResponsiblePartyUid,
                                                nameFormatUid,
                                                fileNameExtension),
                FileNameExtension = fileNameExtension,
                FinancialCenterName = financialCenterName,
                PersonUid = viewResponsibleParty.PersonUid,
                CorporationUid = viewResponsibleParty.CorporationUid
            };

            if (skipPdfGeneration)
            {
                return statementBatchProcessDocument;
            }
            statementBatchProcessDocument.ContentType = "PDF";
            statementBatchProcessDocument.MimeType = "application/pdf";

            // The template id is resolved per call from the financial center or the practice
            // settings, and the rendered bytes are stored through DocumentAsBase64.
            statementBatchProcessDocument.DocumentAsBase64(CreateStatement(objectContext, 
                                                                            statmentBatchDetail,
                                                                            creationTimestamp,
                                                                            GetStatementModelTemplate(objectContext, statmentBatchDetail.FinancialCenterUid)));
            return statementBatchProcessDocument;
            
        }

        private AccountResponsibleParty FindAccountResponsibleParty(ObjectContext objectContext, Guid arpIUid)
        {
            var factory = new AccountResponsiblePartyFactory(objectContext);
            return factory.FindObject(arpIUid);
        }

        /// <summary>
        /// With a center uid, returns the center's model if it has one; without a center uid,
        /// returns the practice settings' model if set. A center with no model goes straight to the
        /// system default and does not consult the practice settings.
        /// </summary>
        Guid GetStatementModelTemplate(ObjectContext objectContext, Guid financalCenterUid)
        {
            if (financalCenterUid != Guid.Empty)
            {
                FinancialCenterFactory financialCenterFactory = new FinancialCenterFactory(objectContext);
                FinancialCenter financialCenter = financialCenterFactory.FindObject(financalCenterUid);
                if (financialCenter != null && financialCenter.StatementModelUid != Guid.Empty)
                    return financialCenter.StatementModelUid;
            }
            else
            {
                var practice = PracticeSettings.GetPracticeSettings(objectContext,true);
                if (practice != null && practice.StatementModelUid != Guid.Empty)
                    return practice.StatementModelUid;                
            }
            return SystemGuid.DefaultStatementTemplateUid;
        }

        /// <summary>
        /// Forms the display name as the timestamp, a space and the party name, then a space and
        /// the center name when present. For example, party name A_B and center North give the
        /// 17-digit yyyyMMddHHmmssfff stamp followed by " A_B North".
        /// </summary>
        string CreateStatementName(ViewResponsibleParty viewResponsibleParty, string financialCenterName, DateTime creationTime)
        {
            string fileName = creationTime.ToString("yyyyMMddHHmmssfff") + " " + GetResponsiblePartyName(viewResponsibleParty);

            if (string.IsNullOrEmpty(financialCenterName))
                return fileName;

            return fileName + " " + financialCenterName;
        }

        // Returns a byte array of the content of the statement.
        private byte[] CreateStatement(ObjectContext objectContext, StatementBatchDetail statementBatchDetail, DateTime creationTime, Guid clinicalSummaryTemplateUid)
        {

            // The party name goes into the PDF title through CreateDocumentSaveSettings.
            string arpName = statementBatchDetail != null ? statementBatchDetail.AccountResponsibleParty.Name : null;
            TemplateInterpreter templateInterpreter = new TemplateInterpreter();
            // The template interpreter gets its own DBContext aimed at the same database server
            // and database as the object context.
            DBContext dbContext = new DBContext(objectContext.DbDataStore.DatabaseServer, objectContext.DbDataStore.Database);
            // Renders with PrmServerTextControl, using the detail's uid, the resolved template and
            // the detail's stored StatementXml, and returns the bytes.
            var converted = templateInterpreter.CreateStatements<PrmServerTextControl>(dbContext, statementBatchDetail.StatementBatchDetailUid, clinicalSummaryTemplateUid,
                                                                    CreateDocumentSaveSettings(objectContext,
                                                                                               creationTime,
                                                                                                arpName), statementBatchDetail.StatementXml);

            return converted;
        }

        private TemplateInterpreter.DocumentSaveSettings CreateDocumentSaveSettings(ObjectContext objectContext, DateTime creationTime, string responsiblePartyName)
        {
            // The slashes in MM/dd/yyyy are custom format separators, so they are replaced by the
            // current culture's date separator.
            string title = (string.Format("{0:MM/dd/yyyy} Statement for {1}", creationTime, responsiblePartyName));
            TemplateInterpreter.DocumentSaveSettings documentSaveSettings;
            // Author is the practice settings name; subject and keywords are fixed.
            documentSaveSettings = new TemplateInterpreter.DocumentSaveSettings
                {
                    Title = title,
                    Author = PracticeSettings.GetPracticeSettings(objectContext, true).Name,
                    Subject = "Responsible Party Statement",
                    Keywords = new[] { "statement" },
                    CreationDateTime = creationTime                   
                };
            return documentSaveSettings;
        }

        ViewResponsibleParty GetResponsibleParty(ObjectContext objectContext, Guid accountResponsiblePartyUid)
        {
            cyviRix.Prm.BusinessObject.ViewResponsiblePartyFactory factory = new ViewResponsiblePartyFactory(objectContext);
            ViewResponsibleParty viewResponsibleParty = factory.FindObject(accountResponsiblePartyUid);
            return viewResponsibleParty;
        }

        /// <summary>
        /// Loads the full AccountResponsibleParty entity, which StatementFileNameCreator takes,
        /// instead of the view used elsewhere here.
        /// </summary>
        string CreateFileName(ObjectContext objectContext,
                              Guid accountResponsiblePartyUid,
                              Guid nameFormatUid,
                              string fileExtension)
        {
            AccountResponsibleParty arp = FindAccountResponsibleParty(objectContext, accountResponsiblePartyUid);
            return StatementFileNameCreator.CreateFileName(objectContext, arp, nameFormatUid, fileExtension);
        }

        /// <summary>
        /// Builds the party part of the display name. If the last or first name is missing, the
        /// trimmed full Name is used. Otherwise last and first are joined with underscores, and the
        /// trimmed middle name is added when present; for example, last A, first B and middle " C "
        /// give A_B_C.
        /// </summary>
        string GetResponsiblePartyName(ViewResponsibleParty viewResponsibleParty)
        {
            if (string.IsNullOrEmpty(viewResponsibleParty.LastName) || string.IsNullOrEmpty(viewResponsibleParty.FirstName))
                return viewResponsibleParty.Name.Trim();

            if (string.IsNullOrEmpty(viewResponsibleParty.MiddleName))
                return viewResponsibleParty.LastName + "_" + viewResponsibleParty.FirstName;

            string name = viewResponsibleParty.LastName + "_" + viewResponsibleParty.FirstName + "_" + viewResponsibleParty.MiddleName.Trim();
            return name;

        }
    }
}
