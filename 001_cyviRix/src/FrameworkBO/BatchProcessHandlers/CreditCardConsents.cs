/*
 * Handles a batch process of credit card consents. The summary step reloads the batch process from
 * its view. It writes the status, counts and identity as attributes of a summary element and nests
 * the parameter XML under it. Each detail is then passed to CreditCardConsentBatchProcessHelper
 * together with an EZPayProcessor built on the detail's own database. Detail generation does
 * nothing here, and afterwards the batch is set to Pending. The protected helpers read Control
 * elements by their Name attribute from a parameter XML document and build SQL condition text,
 * joining conditions with AND through AppendWhere.
 */
using FrameworkBO.Util.CreditCard;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Linq;
using System.Threading;
using System.Xml.XPath;
using System.Xml.Linq;
using System.Text;

namespace FrameworkBO.BatchProcessHandlers
{
    /// <summary>
    /// Processes a BatchProcess containing credit card consent information.
    /// The EZPay API is used to save the data.
    /// </summary>
    public class CreditCardConsents : IGenerateBatchProcessDetailHandlers, IBatchProcessHandlers
    {
        /// <summary>
        /// The values come from the ViewBatchProcess row rather than from batchProcess itself. The
        /// totals use the nullable properties, and XElement.SetAttributeValue writes no attribute
        /// for a null value, so a total that is not set is absent rather than written as zero.
        /// </summary>
        public void GenerateSummaryInfo(BatchProcess batchProcess)
        {
            // Read the full data
            var bpFull = batchProcess.Context.GetObjectFromTable<ViewBatchProcess>(batchProcess.BatchProcessUid, ObjectContext.LoadRules.CurrentSharedOrNew);
            var xd = new XDocument();
            var root = new XElement("summary");
            xd.Add(root);
            root.SetAttributeValue("Status", bpFull.Status);
            root.SetAttributeValue("RunMode", bpFull.RunMode);
            root.SetAttributeValue("TotalGeneratedItems", bpFull.TotalGeneratedItemsNull);
            root.SetAttributeValue("TotalCompletedItems", bpFull.TotalCompletedItemsNull);
            root.SetAttributeValue("TotalErrors", bpFull.TotalErrorItemsNull);
            root.SetAttributeValue("TotalDetailItems", bpFull.TotalDetailItemsNull);
            root.SetAttributeValue("CreatedDateTime", bpFull.CreatedDateTime);
            root.SetAttributeValue("Name", bpFull.Name);
            root.SetAttributeValue("Archive", bpFull.Archive);
            root.SetAttributeValue("BatchProcessType", bpFull.BatchProcessType);
            root.SetAttributeValue("BatchProcessUid", bpFull.BatchProcessUid);

            // Append the control information panel
            if (!String.IsNullOrEmpty(batchProcess.Parameters))
            {
                // The parameter text must be a well-formed XML document, or XDocument.Parse throws
                // and SummaryXml is not set; its root element is copied in as a child of summary.
                root.Add(XDocument.Parse(batchProcess.Parameters).Root);
            }
            batchProcess.SummaryXml = root.ToString();
        }

        // Process the patient consent
        public bool GenerateDetailInfo(BatchProcessDetail batchProcessDetail)
        {
            // The casts assume the detail's data store is an ISqlDataStore; any other store throws
            // InvalidCastException. A new context and processor are created for every detail.
            IDBContext dbContext = new DBContext(((ISqlDataStore)batchProcessDetail.Context.DbDataStore).DatabaseServer, ((ISqlDataStore)batchProcessDetail.Context.DbDataStore).Database);
            ICreditCardProcessor creditCardProcessor = new EZPayProcessor(dbContext);
            CreditCardConsentBatchProcessHelper.ProcessBatchDetail(batchProcessDetail, creditCardProcessor);
            // The result is true whenever the helper returns; a failure reaches the caller only as
            // an exception.
            return true;
        }

