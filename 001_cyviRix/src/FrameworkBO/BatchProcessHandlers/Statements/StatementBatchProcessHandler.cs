/*
 * Turns the statement criteria in a batch process's XML parameters into detail records, one set
 * per run, and then builds each detail's statement XML and document. GenerateBatchProcessDetail
 * loads the criteria, looks up responsible party balances, checks their count against a configured
 * maximum and creates the detail rows. GenerateDetailInfo is then called per detail and runs two
 * stages in order: statement XML first, then a document built from that XML (a PDF unless PDF
 * generation is skipped). Two timing fields carry values from the first stage to the second.
 * PreviewGenerateSummary returns the matching balances as XML and creates nothing. Staging
 * supports only creating attachments, which is followed by a notification to the responsible
 * party.
 */
using cyviRix.Framework.Context;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.Framework.Xml;
using static cyviRix.FrameworkBO.BatchProcessHandlers.BatchProcessService;
using cyviRix.FrameworkBO.BatchProcessHandlers.Statements;
using cyviRix.FrameworkBO.BatchProcessHandlers.Statements.Commands;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services;
using cyviRix.FrameworkBO.Services.BatchProcessing.Interfaces;
using IStatementNotificationSenderService = cyviRix.FrameworkBO.BatchProcessHandlers.Statements.IStatementNotificationSenderService;
using cyviRix.FrameworkBO.Services.BatchProcessing.Models;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
using cyviRix.FrameworkBO.Util.BatchProcessing.StatementBatch;
using cyviRix.FrameworkBO.Util.MobileUtils;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Database;
using Neo.Framework;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using System.Xml.XPath;

namespace FrameworkBO.BatchProcessHandlers.Statements
{
    /// <summary>
    /// Handles the statement batch process type for the batch framework, which calls these public
    /// members at each phase: detail generation, per-detail generation, summary, preview, staging
    /// and deletion.
    /// </summary>
    public class StatementBatchProcessHandler : IGenerateBatchProcessDetailStagingHandler
    {
        /// <summary>
        /// Started in GenerateDetailInfo before the XML stage and stopped in
        /// CreateStatementDocumentFromXml, so its elapsed time covers both stages of one detail; a
        /// new instance is assigned for each detail.
        /// </summary>
        System.Diagnostics.Stopwatch totalCreationTime;
        /// <summary>
        /// Holds the XML stage duration returned by CreateStatementXml until
        /// CreateStatementDocumentFromXml copies it into the document's debug data.
        /// </summary>
        TimeSpan xmlCreationTime;

        /// <summary>
        /// These three constants are public so callers can match or rebuild the text produced by
        /// BatchProcessExceptionMessage.
        /// </summary>
        public const string BatchProcessExceptionMainMessage = "Batch contains more statements than can be processed. Please change statement criteria to select fewer statements.";
        public const string BatchProcessExceptionStatementsInBatchPrefix = "Statements in batch:";
        public const string BatchProcessExceptionMaximumStatementsPrefix = "Maximum number of statements allowed:";

        /// <summary>
        /// The framework calls this after detail rows exist; it only rebuilds the summary XML and
        /// leaves saving to the caller.
        /// </summary>
        public void CompletedDetailGeneration(BatchProcess batchProcess)
        {
            GenerateSummaryInfo(batchProcess);
        }

        /// <summary>
        /// Removes the statement-specific detail rows for the whole batch through the
        /// DeleteStatementBatchDetail stored procedure, keyed by the batch process uid.
        /// </summary>
        public void DeleteBatchProcessTypeSpecificData(BatchProcess batchProcess)
        {
            IDBContext dbContext = new DBContext(batchProcess.Context.DbDataStore.DatabaseServer, batchProcess.Context.DbDataStore.Database);
            using (ObjectContext objectContext = dbContext.GetObjectContext("StatementBatchProcessHandler.DeleteBatchProcessTypeSpecificData"))
            {
                // 60 * 5 = 300, passed as the command timeout because deleting a large batch can
                // outlast the default.
                int tiemout = 60 * 5;
                List<IDataParameter> parameters = new List<IDataParameter>() { new DbDataParameter("batchProcessUid", batchProcess.BatchProcessUid) };
                objectContext.ExecuteNonQuery("DeleteStatementBatchDetail", parameters, tiemout);
            }
        }

