/*
 * Runs the patient marketing batch process type: it turns the XML in a batch process's Parameters
 * into detail rows, intermediate XML, per-detail XML and a summary, and sends the "send
 * notifications" staging action to a command. GenerateBatchProcessDetail runs first:
 * BatchProcessDetailCreator builds the rows, then the creation query and send parameters are
 * stored in IntermediateXml. GenerateDetailInfo then fills each detail with its patient's uid and
 * name, and CompletedDetailGeneration writes the summary from the process and its view record.
 * Parameters is parsed again at each of these steps rather than shared between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml.Linq;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.BatchProcessing.Interfaces;
using cyviRix.FrameworkBO.Services.BatchProcessing.Models;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Util.BatchProcessing.PatientMarketing;
using System.Collections;
using System.Linq.Expressions;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.PatientMarketing {
    /// <summary>
    /// Implements both the detail generation and the staging parts of the batch process handler
    /// contract for patient marketing.
    /// </summary>
    public class PatientMarketingBatchProcessHandler : IGenerateBatchProcessDetailStagingHandler {
        #region IGenerateBatchProcessDetailHandlers Members

        public void GenerateBatchProcessDetail(BatchProcess batchProcess, Guid userUid, CancellationToken ct) {
            // Null or empty Parameters gives a document with no root, which the next check
            // rejects; text that is not well-formed XML throws from Parse before that check.
            XDocument xd = string.IsNullOrEmpty(batchProcess.Parameters) ? new XDocument() : XDocument.Parse(batchProcess.Parameters);
            if (xd.Root == null) {
                throw new ArgumentNullException("batchProcess", "Expected XML in Parameters is null or invalid");
            }
            var creator = new BatchProcessDetailCreator();
            BatchProcessDetailCreator.CreationResults creationResults = creator.Create(batchProcess.Context, xd, batchProcess.BatchProcessUid, userUid, ct);
            // On cancellation it returns quietly, with no IntermediateXml written and no "no
            // patients" error raised.
            if (ct.IsCancellationRequested) {
                return;
            }

            try {
                // IntermediateXml is written before the row count is checked, so a run that finds
                // zero patients still records its query and send parameters.
                CreateIntermediateXml(batchProcess, creationResults.Query);
                if (creationResults.Rows > 0)
                    return;
                throw new BatchProcessException("No Patients found with data matching the specified criteria. No batch details generated.");
            } catch (BatchProcessException) {
                batchProcess.Context.SaveChanges(true, 30, null, null);
                throw;
            }
        }

        public bool GenerateDetailInfo(BatchProcessDetail batchProcessDetail) {
            var creator = new PatientMarketingBatchDetailXml();
            // The detail's own Uid is used as the patient's person uid, so each detail row is
            // keyed by the patient it stands for.
            var person = FindPerson(batchProcessDetail.Context, batchProcessDetail.Uid);
            creator.PatientUid = person.PersonUid;
            creator.PatientName = person.FullName;
            var detailXml = creator.ToXElementWithoutNamespaces();
            batchProcessDetail.DetailXml = detailXml.ToString();
            // Always reports success; lookup problems surface as exceptions rather than a false
            // return.
            return true;
        }
        public void CompletedDetailGeneration(BatchProcess batchProcess) {
            GenerateSummaryInfo(batchProcess);
        }
        public void SetStatusAfterDetailGeneration(BatchProcess batchProcess) {
            // Status becomes Completed whatever happened during detail generation.
            batchProcess.Status = BatchProcess.Statuss.Completed;
        }

        public void GenerateSummaryInfo(BatchProcess batchProcess) {
            // The item and error totals come from the view record with the same BatchProcessUid,
            // not from the BatchProcess itself.
            ViewBatchProcess viewBatchProcess = batchProcess.Context.GetObjectFromTable<ViewBatchProcess>(batchProcess.BatchProcessUid, ObjectContext.LoadRules.Exception);
            XDocument document = new XDocument();
            var summaryXml = new XElement("summary");
            document.Add(summaryXml);
            summaryXml.SetAttributeValue("Status", batchProcess.Status);
            summaryXml.SetAttributeValue("RunMode", batchProcess.RunMode);
            // SetAttributeValue with a null value removes the attribute, so a total that is null
            // is left out of the summary instead of written as empty.
            summaryXml.SetAttributeValue("TotalGeneratedItems", viewBatchProcess.TotalGeneratedItemsNull);
            summaryXml.SetAttributeValue("TotalCompletedItems", viewBatchProcess.TotalCompletedItemsNull);
            summaryXml.SetAttributeValue("TotalErrors", viewBatchProcess.TotalErrorItemsNull);
            summaryXml.SetAttributeValue("TotalDetailItems", viewBatchProcess.TotalDetailItemsNull);
            summaryXml.SetAttributeValue("CreatedDateTime", viewBatchProcess.CreatedDateTime);
            summaryXml.SetAttributeValue("Name", viewBatchProcess.Name);
            summaryXml.SetAttributeValue("Archive", viewBatchProcess.Archive);
            summaryXml.SetAttributeValue("BatchProcessType", viewBatchProcess.BatchProcessType);
            summaryXml.SetAttributeValue("BatchProcessUid", viewBatchProcess.BatchProcessUid);
            if (!string.IsNullOrEmpty(batchProcess.Parameters)) {
                // The whole parameters root element is copied into the summary as a child. Unlike
                // the other parsers here, a Parameters string with no root is not rejected.
                summaryXml.Add(XDocument.Parse(batchProcess.Parameters).Root);
            }
            batchProcess.SummaryXml = summaryXml.ToString();
        }

        public void DeleteBatchProcessTypeSpecificData(BatchProcess batchProcess) {
        }
        #endregion

        public IBatchProcessPreviewSummaryResult PreviewGenerateSummary(ListBatchProcessType batchProcessType, string parametersAsXml, Guid userUid, CancellationToken ct) {
            // Preview is not supported for this batch type, and any call fails.
            throw new NotImplementedException("PatientMarketingBatchProcessHandler.PreviewGenerateSummary");
        }

        #region IBatchProcessDetailStagingHandler Members

        public cyviRix.Framework.Interfaces.ActionResult StagingBatchProcessDetail(IDBContext dbContext, BatchProcessStagingRequest batchProcessStagingRequest, CancellationToken ct) {
            // The action is lowercased first, so "Send Notifications" in any casing matches. Every
            // other action throws.
            switch (batchProcessStagingRequest.Action.ToLowerInvariant()) {
                case "send notifications":
                    return StageSendNotifications(dbContext, batchProcessStagingRequest, ct);
                default:
                    throw new InvalidOperationException("BatchProcess Patient Marketing - Staging action " + batchProcessStagingRequest.Action + " not supported.");
            }
        }

        /// <summary>
        /// Leaves Status as it was. It only sets DisableParametersReset on the process.
        /// </summary>
        public void SetStatusAfterStaging(BatchProcess batchProcess, string stageAction, ICollection<Guid> batchProcessDetailUids) {
            // Not updating the status.
            batchProcess.DisableParametersReset = true;
        }
        #endregion

        private cyviRix.Framework.Interfaces.ActionResult StageSendNotifications(IDBContext dbContext, BatchProcessStagingRequest batchProcessStagingRequest, CancellationToken ct) {
            // The composition root lives only for this call: it is initialized with the caller's
            // context, resolves the command factory, and is disposed after the command's result is
            // returned.
            using (var acr = new AppServerCompositionRoot()) {
                acr.Initialize(dbContext);
                IPatientMarketingCommandFactory patientMarketingCommandFactory = acr.GetService<IPatientMarketingCommandFactory>();
                var command = patientMarketingCommandFactory.CreateSendNotificationsToPatientCommand(batchProcessStagingRequest);
                var result = command.Execute();
                return result;
            }
        }

        /// <summary>
        /// Gather the Patients and create the Intermediate XML.
        /// </summary>
        private void CreateIntermediateXml(BatchProcess batchProcess, string query) {
            // The braces only group the two property assignments. SendParameters is built from the
            // same Parameters string that the detail creator used.
            var batchProcessIntermediateXml = new PatientMarketingBatchIntermediateXml();
            {
                batchProcessIntermediateXml.SendParameters = GetSendParameters(batchProcess);
                batchProcessIntermediateXml.CreationQuery = query;
            }

            XElement intermediateXml = batchProcessIntermediateXml.ToXElementWithoutNamespaces();
            batchProcess.IntermediateXml = intermediateXml.ToString();
        }

        private Person FindPerson(ObjectContext objectContext, Guid patientUid) {
            var personFactory = new PersonFactory(objectContext);
            Person person = personFactory.FindObject(patientUid);
            return person;
        }

        private void SetBatchProcessDetailError(BatchProcessDetail batchProcessDetail, string errorText) {
            BatchProcessDetailError.SetError(batchProcessDetail, errorText);
            // Besides recording the error text, the detail is deselected.
            batchProcessDetail.Selected = false;
        }

        /// <summary>
        /// Use this method wherever the send parameters are needed.
        /// </summary>
        public PatientMarketingSendParameters GetSendParameters(BatchProcess batchProcess) {
            string parametersXmlAsString = batchProcess.Parameters;
            // Same parse-and-check pattern as GenerateBatchProcessDetail, but a missing root
            // raises ArgumentException here.
            var parametersXml = String.IsNullOrEmpty(parametersXmlAsString)
                ? new XDocument()
                : XDocument.Parse(parametersXmlAsString);
            if (parametersXml.Root == null) {
                throw new ArgumentException("BatchProcessParameterLookup - Expected XML is null or invalid");
            }
            var creator = new PatientMarketingSendParameterCreator();
            // The mapping from the parameters XML to send parameters is left entirely to
            // PatientMarketingSendParameterCreator.
            return creator.Convert(parametersXml);
        }

    }
}