        /// <summary>
        /// This handler produces no details of its own and removes no extra data, so these three
        /// hooks are empty.
        /// </summary>
        public void GenerateBatchProcessDetail(BatchProcess batchProcess, Guid userUid, CancellationToken ct)
        {
        }

        public void CompletedDetailGeneration(BatchProcess batchProcess)
        {
        }

        public void DeleteBatchProcessTypeSpecificData(BatchProcess batchProcess)
        {
        }

        public void SetStatusAfterDetailGeneration(BatchProcess batchProcess)
        {
            // Once detail generation ends, the batch waits in Pending whatever its status was
            // before.
            batchProcess.Status = BatchProcess.Statuss.Pending;
        }

        public IBatchProcessPreviewSummaryResult PreviewGenerateSummary(ListBatchProcessType batchProcessType, string parametersAsXml, Guid userUid, CancellationToken ct)
        {
            // Previewing a summary is not supported for this type; every call throws.
            throw new NotImplementedException("CreditCardConsents.PreviewGenerateSummary");
        }

        /// <summary>
        /// Turns a semicolon-separated list into a SQL comparison suffix with single quotes
        /// doubled: "a" gives " = 'a'" and "a;b" gives " IN ('a', 'b')". An empty string still
        /// gives " = ''", and a trailing semicolon adds an empty '' entry.
        /// </summary>
        protected string GenerateFindWhere(string s)
        {
            var bits = s.Split(';');
            if (bits.Length == 1)
            {
                return String.Format(" = '{0}'", bits[0].Replace("'", "''"));
            }

            var sb = new StringBuilder();
            foreach (var bit in bits)
            {
                if (sb.Length > 0)
                {
                    sb.Append(", ");
                }
                sb.AppendFormat("'{0}'", bit.Replace("'", "''"));
            }
            return String.Format(" IN ({0})", sb.ToString());
        }

        /// <summary>
        /// Reads the Guid attribute of the named control; if it is not empty, fills condition with
        /// the suffix above. For example, "ProviderUid {0}" with "g1;g2" appends "ProviderUid IN
        /// ('g1', 'g2')". A missing control or an empty Guid appends nothing.
        /// </summary>
        protected void GenerateFindWhere(XDocument xd, string controlName, StringBuilder where, string condition)
        {
            var guidNode = xd.Root.XPathSelectElement("./Control[@Name='" + controlName + "']");
            var guid = guidNode == null ? (string)null : (string)guidNode.Attribute("Guid");
            if (!String.IsNullOrEmpty(guid))
            {
                AppendWhere(where, condition, GenerateFindWhere(guid));
            }
        }