        /// <summary>
        /// An on-demand statement needs no approval step, so it goes straight to Scheduled; every
        /// other batch waits for approval.
        /// </summary>
        public void SetStatusAfterDetailGeneration(BatchProcess batchProcess)
        {
            StatementBatchCriteriaLoader criteriaLoader = new StatementBatchCriteriaLoader();
            if (criteriaLoader.IsStatementOnDemand(batchProcess.Parameters))
            {
                batchProcess.Status = BatchProcess.Statuss.Scheduled;
            }
            else
            {
                batchProcess.Status = BatchProcess.Statuss.WaitingForApproval;
            }
        }

        /// <summary>
        /// Builds the detail rows for a batch: criteria, then balances, then validation, then
        /// creation. Validation failures surface as BatchProcessException so the user sees a
        /// readable message.
        /// </summary>
        public void GenerateBatchProcessDetail(BatchProcess batchProcess, Guid userUid, CancellationToken ct)
        {
            BatchProcessLogger.Current.Info("GenerateBatchProcessDetail Statement {0} Name {1} userUid {2}", batchProcess.BatchProcessUid, batchProcess.Name, userUid);
            IDBContext dbContext = new DBContext(batchProcess.Context.DbDataStore.DatabaseServer, batchProcess.Context.DbDataStore.Database);
            using (ObjectContext objectContext = dbContext.GetObjectContext("StatementBatchProcessHandler.GenerateBatchProcessDetail"))
            {
                StatementBatchCriteriaLoader criteriaLoader = new StatementBatchCriteriaLoader();
                StatementBatchCriteria criteria = criteriaLoader.Load(
                    objectContext,
                    batchProcess.Parameters,
                    userUid);

                // A null criteria ends the run quietly with no details created, unlike
                // PreviewGenerateSummary, which throws in the same case.
                if (criteria == null)
                {
                    return;
                }

                AccountResponsiblePartyBalanceLookup balanceLookup = new AccountResponsiblePartyBalanceLookup();
                ICollection<ResponsiblePartyBalance> accountResponsibleParties = balanceLookup.Lookup(objectContext, criteria);

                // Cancellation is checked only once, after the balance lookup; a cancelled run
                // returns before any detail is written.
                if (ct.IsCancellationRequested) return;

                // Throws when there are no balances, or when there are more than the configured
                // maximum; nothing below runs in either case.
                ValidateResponsiblePartyBalances(objectContext, criteria, accountResponsibleParties);

                StatementBatchProcessDetailCreator detailCreator = new StatementBatchProcessDetailCreator();
                // The on-demand flag is passed through so the created detail rows record whether
                // the statement was requested on demand.
                detailCreator.Create(objectContext, batchProcess.BatchProcessUid, accountResponsibleParties, criteria.OnDemand);
            }
        }

        /// <summary>
        /// Produces the statement for one detail. A missing StatementBatchDetail or a failed XML
        /// stage records an error on the detail and still returns true. Every path that does not
        /// throw returns true, because CreateStatementDocumentFromXml either returns true or
        /// throws.
        /// </summary>
        public bool GenerateDetailInfo(BatchProcessDetail batchProcessDetail)
        {
            StatementBatchProcessRepository repository = new StatementBatchProcessRepository(new cyviRix.FrameworkBO.Repositories.Statements.ElectronicStatementRepository());
            StatementBatchDetail statementBatchDetail = repository.FindStatementBatchDetail(batchProcessDetail.Context, batchProcessDetail.Uid);

            // Without the statement-specific row there is nothing to build from, so the detail is
            // marked in error and deselected.
            if (statementBatchDetail == null)
            {
                SetBatchProcessDetailError(batchProcessDetail, string.Format("Generation failed - Unable to find StatementBatchDetail {0} record.", batchProcessDetail.Uid));
                return true;
            }
            BatchProcessLogger.Current.DebugFormat("Statement BatchProcessDetail <Begin> for batchProcessDetail {0}", batchProcessDetail.BatchProcessDetailUid);
            // The total timer must start before the XML stage so that its elapsed value covers
            // both stages.
            totalCreationTime = new System.Diagnostics.Stopwatch();
            totalCreationTime.Start();
            // False here means the XML was empty and the error is already recorded on the detail;
            // exceptions from this stage escape as BatchProcessDetailException.
            bool continueProcessing = CreateStatementXmlForDocument(batchProcessDetail, statementBatchDetail);      //<---XML
            if (!continueProcessing)
            {
                return true;
            }
            // The skip flag comes from the batch parameters; when set, the document is built
            // without producing the PDF.
            return CreateStatementDocumentFromXml(batchProcessDetail, statementBatchDetail, SkipPdfGeneration(batchProcessDetail));    //<--XML->PDF
        }

