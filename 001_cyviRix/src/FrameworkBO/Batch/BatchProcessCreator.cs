/*
 * Creates and saves one batch-process record per call, then starts building its summary. Each
 * public entry first stamps CreatedDateTime. It then takes the auto-start flag as given, or reads
 * it from the parameters XML with the batch type's own setting as fallback. Finally it hands off
 * to the private Create, which builds the record through the public Create overload, attaches the
 * parameters, saves the context and starts summary generation. The job entry opens and disposes
 * its own ObjectContext, while the other entries use the caller's. Because CreatedDateTime is
 * instance state, the public Create overload reuses whatever time the last entry stamped.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.BatchProcessHandlers;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Batch
{
    public class BatchProcessCreator
    {
        /// <summary>
        /// Set by each public CreateBatchProcess method before any record is built. It becomes the
        /// record's creation time and feeds both naming schemes. Until one of those methods runs,
        /// it holds DateTime's default value.
        /// </summary>
        public DateTime CreatedDateTime { get; private set;  }

        public void CreateBatchProcess(ObjectContext objectContext, Guid batchProcessType, string parametersXml, string batchName, bool autoStart)
        {
            CreatedDateTime = DateTime.Now;
            Create( objectContext, batchProcessType, parametersXml, batchName, autoStart);
        }

        public void CreateBatchProcess(ObjectContext objectContext, Guid batchProcessType, string parametersXml, string batchName)
        {
            CreatedDateTime = DateTime.Now;

            // No flag is passed here, so IsAutoStart resolves it before the record exists.
            var autoStart = IsAutoStart(batchProcessType, parametersXml, objectContext);
            Create(objectContext, batchProcessType, parametersXml, batchName, autoStart);
        }

        public void CreateBatchProcessFromJob(IDBContext dbContext, Guid batchProcessType, string parametersXml, string jobName)
        {
            CreatedDateTime = DateTime.Now;

            using (ObjectContext objectContext = dbContext.GetObjectContext("BatchProcessCreator.CreateBatchProcess", true)) // true sets the ReportConnectionString to an updateable connection 
            {
                bool autoStart = IsAutoStart(batchProcessType, parametersXml, objectContext);
                // Job batches always get a generated job name, because no caller-supplied name
                // reaches the record on this path.
                string batchName = CreateBatchNameForJob(jobName);
                Create(objectContext, batchProcessType, parametersXml, batchName, autoStart);
            } 
        }

        /// <summary>
        /// Shared tail of every public entry. The record is built and given the parameters, with an
        /// empty string stored as null, then saved. Summary generation starts only after the save
        /// and receives just the new uid and the user.
        /// </summary>
        private void Create(ObjectContext objectContext, Guid batchProcessType, string parametersXml, string batchName, bool autoStart)
        {
            Guid currentUserGuid = ServerRuntimeContext.CurrentUser;
            BatchProcess batchProcess = Create(objectContext, batchProcessType, autoStart, batchName, currentUserGuid);
            batchProcess.Parameters = (!string.IsNullOrEmpty(parametersXml)) ? parametersXml : null;
            objectContext.SaveChanges(true, 30);
            GenerateSummaryForBatch(batchProcess.BatchProcessUid, currentUserGuid);
        }

        /// <summary>
        /// The parameters XML wins over the type's stored setting. The type is consulted only when
        /// the XML gives no answer, for example when there is no Control named
        /// checkAutoStartDetail.
        /// </summary>
        private bool IsAutoStart(Guid batchProcessType, string parametersXml, ObjectContext objectContext)
        {
            bool? isAutoStart = GetAutoStartDetailFromXmlIfPresent(parametersXml);
            if (!isAutoStart.HasValue)
            {
                isAutoStart = GetAutoStartDetail(objectContext, batchProcessType);
            }
            return isAutoStart.Value;
        }

        private bool? GetAutoStartDetailFromXmlIfPresent(string parametersXml)
        {
            if (string.IsNullOrEmpty(parametersXml))
            {
                return null;
            }

            XDocument xdoc = XDocument.Parse(parametersXml);

            XElement checkAutoStartDetail = xdoc.Root != null ? xdoc.Root.XPathSelectElement("./Control[@Name='checkAutoStartDetail']") : null;
            if (checkAutoStartDetail == null)
            {
                return null;
            }

            // Any Value that bool.TryParse rejects leaves false. "True" or "true" give true, while
            // "yes" or "1" give false.
            bool autoStart = false;
            bool.TryParse(checkAutoStartDetail.Attribute("Value").Value, out autoStart);
            return autoStart;
        }

        private bool GetAutoStartDetail(ObjectContext objectContext, Guid batchProcessType)
        {
            ListBatchProcessTypeFactory factory = new ListBatchProcessTypeFactory(objectContext);
            ListBatchProcessType batchProcessSelected = factory.FindObject(batchProcessType);

            // An unknown type uid means no auto-start.
            if (batchProcessSelected == null)
            {
                return false;
            }

            return batchProcessSelected.AutoStartDetail;
        }

        /// <summary>
        /// Builds an unsaved NotStarted record with a fresh uid. Parameters and summary start as
        /// null, so the caller must set the parameters and save. A null or empty name is replaced
        /// by a generated one.
        /// </summary>
        public BatchProcess Create(ObjectContext objectContext, Guid batchProcessType, bool autoStartDetail, string batchName,Guid currentUserGuid)
        {
            var batchProcessGuid = Guid.NewGuid();
            BatchProcessFactory batchProcessFactory = new BatchProcessFactory(objectContext);
            BatchProcess batchProcess = batchProcessFactory.CreateObject(batchProcessGuid);
            batchProcess.BatchProcessTypeUid = batchProcessType;
            batchProcess.Status = BatchProcess.Statuss.NotStarted;
            batchProcess.AutoStartDetail = autoStartDetail;
            batchProcess.Parameters = null;
            batchProcess.SummaryXml = null;
            batchProcess.CreatedDateTime = CreatedDateTime;

            if (!string.IsNullOrEmpty(batchName))
            {
                batchProcess.Name = batchName;
            }
            else
            {
                batchProcess.Name = CreateBatchName(objectContext, batchProcessType, batchProcess.CreatedDateTime, currentUserGuid);
            }

            return batchProcess;
        }

        private static string CreateBatchName(ObjectContext objectContext, Guid batchProcessType, DateTime creationDate, Guid currentUserGuid)
        {
            var listBatchProcessTypeFactory = new ListBatchProcessTypeFactory(objectContext);
            var batchProcessSelected = listBatchProcessTypeFactory.FindObject(batchProcessType);
            var personFactory = new PersonFactory(objectContext);
            var user = personFactory.FindObject(currentUserGuid);
            // The name is the creation time in the general short format, a space, and the type's
            // name, followed by the user's full name, or by nothing when the person is not found.
            // At most 100 characters are kept.
            var name = creationDate.ToString("g") + " " + batchProcessSelected.Name + (user != null ? user.FullName : string.Empty);
            return name.Truncate(100);
        }

        private string CreateBatchNameForJob(string jobName)
        {
            // Job names put the job name first, then the time, then the word Job; "Nightly" gives
            // "Nightly <time> Job". These are also cut to 100 characters.
            var name = jobName + " " + CreatedDateTime.ToString("g") + " Job";
            return name.Truncate(100);
        }

        /// <summary>
        /// Whichever branch runs, the record is already saved. In the client branch the returned
        /// task is not awaited, so Create returns before the summary is finished.
        /// </summary>
        private void GenerateSummaryForBatch(Guid batchProcessUid, Guid currentUserGuid)
        {
            //generate the summary in the background so it is available when get back in the UI (or immediately if executing on server)
            // If Current RuntimeContext is null, it means that we are executing on the Business Tier (or Server as we refer to it). Hence the call from UI is async whereas the call from server will be sync.
            if (ClientRuntimeContext.CurrentRuntimeContext == null)
            {
                //Synchronous i.e on server
                new BatchProcessServiceFactory().GenerateSummary(PRMServerContext.Current, batchProcessUid, currentUserGuid);
            }
            else
            {
                //Asynchronous i.e on UI 
                var task = BatchProcessServiceFactory.GenerateSummaryAsync(ClientRuntimeContext.CurrentRuntimeContext, batchProcessUid, currentUserGuid);
            }
            
        }
    }
}
