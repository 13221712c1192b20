using System;
using System.Linq;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Xml;
using System.Xml.Linq;
using cyviRix.Prm.BusinessObject.NonEntityObjects.BehavioralHealth;
using cyviRix.FrameworkBO.Interfaces;
using System.Threading;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Context;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.BehavioralHealth
{
    /// <summary>
    /// Batch handler for behavioral health batches: builds summary xml on the batch, one patient
    /// detail record per detail, and fails the job when no details were created.
    /// </summary>
    public class BehavioralHealthBatchProcessHandler : IGenerateBatchProcessDetailHandlers
    {
        /// <summary>
        /// Generate Behavioral Health Batch summary info.
        /// </summary>
        public void GenerateSummaryInfo(BatchProcess batchProcess)
        {
            //get the ViewBatchProcess record to extract summary info.
            var viewBatchProcess = batchProcess.Context.GetObjectFromTable<ViewBatchProcess>(batchProcess.BatchProcessUid, ObjectContext.LoadRules.WithDependants);

            //create xml document and summary element.
            var document = new XDocument();
            // The summary element is both the document root and the string saved, so the
            // parameters child below lands inside the saved xml.
            var summaryEle = new XElement("summary");
            document.Add(summaryEle);

            //store 
            summaryEle.SetAttributeValue("Status", batchProcess.Status);
            summaryEle.SetAttributeValue("RunMode", batchProcess.RunMode);
            // The ...Null properties are passed as they come; SetAttributeValue removes or omits
            // an attribute whose value is null, so missing counts leave no attribute rather than
            // an empty one.
            summaryEle.SetAttributeValue("TotalGeneratedItems", viewBatchProcess.TotalGeneratedItemsNull);
            summaryEle.SetAttributeValue("TotalCompletedItems", viewBatchProcess.TotalCompletedItemsNull);
            summaryEle.SetAttributeValue("TotalErrors", viewBatchProcess.TotalErrorItemsNull);
            summaryEle.SetAttributeValue("TotalDetailItems", viewBatchProcess.TotalDetailItemsNull);
            summaryEle.SetAttributeValue("CreatedDateTime", viewBatchProcess.CreatedDateTime);
            summaryEle.SetAttributeValue("Name", viewBatchProcess.Name);
            summaryEle.SetAttributeValue("Archive", viewBatchProcess.Archive);
            summaryEle.SetAttributeValue("BatchProcessType", viewBatchProcess.BatchProcessType);
            summaryEle.SetAttributeValue("BatchProcessUid", viewBatchProcess.BatchProcessUid);

            // Parameters are parsed as a full xml document; a non-empty value that is not
            // well-formed xml throws here and no summary is saved.
            if (!string.IsNullOrEmpty(batchProcess.Parameters))
            {
                //get parameters xml from the batchProcess and put it as a child of the summary node.
                summaryEle.Add(XDocument.Parse(batchProcess.Parameters).Root);
            }

            //save the summary xml on the batch process
            batchProcess.SummaryXml = summaryEle.ToString();
        }
        /// <summary>
        /// Generate the Batch Process Detail.  Returns true if the detail was generated.
        /// </summary>
        public bool GenerateDetailInfo(BatchProcessDetail batchProcessDetail)
        {
            //get the retrieve batch detail xml object
            var behavioralHealthBatchDetail = new BehavioralHealthBatchDetailXml();

            //update the info

            // Load Patient
            Person patient = FindPerson(batchProcessDetail.Context, batchProcessDetail.Uid);
            // FindPerson may return null when no person has this uid; this line would then throw
            // before any detail xml is written.
            behavioralHealthBatchDetail.PatientUid = patient.PersonUid;
            behavioralHealthBatchDetail.PatientName = patient.FullName;

            //convert to xml and save in the detail record.
            var detailEle = XElementObjectSerializer.ToXElement(behavioralHealthBatchDetail);
            // The detail holds only patient uid and name; GenerateDetailInfo never returns false,
            // so every detail it reaches counts as generated.
            batchProcessDetail.DetailXml = detailEle.ToString();

            return true;
        }
        /// <summary>
        /// Called after all details were generated and after intermediate progress was set.
        /// </summary>
        public void CompletedDetailGeneration(BatchProcess batchProcess)
        {
            // The intermediate xml is reset to an empty intermediate object before the summary is
            // rebuilt.
            var batchProcessIntermediateXml = new BehavioralHealthBatchIntermediateXml();
            var intermediateEle = XElementObjectSerializer.ToXElement(batchProcessIntermediateXml);
            batchProcess.IntermediateXml = intermediateEle.ToString();

            //generate summary xml again, to update counts.
            GenerateSummaryInfo(batchProcess);
        }
        /// <summary>
        /// Called when BatchProcess details are done being generated.  Sets the Status to 'Generated'.
        /// </summary>
        public void SetStatusAfterDetailGeneration(BatchProcess batchProcess)
        {
            // Only sets the status; saving it is left to the caller.
            batchProcess.Status = BatchProcess.Statuss.Generated;
        }
        /// <summary>
        /// Delete the behavioralHealthBatch specific data.
        /// </summary>
        public void DeleteBatchProcessTypeSpecificData(BatchProcess batchProcess)
        {

        }
        /// <summary>
        /// This method runs in a split thread to generate the BatchProcessDetails. 
        /// </summary>
        public void GenerateBatchProcessDetail(BatchProcess batchProcess, Guid userUid, CancellationToken ct)
        {
            // A separate database context is opened on the same server and database because this
            // runs on its own thread and must not share the batch's object context.
            var dbContext = new DBContext(batchProcess.Context.DbDataStore.DatabaseServer, batchProcess.Context.DbDataStore.Database);
            using (ObjectContext objectContext = dbContext.GetObjectContext("StatementBatchProcessHandler.GenerateBatchProcessDetail"))
            {
                var creator = new BatchProcessDetailCreator();

                //if cooperative cancellation was requested, close object context and exit.
                if (ct.IsCancellationRequested)
                {
                    // Returning inside the using block still disposes the object context.
                    return;
                }
                //---- PART 1, generate meta info about each patient.
                creator.Create(objectContext, batchProcess, userUid, ct);

                //check for errors..
                //throw exception so that job is killed.
                BatchProcessDetail m = new BatchProcessDetailFactory(objectContext).FindFirst("BatchProcessUid", batchProcess.BatchProcessUid);
                // Zero details after creation means nothing matched; throwing kills the job
                // instead of leaving an empty batch marked as generated.
                if (m == null)
                {
                    throw new BatchProcessException("No Patients found with data matching the specified criteria. No batch details generated.");
                }
            }
        }
        /// <summary>
        /// Returns summary xml displayed on the preview screen.
        /// </summary>
        /// <param name="batchProcessType"></param>
        /// <param name="parametersAsXml"></param>
        /// <returns>Returns XElement summary xml</returns>
        public IBatchProcessPreviewSummaryResult PreviewGenerateSummary(ListBatchProcessType batchProcessType, string parametersAsXml, Guid userUid, CancellationToken ct)
        {
            // Preview is not offered for this batch type; any caller gets NotImplementedException.
            throw new NotImplementedException("BehavioralHealthBatchProcessHandler.PreviewGenerateSummary");
        }
        /// <summary>
        /// Find Person using personUid
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="patientUid"></param>
        /// <returns></returns>
        private Person FindPerson(ObjectContext objectContext, Guid patientUid)
        {
            PersonFactory factory = new PersonFactory(objectContext);
            return factory.FindObject(patientUid);
        }
        /// <summary>
        /// Sets an Error for the detail object and unselects it.
        /// </summary>
        /// <param name="batchProcessDetail"></param>
        /// <param name="errorText"></param>
        private void SetBatchProcessDetailError(BatchProcessDetail batchProcessDetail, string errorText)
        {
            BatchProcessDetailError.SetError(batchProcessDetail, errorText);
            // Unselecting keeps the failed detail out of later processing of selected details.
            batchProcessDetail.Selected = false;
        }
    }
}