        /// <summary>
        /// Generate batch process summary info that is written to the BatchProcess.SummaryXml for the selected criteria.  Everything is rolled up
        /// at the Batch Process block level and the information is rendered in the Batch Summary Grid on the Batch Process Page.
        /// 
        /// NOTE:  This method does not save the BatchProcess, that is the responsibility of the caller.
        /// </summary>
        /// <param name="batchProcess">The batch process object created from the criteria.</param>
        public void GenerateSummaryInfo(BatchProcess batchProcess)
        {
            // Totals are read from the view row for this batch. The Null-suffixed properties are
            // what the view exposes for counts that may not be filled yet.
            cyviRix.Prm.BusinessObject.ViewBatchProcess view = batchProcess.Context.GetObjectFromTable<cyviRix.Prm.BusinessObject.ViewBatchProcess>(batchProcess.BatchProcessUid);

            XDocument doc = new XDocument();
            XElement element = new XElement("summary");
            doc.Add(element);
            element.SetAttributeValue("Status", batchProcess.Status);
            element.SetAttributeValue("RunMode", batchProcess.RunMode);
            element.SetAttributeValue("TotalGeneratedItems", view.TotalGeneratedItemsNull);
            element.SetAttributeValue("TotalCompletedItems", view.TotalCompletedItemsNull);
            element.SetAttributeValue("TotalErrors", view.TotalErrorItemsNull);
            element.SetAttributeValue("TotalDetailItems", view.TotalDetailItemsNull);
            element.SetAttributeValue("CreatedDateTime", view.CreatedDateTime);
            element.SetAttributeValue("Name", view.Name);
            element.SetAttributeValue("Archive", view.Archive);
            element.SetAttributeValue("BatchProcessType", view.BatchProcessType);
            element.SetAttributeValue("BatchProcessUid", view.BatchProcessUid);

            // When parameters are present, their root element is copied under the summary element,
            // so the summary carries the full criteria. Malformed parameter XML makes
            // XDocument.Parse throw here.
            if (!string.IsNullOrEmpty(batchProcess.Parameters))
            {
                element.Add(XDocument.Parse(batchProcess.Parameters).Root);
            }

            // Only the summary element's XML is stored, without the XDocument wrapper or an XML
            // declaration.
            batchProcess.SummaryXml = element.ToString();
        }

        // Test Method Only
        public bool GenerateTest(ObjectContext objectContext, Guid batchProcessDetailUid)
        {
            // Loads a detail by uid through the repository and runs the normal per-detail
            // generation on it, so it returns what GenerateDetailInfo returns.
            StatementBatchProcessRepository repository = new StatementBatchProcessRepository(new cyviRix.FrameworkBO.Repositories.Statements.ElectronicStatementRepository());
            BatchProcessDetail batchProcessDetail = repository.FindBatchProcessDetail(objectContext, batchProcessDetailUid);

            return GenerateDetailInfo(batchProcessDetail);
        }