        /// <summary>
        /// Returns a birth date condition for the ages in textAgeFrom and textAgeTo, or null when
        /// both are empty or neither bound yields a date.
        /// </summary>
        protected string GenerateAgeWhere(XDocument xd)
        {
            var ageFromNode = xd.Root.XPathSelectElement("./Control[@Name='textAgeFrom']");
            var ageFrom = ageFromNode == null ? (string)null : (string)ageFromNode.Attribute("Value");
            var ageToNode = xd.Root.XPathSelectElement("./Control[@Name='textAgeTo']");
            var ageTo = ageToNode == null ? (string)null : (string)ageToNode.Attribute("Value");
            if (String.IsNullOrEmpty(ageFrom) && String.IsNullOrEmpty(ageTo))
            {
                return null;
            }

            var timeTypeNode = xd.Root.XPathSelectElement("./Control[@Name='findTimeType']");
            var timeTypeUidStr = timeTypeNode == null ? (string)null : (string)timeTypeNode.Attribute("Guid");
            Guid timeTypeUid;
            if (!Guid.TryParse(timeTypeUidStr, out timeTypeUid))
            {
                // The time type is demanded only once an age bound is given; a missing or
                // unparsable findTimeType Guid throws.
                throw new ArgumentException("The TimeTypeUid must be specified");
            }

            var from = PrmDateTimeUtil.GetDateFromToday(ageFrom, timeTypeUid);
            var to = PrmDateTimeUtil.GetDateFromToday(ageTo, timeTypeUid);

            // Because birth date grows as it gets closer to today, have to swap the dates and < > operators
            if (from.HasValue && to.HasValue)
            {
                // Each bound is turned into a date in the past by PrmDateTimeUtil; the upper age
                // gives the earlier date, so it forms the lower end of the birth date range.
                return string.Format("[per].[Birthdate] >= '{0}' AND [per].[Birthdate] < '{1}'", to.Value.ToShortDateString(), from.Value.ToShortDateString());
            }
            else if (from.HasValue)
            {
                // With only the lower age, the birth date must be before its date.
                // ToShortDateString follows the current culture, so the date text does too.
                return string.Format("[per].[Birthdate] < '{0}'", from.Value.ToShortDateString());
            }
            else if (to.HasValue)
            {
                // With only the upper age, the birth date must be on or after its date.
                return string.Format("[per].[Birthdate] >= '{0}'", to.Value.ToShortDateString());
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Adds a patient subquery over visits filtered by provider, date range and service site.
        /// Nothing is added unless a date, a provider or a service site is given.
        /// </summary>
        protected void GenerateVisitWhere(XDocument xd, StringBuilder where)
        {
            var visitTimespanNode = xd.Root.XPathSelectElement("./Control[@Name='visitTimespan']");
            var visitStart = visitTimespanNode == null ? (string)null : (string)visitTimespanNode.Attribute("StartDate");
            var visitEnd = visitTimespanNode == null ? (string)null : (string)visitTimespanNode.Attribute("EndDate");

            DateTime? visitStartDate = null;
            if (!String.IsNullOrEmpty(visitStart))
            {
                DateTime vStart;
                // DateTime.TryParse uses the current culture. Text that does not parse throws,
                // while an empty attribute leaves that end of the range open.
                if (!DateTime.TryParse(visitStart, out vStart))
                {
                    throw new ArgumentException("Invalid start date " + visitStart);
                }

                visitStartDate = vStart;
            }

            DateTime? visitEndDate = null;
            if (!String.IsNullOrEmpty(visitEnd))
            {
                DateTime vEnd;
                if (!DateTime.TryParse(visitEnd, out vEnd))
                {
                    throw new ArgumentException("Invalid end date " + visitEnd);
                }

                visitEndDate = vEnd;
            }

            var findProviderNode = xd.Root.XPathSelectElement("./Control[@Name='findProvider']");
            var providerGuid = findProviderNode == null ? (string)null : (string)findProviderNode.Attribute("Guid");
            // A true radioRendering value matches visits on RenderingProviderUid instead of
            // ProviderUid; a missing value counts as false.
            var renderingProviderRadio = GetCheckbox(xd, "radioRendering", false);

            // Find service site
            var findServiceSiteNode = xd.Root.XPathSelectElement("./Control[@Name='findServiceSite']");
            var serviceSiteGuid = findServiceSiteNode == null ? (string)null : (string)findServiceSiteNode.Attribute("Guid");

            // With no date, no provider and no service site there is nothing to filter on, so no
            // visit subquery is added.
            if (visitStartDate == null && visitEndDate == null && String.IsNullOrEmpty(providerGuid) && String.IsNullOrEmpty(serviceSiteGuid))
            {
                return;
            }

            var whereVisit = new StringBuilder();

            if (!String.IsNullOrEmpty(providerGuid))
            {
                AppendWhere(whereVisit, renderingProviderRadio ? "RenderingProviderUid {0}" : "ProviderUid {0}", GenerateFindWhere(providerGuid));
            }

            if (visitStartDate.HasValue)
            {
                // The nullable DateTime is written in its default text form, which includes the
                // time of day and follows the current culture.
                AppendWhere(whereVisit, "VisitDate >= '{0}'", visitStartDate);
            }

            if (visitEndDate.HasValue)
            {
                AppendWhere(whereVisit, "VisitDate <= '{0}'", visitEndDate);
            }


            if (!String.IsNullOrEmpty(serviceSiteGuid))
            {
                AppendWhere(whereVisit, "ServiceSiteUid {0}", GenerateFindWhere(serviceSiteGuid));
            }

            // whereVisit is formatted through its ToString, so the subquery holds each visit
            // condition on its own line, joined by AND. For example, a provider and a start date
            // give "ProviderUid = 'g'" and then "AND VisitDate >= '...'".
            AppendWhere(where, "pat.[PersonUid] IN (SELECT [PatientUid] FROM Visit WHERE {0})", whereVisit);
        }

        /// <summary>
        /// Adds a patient subquery over visit diagnoses that match the Code09 and Code10 attributes
        /// of findDiagnosis, with quotes doubled. When both codes are given, either code matches;
        /// with neither, nothing is added.
        /// </summary>
        protected void GeneratePatientDxWhere(XDocument xd, StringBuilder where)
        {
            // Find ICD
            var findDxNode = xd.Root.XPathSelectElement("./Control[@Name='findDiagnosis']");
            var icd09Code = findDxNode == null ? (string)null : (string)findDxNode.Attribute("Code09");
            var icd10Code = findDxNode == null ? (string)null : (string)findDxNode.Attribute("Code10");

            if (String.IsNullOrEmpty(icd09Code) && String.IsNullOrEmpty(icd10Code))
            {
                return;
            }

            if (!String.IsNullOrEmpty(icd09Code) && !String.IsNullOrEmpty(icd10Code))
            {
                AppendWhere(where, "pat.[PersonUid] IN (SELECT v.[PatientUid] FROM Visit v INNER JOIN VisitDiagnosis vd ON v.VisitUid = vd.VisitUid WHERE vd.Code = '{0}' OR vd.Code10 = '{1}')", icd09Code.Replace("'", "''"), icd10Code.Replace("'", "''"));
            }
            else if (!String.IsNullOrEmpty(icd09Code))
            {
                AppendWhere(where, "pat.[PersonUid] IN (SELECT v.[PatientUid] FROM Visit v INNER JOIN VisitDiagnosis vd ON v.VisitUid = vd.VisitUid WHERE vd.Code = '{0}')", icd09Code.Replace("'", "''"));
            }
            else
            {
                AppendWhere(where, "pat.[PersonUid] IN (SELECT v.[PatientUid] FROM Visit v INNER JOIN VisitDiagnosis vd ON v.VisitUid = vd.VisitUid WHERE vd.Code10 = '{0}')", icd10Code.Replace("'", "''"));
            }
        }

        /// <summary>
        /// Reads the Value attribute of the named control as a bool. A missing control or an empty
        /// value returns defaultValue. bool.TryParse accepts "true" or "false" in any letter case,
        /// and any other text throws ArgumentException naming the control.
        /// </summary>
        protected bool GetCheckbox(XDocument xd, string controlName, bool defaultValue)
        {
            var providerRadioNode = xd.Root.XPathSelectElement("./Control[@Name='" + controlName + "']");
            var providerSrp = providerRadioNode == null ? (string)null : (string)providerRadioNode.Attribute("Value");
            if (String.IsNullOrEmpty(providerSrp))
            {
                return defaultValue;
            }

            bool renderingProviderRadio;
            if (!bool.TryParse(providerSrp, out renderingProviderRadio))
            {
                throw new ArgumentException("Could not read the value for " + controlName + " it was " + providerSrp);
            }

            return renderingProviderRadio;
        }

        /// <summary>
        /// Every condition after the first gets an "AND " prefix, and each ends with a newline, so
        /// the next prefix starts a fresh line.
        /// </summary>
        protected void AppendWhere(StringBuilder where, string condition, params object[] values)
        {
            if (where.Length > 0)
            {
                where.Append("AND ");
            }

            // Without values the condition is appended as it stands, so braces in it are not read
            // as format items.
            if (values == null || values.Length == 0)
            {
                where.AppendLine(condition);
            }
            else
            {
                where.AppendFormat(condition, values).AppendLine();
            }
        }
    }
}
