/*
 * Creates and saves pending batch process records, deciding their name and whether detail
 * processing starts automatically. Every CreateBatchProcess overload funnels into the private
 * Create. That method builds the record through the public Create, attaches the parameter XML and
 * saves the context. When no auto-start flag is passed, it comes from a checkAutoStartDetail
 * control in the parameter XML, else from the batch process type's setting, else false. Names come
 * from the caller, from a job name plus the time, or from the time, type name and current user's
 * full name.
 */
using System;
using System.Xml.Linq;
using System.Xml.XPath;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using cyviRix.Framework.Util;

namespace cyviRix.FrameworkBO.Batch
{
    public class BatchProcessCreator : IBatchProcessCreator
    {
        /// <summary>
        /// Uses the caller's autoStart as given, so neither the parameter XML nor the type setting
        /// is consulted.
        /// </summary>
        public Guid CreateBatchProcess(
            ObjectContext objectContext,
            Guid batchProcessType,
            string parametersXml,
            string batchName,
            bool autoStart)
        {
            return Create(objectContext, batchProcessType, parametersXml, batchName, autoStart);
        }

        public Guid CreateBatchProcess(
            ObjectContext objectContext,
            Guid batchProcessType,
            string parametersXml,
            string batchName)
        {
            var autoStart = IsAutoStart(batchProcessType, parametersXml, objectContext);
            return Create(objectContext, batchProcessType, parametersXml, batchName, autoStart);
        }

        /// <summary>
        /// Opens its own object context, and Create saves before the using block disposes it.
        /// </summary>
        public Guid CreateBatchProcessFromJob(
            IDBContext dbContext,
            Guid batchProcessType,
            string parametersXml,
            string jobName)
        {
            using (var objectContext = dbContext.GetObjectContext("BatchProcessCreator.CreateBatchProcess"))
            {
                var autoStart = IsAutoStart(batchProcessType, parametersXml, objectContext);
                // This is a separate DateTime.Now read, so the time in the name can differ
                // slightly from the CreatedDateTime that Create sets later.
                var batchName = CreateBatchNameForJob(jobName, DateTime.Now);
                return Create(objectContext, batchProcessType, parametersXml, batchName, autoStart);
            }
        }

        /// <summary>
        /// Returns an unsaved object with Status Pending and no parameters or summary; callers that
        /// need it stored must call SaveChanges on the same context.
        /// </summary>
        public BatchProcess Create(
            ObjectContext objectContext,
            Guid batchProcessType,
            bool autoStartDetail,
            string batchName,
            Guid currentUserGuid)
        {
            var batchProcessUid = Guid.NewGuid();

            var batchProcessFactory = new BatchProcessFactory(objectContext);
            var batchProcess = batchProcessFactory.CreateObject(batchProcessUid);
            batchProcess.BatchProcessTypeUid = batchProcessType;
            batchProcess.Status = BatchProcess.Statuss.Pending;
            batchProcess.AutoStartDetail = autoStartDetail;
            batchProcess.Parameters = null;
            batchProcess.SummaryXml = null;
            batchProcess.CreatedDateTime = DateTime.Now;
            if (!string.IsNullOrEmpty(batchName))
            {
                batchProcess.Name = batchName;
            }
            else
            {
                // A null or empty batchName falls back to a generated name built from the
                // CreatedDateTime just assigned.
                batchProcess.Name = CreateBatchName(objectContext, batchProcessType, batchProcess.CreatedDateTime, currentUserGuid);
            }

            return batchProcess;
        }

        private Guid Create(
            ObjectContext objectContext,
            Guid batchProcessType,
            string parametersXml,
            string batchName,
            bool autoStart)
        {
            var currentUserGuid = ServerRuntimeContext.CurrentUser;
            var batchProcess = Create(objectContext, batchProcessType, autoStart, batchName, currentUserGuid);
            // An empty parameter string is stored as null, matching what the public Create left in
            // place.
            batchProcess.Parameters = !string.IsNullOrEmpty(parametersXml) ? parametersXml : null;
            objectContext.SaveChanges();
            return batchProcess.BatchProcessUid;
        }

        private bool IsAutoStart(
            Guid batchProcessType,
            string parametersXml,
            ObjectContext objectContext)
        {
            // A control in the parameter XML takes precedence over the type's default, even when
            // it says false.
            var autoStart = GetAutoStartDetailFromXmlIfPresent(parametersXml);
            if (!autoStart.HasValue)
            {
                autoStart = GetAutoStartDetail(objectContext, batchProcessType);
            }

            // Never null here, because the fallback returns a plain bool.
            return autoStart.Value;
        }

        private bool? GetAutoStartDetailFromXmlIfPresent(string parametersXml)
        {
            // XDocument.Parse throws on null, empty or malformed input; null or empty parameter
            // text is treated as having no auto-start control.
            if (string.IsNullOrEmpty(parametersXml))
            {
                return null;
            }

            var doc = XDocument.Parse(parametersXml);
            // Looks only at direct Control children of the root whose Name attribute matches,
            // taking the first one.
            var xNode = doc.Root?.XPathSelectElement("./Control[@Name='checkAutoStartDetail']");
            if (xNode == null)
            {
                return null;
            }

            var result = false;
            // TryParse accepts "true" or "false" in any case; other text such as "yes" leaves
            // result false.
            bool.TryParse(xNode.Attribute("Value").Value, out result);

            return result;
        }

        private bool GetAutoStartDetail(ObjectContext objectContext, Guid batchProcessType)
        {
            var listBatchProcessTypeFactory = new ListBatchProcessTypeFactory(objectContext);
            var listBatchProcessTypeList = listBatchProcessTypeFactory.FindObject(batchProcessType);
            // An unknown type id yields no auto-start rather than an error.
            if (listBatchProcessTypeList == null)
            {
                return false;
            }

            return listBatchProcessTypeList.AutoStartDetail;
        }

        private static string CreateBatchName(
            ObjectContext objectContext, 
            Guid batchProcessType, 
            DateTime creationDate,
            Guid currentUserGuid)
        {
            var listBatchProcessTypeFactory = new ListBatchProcessTypeFactory(objectContext);
            var batchProcessTypeObject = listBatchProcessTypeFactory.FindObject(batchProcessType);

            var personFactory = new PersonFactory(objectContext);
            var person = personFactory.FindObject(currentUserGuid);

            // "g" gives the short date and short time in the current culture, and the person's
            // name is omitted when the user has no Person record.
            var batchNameString = creationDate.ToString("g") + " " + batchProcessTypeObject.Name + (person != null ? " " + person.FullName : string.Empty);

            return batchNameString.Truncate(100);
        }

        private string CreateBatchNameForJob(string jobName, DateTime createdDateTime)
        {
            // For jobName "Nightly" this yields "Nightly" followed by the short date and time and
            // then "Job", passed through Truncate(100) like generated names.
            return $"{jobName} {createdDateTime:g} Job".Truncate(100);
        }
    }
}