        /// <summary>
        /// Runs the same criteria and balance lookup as detail generation but writes nothing. It
        /// returns the balances serialized as XML in the result, or a cancelled result.
        /// </summary>
        public IBatchProcessPreviewSummaryResult PreviewGenerateSummary(ListBatchProcessType batchProcessType, string parametersAsXml, Guid userUid, CancellationToken ct)
        {
            IDBContext dbContext = new DBContext(batchProcessType.Context.DbDataStore.DatabaseServer, batchProcessType.Context.DbDataStore.Database);
            BatchProcessPreviewSummaryResult result = new BatchProcessPreviewSummaryResult();

            using (ObjectContext objectContext = dbContext.GetObjectContext("StatementBatchProcessHandler.PreviewGenerateSummary"))
            {
                StatementBatchCriteriaLoader criteriaLoader = new StatementBatchCriteriaLoader();
                StatementBatchCriteria criteria = criteriaLoader.Load(objectContext, parametersAsXml, userUid);
                // In preview a null criteria is an error, because the caller expects either a
                // summary or a failure.
                if (criteria == null) throw new InvalidOperationException("StatementBatchCriteriaLoader Load unable to create criteria");

                AccountResponsiblePartyBalanceLookup balanceLookup = new AccountResponsiblePartyBalanceLookup();
                ICollection<ResponsiblePartyBalance> responsiblePartyBalances = balanceLookup.Lookup(objectContext, criteria);

                // Cancellation is reported through the result flags rather than an exception, with
                // IsSuccess false and IsCancelled true.
                if (ct.IsCancellationRequested)
                {
                    result.IsCancelled = true;
                    result.IsSuccess = false;
                    result.Message = "Request Canceled";
                    return result;
                }
                else
                {
                    // The messages match ValidateResponsiblePartyBalances; the preview does not
                    // apply the maximum-count check.
                    if (!responsiblePartyBalances.Any())
                    {
                        if (criteria.OnDemand == StatementBatchDetail.OnDemands.No)
                        {
                            throw new BatchProcessException("No Responsible Parties found with financial data matching the statement criteria. No statements generated.");
                        }
                        else
                        {
                            throw new BatchProcessException("This responsible party has no financial data within any financial centers to which the current user has security access. This responsible party may have financial data within other financial centers.");
                        }
                    }

                    // The returned string is the XML form of the full balance list that the lookup
                    // produced.
                    XElement element = this.SerializeData(responsiblePartyBalances);
                    result.IsSuccess = true;
                    result.Result = element.ToString();
                    return result;
                }
            }
        }

        /// <summary>
        /// The action name is compared in lower case, so "Create Attachments" and "create
        /// attachments" both match.
        /// </summary>
        public ActionResult StagingBatchProcessDetail(IDBContext dbContext, BatchProcessStagingRequest batchProcessStagingRequest, CancellationToken ct)
        {
            switch (batchProcessStagingRequest.Action.ToLowerInvariant())
            {
                case "create attachments":
                    return StageCreateAttachments(dbContext, batchProcessStagingRequest, ct);
                // "submit statements" is listed but shares the default branch, so it throws just
                // like any unknown action.
                case "submit statements":
                default:
                    throw new InvalidOperationException("BatchProcess Statements - Staging action " + batchProcessStagingRequest.Action + " not supported.");
            }
        }

        /// <summary>
        /// The batch framework calls this after staging. Parameter reset is disabled for every
        /// action; only attachment creation does any further work.
        /// </summary>
        public void SetStatusAfterStaging(BatchProcess batchProcess, string stageAction, ICollection<Guid> batchProcessDetailUids)
        {
            batchProcess.DisableParametersReset = true;

            switch (stageAction.ToLowerInvariant())
            {
                case "create attachments":
                    // Only the first detail uid is used to trigger the completion check; an empty
                    // collection yields the default Guid.
                    Guid firstDetailUid = batchProcessDetailUids.FirstOrDefault();
                    StatementBatchProcessRepository repository = new StatementBatchProcessRepository(new cyviRix.FrameworkBO.Repositories.Statements.ElectronicStatementRepository());
                    repository.UpdateBatchProcessCompletionStatusIfNeeded(batchProcess.Context, firstDetailUid);
                    break;
            }
        }

        /// <summary>
        /// Rejects an empty balance list with a message that depends on whether the statement is on
        /// demand. It then rejects a list longer than the configured maximum.
        /// </summary>
        private void ValidateResponsiblePartyBalances(ObjectContext objectContext, StatementBatchCriteria criteria, ICollection<ResponsiblePartyBalance> responsiblePartyBalances)
        {
            if (!responsiblePartyBalances.Any())
            {
                if (criteria.OnDemand == StatementBatchDetail.OnDemands.No)
                {
                    throw new BatchProcessException("No Responsible Parties found with financial data matching the statement criteria. No statements generated.");
                }
                else
                {
                    throw new BatchProcessException("This responsible party has no financial data within any financial centers to which the current user has security access. This responsible party may have financial data within other financial centers.");
                }
            }

            // The maximum comes from a product parameter and falls back to 1200 when that
            // parameter is not defined.
            int maxBatchProcessStatementSize = GetMaxBatchProcessStatementSize(objectContext);
            // The comparison is strict: with a maximum of 1200, a list of 1200 balances passes and
            // 1201 throws.
            if (responsiblePartyBalances.Count > maxBatchProcessStatementSize)
            {
                //Wrap in an exception that the unhandled errors interprets as a message to the user, rather than an unexpected exception
                throw new BatchProcessException(BatchProcessExceptionMessage(responsiblePartyBalances.Count(), maxBatchProcessStatementSize));
            }
        }

        /// <summary>
        /// Builds the over-limit message from the three constants. For 1500 statements and a
        /// maximum of 1200 it yields the main message followed by "Statements in batch: 1500.
        /// Maximum number of statements allowed: 1200."
        /// </summary>
        public static string BatchProcessExceptionMessage(int statementCount, int statementMaximumCount)
        {
            return string.Format(
                       "{0} {1} {2}. {3} {4}.",
                       StatementBatchProcessHandler.BatchProcessExceptionMainMessage,
                       StatementBatchProcessHandler.BatchProcessExceptionStatementsInBatchPrefix,
                       statementCount,
                       StatementBatchProcessHandler.BatchProcessExceptionMaximumStatementsPrefix,
                       statementMaximumCount);
        }

        /// <summary>
        /// Serializes the balances as one List element, copying the collection into a List first
        /// because the serializer is called with a List type.
        /// </summary>
        private XElement SerializeData(ICollection<ResponsiblePartyBalance> responsiblePartyBalances)
        {
            System.Xml.Serialization.XmlSerializerNamespaces ns = new System.Xml.Serialization.XmlSerializerNamespaces();
            // An empty prefix mapped to an empty namespace is the standard XmlSerializerNamespaces
            // way to keep xsi and xsd declarations off the root.
            ns.Add("", "");
            XElement element = XElementObjectSerializer.ToXElement<List<ResponsiblePartyBalance>>(responsiblePartyBalances.ToList(), ns);

            return element;
        }

        /// <summary>
        /// Stores the generated document as XML in DetailXml. If the document is null or does not
        /// serialize, an error is recorded instead and the detail is deselected.
        /// </summary>
        private void SaveGeneratedDocument(BatchProcessDetail batchProcessDetail, StatementBatchProcessDocument generatedDocument)
        {
            if (generatedDocument == null)
            {
                SetBatchProcessDetailError(batchProcessDetail, "Generation Failed - Unable to create StatementBatchProcessDocument.");
                return;
            }

            XElement element = XElementObjectSerializer.ToXElement(generatedDocument);

            if (element != null)
            {
                batchProcessDetail.DetailXml = element.ToString();
            }
            else
            {
                SetBatchProcessDetailError(batchProcessDetail, "Generation failed - Unable to generate Document from statement XML.");
            }
        }

        /// <summary>
        /// Every recorded error also deselects the detail, so an errored detail drops out of the
        /// selected set.
        /// </summary>
        private void SetBatchProcessDetailError(BatchProcessDetail batchProcessDetail, string errorText)
        {
            cyviRix.FrameworkBO.BatchProcessHandlers.BatchProcessDetailError.SetError(batchProcessDetail, errorText);
            batchProcessDetail.Selected = false;
        }

        /// <summary>
        /// Runs the XML stage. It returns false when the XML is empty, after recording an error,
        /// and saves the context only when XML exists. Any exception becomes a
        /// BatchProcessDetailException that carries the XML when some was set.
        /// </summary>
        private bool CreateStatementXmlForDocument(BatchProcessDetail batchProcessDetail, StatementBatchDetail statementBatchDetail)
        {
            try
            {
                // The elapsed time is kept in the field so the document stage can report it later.
                this.xmlCreationTime = CreateStatementXml(batchProcessDetail, statementBatchDetail);

                // No XML so can't create statement PDF.
                if (string.IsNullOrEmpty(statementBatchDetail.StatementXml))
                {
                    SetBatchProcessDetailError(batchProcessDetail, "Generation failed - Unable to generate statement XML.");
                    return false;
                }

                // The save happens only after a non-empty check, so StatementXml and its date are
                // persisted only once XML has been produced.
                statementBatchDetail.Context.SaveChanges(true);
                return true;
            }
            catch (Exception e)
            {
                string exceptionMessage = "Statement document data generation failed, no statement generated.";

                // A "no financial data" message is already meant for the user, so it replaces the
                // generic text; every other failure gets the generic message.
                if (e.Message.Contains("responsible party has no financial data"))
                {
                    exceptionMessage = e.Message;
                }

                // The statement XML is attached when present so that the failure can be inspected
                // with the data that caused it.
                if (!string.IsNullOrEmpty(statementBatchDetail.StatementXml))
                {
                    throw new BatchProcessDetailException(exceptionMessage, statementBatchDetail.StatementXml, e);
                }

                throw new BatchProcessDetailException(exceptionMessage, e);
            }
        }

        /// <summary>
        /// Creates the statement XML, substitutes the portal URL placeholder, and stores the result
        /// on the detail only when it is non-empty. It returns how long this took.
        /// </summary>
        private TimeSpan CreateStatementXml(BatchProcessDetail batchProcessDetail, StatementBatchDetail statementBatchDetail)
        {
            // The on-demand setting is read again from the batch parameters, so a detail always
            // follows the parameters of its own batch.
            var statementOnDemand = new StatementBatchCriteriaLoader().StatementOnDemand(batchProcessDetail.BatchProcess.Parameters);
            BatchProcessLogger.Current.DebugFormat("CreateStatementXml <Begin> for batchProcessDetail {0}", batchProcessDetail.BatchProcessDetailUid);
            // This local stopwatch shares its name with the TimeSpan field; inside this method the
            // name refers to the local.
            System.Diagnostics.Stopwatch xmlCreationTime = new System.Diagnostics.Stopwatch();
            xmlCreationTime.Start();

            StatementXmlCreator creator = new StatementXmlCreator();
            string statementXml = creator.CreateXml(batchProcessDetail.Context, statementBatchDetail, statementOnDemand);
            // The substitution runs before the empty check, so the XML that is stored already
            // contains the real URL.
            statementXml = PopulatePortalPaymentURLAttribute(batchProcessDetail.Context, statementXml);

            xmlCreationTime.Stop();

            bool xmlCreated = false;
            // StatementXml and StatementXmlDate are assigned together, and only here; empty output
            // leaves both unchanged.
            if (!string.IsNullOrEmpty(statementXml))
            {
                xmlCreated = true;
                statementBatchDetail.StatementXml = statementXml;
                statementBatchDetail.StatementXmlDate = Neo.Core.NeoDate.Today;
            }

            BatchProcessLogger.Current.DebugFormat("CreateStatementXml <End> for batchProcessDetail {0} XML Created {1} elapsed {2}", batchProcessDetail.BatchProcessDetailUid, xmlCreated, xmlCreationTime.Elapsed.ToString());
            return xmlCreationTime.Elapsed;
        }

        /// <summary>
        /// Replaces every occurrence of the literal marker text portalPaymentURLAttribute, in any
        /// letter case, with the statement login URL built from the client id in the context.
        /// </summary>
        private string PopulatePortalPaymentURLAttribute(ObjectContext objectContext, string generatedXml)
        {
            var mobileUtil = new MobileUtil();
            var clientIdString = mobileUtil.GetClientId(objectContext);
            var portalPaymentURL = mobileUtil.GetFriendlyStatementLoginUrl(clientIdString);
            // Regex.Replace is used for its IgnoreCase option; the marker contains no regex
            // metacharacters, so it matches as plain text.
            string updatedXml = Regex.Replace(generatedXml, "portalPaymentURLAttribute", portalPaymentURL, RegexOptions.IgnoreCase);
            return updatedXml;
        }

        /// <summary>
        /// Runs the document stage, records the timing data on the document and saves it to the
        /// detail. It returns true on success, and any exception is rethrown as
        /// BatchProcessDetailException.
        /// </summary>
        private bool CreateStatementDocumentFromXml(BatchProcessDetail batchProcessDetail, StatementBatchDetail statementBatchDetail, bool skipPdfGeneration)
        {
            try
            {
                StatementBatchProcessDocument generatedDocument = CreateDocumentFromXml(batchProcessDetail, statementBatchDetail, skipPdfGeneration);

                // Stopping here fixes the total time at the end of document creation, before
                // saving; the stopwatch was started in GenerateDetailInfo.
                this.totalCreationTime.Stop();
                generatedDocument.Debug.XmlCreationTimeElapsed = this.xmlCreationTime.ToString();
                generatedDocument.Debug.TotalCreationTimeElapsed = this.totalCreationTime.Elapsed.ToString();

                SaveGeneratedDocument(batchProcessDetail, generatedDocument);
                // The error may have been set by SaveGeneratedDocument or earlier; either way, an
                // errored detail must not stay selected.
                if (!string.IsNullOrEmpty(batchProcessDetail.Error))
                {
                    batchProcessDetail.Selected = false;
                }
                BatchProcessLogger.Current.DebugFormat("Statement BatchProcessDetail <End> for batchProcessDetail {0} ARP {1}", batchProcessDetail.BatchProcessDetailUid, generatedDocument.AccountResponsiblePartyUid);
                return true;
            }
            catch (Exception e)
            {
                // Same pattern as the XML stage: the statement XML goes into the exception when it
                // exists, so formatting-model problems can be reproduced.
                if (!string.IsNullOrEmpty(statementBatchDetail.StatementXml))
                {
                    throw new BatchProcessDetailException("Statement document generation failed, check for problems with the statement formatting model.", statementBatchDetail.StatementXml, e);
                }

                throw new BatchProcessDetailException("Statement document generation failed, check for problems with the statement formatting model.", e);
            }
        }

        /// <summary>
        /// Times the document creator call on its own and stores that duration in the document's
        /// debug data next to the XML and total times.
        /// </summary>
        private StatementBatchProcessDocument CreateDocumentFromXml(BatchProcessDetail batchProcessDetail, StatementBatchDetail statementBatchDetail, bool skipPdfGeneration)
        {
            System.Diagnostics.Stopwatch documentCreationTime = new System.Diagnostics.Stopwatch();
            // We can't print the generated PDF without a Name Format, so default to Name Format that comes with the system
            Guid nameFormatUid = GetNameFormatUid(batchProcessDetail);

            BatchProcessLogger.Current.DebugFormat("CreateDocumentFromXml <Begin> for batchProcessDetail {0}", batchProcessDetail.BatchProcessDetailUid);
            documentCreationTime.Start();

            StatementDocumentCreator generator = new StatementDocumentCreator();
            // The ".pdf" extension is always passed; the skip flag decides whether the PDF itself
            // is produced.
            StatementBatchProcessDocument generatedDocument = generator.CreateDocument(batchProcessDetail.Context, statementBatchDetail, nameFormatUid, skipPdfGeneration, ".pdf");

            documentCreationTime.Stop();
            generatedDocument.Debug.DocumentCreationTimeElapsed = documentCreationTime.Elapsed.ToString();
            BatchProcessLogger.Current.DebugFormat("CreateDocumentFromXml <End> for batchProcessDetail {0} elapsed {1}", batchProcessDetail.BatchProcessDetailUid, documentCreationTime.Elapsed);

            return generatedDocument;
        }

        /// <summary>
        /// Returns the name format named in the batch parameters, or the system default statement
        /// name format when the detail has no batch process.
        /// </summary>
        private Guid GetNameFormatUid(BatchProcessDetail batchProcessDetail)
        {
            // There should be an xml document with at least one root element in the parameters field or statement batch detail should have been
            // cleaned up automatically because of failure to create the xml.
            if (batchProcessDetail.BatchProcess != null)
            {
                // XDocument.Parse throws on empty or malformed parameters rather than returning
                // null; such a throw is caught and wrapped by CreateStatementDocumentFromXml.
                XDocument xd = XDocument.Parse(batchProcessDetail.BatchProcess.Parameters);
                if (xd != null)
                {
                    return GetNameFormat(xd);
                }
            }

            // Reached only when the detail has no BatchProcess.
            return SystemGuid.NameFormatDefaultStatementUid;
        }

        /// <summary>
        /// Reads the Guid attribute of the root's first Control child whose Name is
        /// findTextControlNameFormat. A missing element, a missing or empty attribute, or text that
        /// does not parse as a Guid all fall back to the default.
        /// </summary>
        private Guid GetNameFormat(XDocument xd)
        {
            // The XPath is relative to the root and matches direct Control children only, not
            // deeper descendants.
            XElement element = xd.Root.XPathSelectElement("./Control[@Name='findTextControlNameFormat']");
            string guid = element == null ? null : (string)element.Attribute("Guid");

            // If no guid, use default.
            if (String.IsNullOrEmpty(guid))
            {
                return SystemGuid.NameFormatDefaultStatementUid;
            }
            else
            {
                try
                {
                    // Guid.Parse accepts the usual Guid formats; a value such as "abc" throws
                    // FormatException and falls through to the default.
                    Guid nameFormatUid = Guid.Parse(guid);

                    return nameFormatUid;
                }
                catch (FormatException)
                {
                    // Return nameformat default if bad guid.
                    return SystemGuid.NameFormatDefaultStatementUid;
                }
            }
        }

        /// <summary>
        /// Creates attachments through a command. Notification runs only when that command
        /// succeeds, and its result then becomes the result of staging.
        /// </summary>
        private ActionResult StageCreateAttachments(IDBContext dbContext, BatchProcessStagingRequest batchProcessStagingRequest, CancellationToken ct)
        {
            StatementCommandFactory commandFactory = new StatementCommandFactory();
            ICommandWithActionResult actionRaw = commandFactory.CreateCreateAttachmentCommand(dbContext, ct, batchProcessStagingRequest);
            ActionResult result = actionRaw.Execute();
            // A failed attachment step is returned unchanged, and no notification is sent for it.
            if (!result.IsSuccess) return result;

            return NotifyResponsibleParties(dbContext, batchProcessStagingRequest.BatchProcessDetailUid);
        }

        /// <summary>
        /// Builds a composition root to resolve the notification sender, runs the notification
        /// command for one detail, and disposes the root afterwards.
        /// </summary>
        private ActionResult NotifyResponsibleParties(IDBContext dbContext, Guid batchProcessDetailUid)
        {
            using (AppServerCompositionRoot compositionRoot = new AppServerCompositionRoot())       // For workflow support
            {
                // Initialize must run before GetService so that services are resolved against this
                // database context.
                compositionRoot.Initialize(dbContext);

                IStatementNotificationSenderService notificationSenderService = compositionRoot.GetService<IStatementNotificationSenderService>();

                StatementCommandFactory commandFactory = new StatementCommandFactory();
                ICommandWithActionResult actionRaw = commandFactory.CreateNotifyResponsiblePartyOfNewStatementCommand(dbContext, batchProcessDetailUid, notificationSenderService);

                return actionRaw.Execute();
            }
        }

        private static int GetMaxBatchProcessStatementSize(ObjectContext objectContext)
        {
            // The setting is looked up by the exact parameter name
            // BatchProcess.MaxBatchProcessStatementSize in the product parameter list.
            ListProductParameter maxBatchProcessStatementSizeParameter = new ListProductParameterFactory(objectContext).FindFirst("ParameterName = 'BatchProcess.MaxBatchProcessStatementSize'");
            if (maxBatchProcessStatementSizeParameter != null)
            {
                return maxBatchProcessStatementSizeParameter.IntegerValue;
            }
            else
            {
                // Default limit used when the product parameter is not defined.
                return 1200;
            }
        }

        /// <summary>
        /// Asks the criteria loader whether the batch parameters request skipping the PDF; the
        /// batch process must be loaded on the detail for this to work.
        /// </summary>
        private bool SkipPdfGeneration(BatchProcessDetail batchProcessDetail)
        {
            bool isStatementEStatement = new StatementBatchCriteriaLoader().SkipPdfGeneration(batchProcessDetail.BatchProcess.Parameters);
            return isStatementEStatement;
        }
    }

    // Note: generated code was created with VS
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "Parameters", Namespace = "", IsNullable = false)]
    public class StatementBatchProcessParameters
    {
        /// <summary>
        /// Holds every Control element read from, or written to, the Parameters root, in document
        /// order.
        /// </summary>
        private ParametersControl[] controlField;

        /// <summary>
        /// Maps each repeated Control child element to one array entry, without a wrapping element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Control")]
        public ParametersControl[] Control
        {
            get
            {
                return this.controlField;
            }
            set
            {
                this.controlField = value;
            }
        }
    }
}
