/*
 * Batch process handler for EHI extracts. GenerateBatchProcessDetail reads the XML Parameters of
 * the batch process, turns its Control elements into SQL conditions with GetCheckbox and
 * AppendWhere, and runs one INSERT…SELECT that writes a BatchProcessDetail row per matching
 * patient. GenerateDetailInfo then builds each detail's documents with EHIExtractDocumentCreator
 * and stores them as DetailXml, or records an error. GenerateSummaryInfo writes summary XML from
 * the ViewBatchProcess view. The protected Generate…Where helpers all feed the same StringBuilder
 * convention, where every appended condition is ANDed to the earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Util;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Database;
using System.IO.Compression;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
using cyviRix.FrameworkBO.Util.BatchProcessing.EHIExtract;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data.SqlClient;
using cyviRix.FrameworkBO.Util;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.EHIExtract
{
    public partial class GenerateEHIExtract : IGenerateBatchProcessDetailHandlers, IBatchProcessHandlers
    {
        #region IGenerateBatchProcessDetailHandlers Members

        /// <summary>
        /// Intentionally empty: this handler needs no work when detail generation finishes.
        /// </summary>
        public void CompletedDetailGeneration(BatchProcess batchProcess)
        {
            // Nothing to do
        }

        public void DeleteBatchProcessTypeSpecificData(BatchProcess batchProces)
        {
            // Nothing to delete
        }

        /// <summary>
        /// Builds patient filters from the parameters and inserts the detail rows in one command.
        /// It returns early if cancellation was requested, and throws if no row was inserted.
        /// </summary>
        public void GenerateBatchProcessDetail(BatchProcess batchProcess, Guid userUid, CancellationToken ct)
        {
            // When Parameters is null or empty, an empty Parameters root is used instead. Every
            // XPath lookup then finds nothing and each checkbox falls back to its default.
            var xd = string.IsNullOrEmpty(batchProcess.Parameters) ? new XDocument(new XElement("Parameters")) : XDocument.Parse(batchProcess.Parameters);
            XElement xe = xd.Root.XPathSelectElement("./Control[@Name='findFormattingModel']");
            var format = " ";

            var prefaceFrom = new StringBuilder();
            prefaceFrom.AppendLine("SELECT per.[PersonUid]");
            prefaceFrom.AppendLine("FROM [Person] per INNER JOIN [Patient] pat ON per.PersonUid = pat.PersonUid");

            var where = new StringBuilder();
            var join = new StringBuilder();
            var parameters = new List<IDataParameter>();

            xe = xd.Root.XPathSelectElement("./Control[@Name='findPatients']");
            // The Guid attribute may hold several ids separated by semicolons.
            string r = xe == null ? null : (string) xe.Attribute("Guid");

            if (!string.IsNullOrEmpty(r))
            {
                // Each id gets its own numbered SQL parameter. For example, "A;B" gives the
                // condition "per.[PersonUid] IN (@patientUid0,@patientUid1)" with two
                // SqlParameters.
                string[] a = r.Split(';');

                string whr = "per.[PersonUid] IN (";
                for (int i = 0; i < a.Length; i++)
                {
                    if (i > 0)
                    {
                        whr += ",";
                    }
                    whr += "@patientUid" + i;
                    parameters.Add(new SqlParameter("@patientUid" + i, a[i]));
                }
                whr += ")";
                AppendWhere(where, whr);
            }

            // Check that we are not including inactive patients
            if (!GetCheckbox(xd, "checkIncludeInactivePatients", false))
            {
                // All three include checkboxes default to false. Inactive, deceased and test
                // patients are therefore excluded unless their box is checked true.
                AppendWhere(where, "pat.[Inactive] = 0");
            }

            // Check that we are not including deceased patients
            if (!GetCheckbox(xd, "checkIncludeDeceasedPatients", false))
            {
                AppendWhere(where, "per.DeathDate IS NULL");
            }

            // Check that we are not including test patients
            if (!GetCheckbox(xd, "checkIncludeTestPatients", false))
            {
                // AppendWhere formats the test-patient status Guid into the {0} placeholder as
                // literal text.
                AppendWhere(where, "pat.[PersonUid] NOT IN (SELECT [PatientUid] FROM [RelPatientStatus] WHERE PatientStatusUid = '{0}')", SystemGuid.PatientStatus_TestPatient);
            }

            var sb = new StringBuilder();
            sb.AppendLine("INSERT [BatchProcessDetail](BatchProcessUid, Uid, Uid2, LastModifiedByUid, LastModifiedDate)");
            if (String.Compare(format, "Visit") == 0)
            {
                // Visit format: one detail per visit, with PatientUid in Uid and VisitUid in Uid2.
                sb.AppendFormat("SELECT '{0}', PatientUid, VisitUid, '{1}', GetUTCDate()", batchProcess.BatchProcessUid, userUid);
                sb.AppendLine();
                sb.AppendLine("FROM Visit [v]");
                if (where.Length > 0)
                {
                    sb.AppendLine("WHERE");
                    // The patient conditions use the per and pat aliases, so they are wrapped in a
                    // subquery over Person joined to Patient.
                    sb.AppendLine("[v].PatientUid IN ");
                    sb.AppendLine("(");
                    sb.AppendLine("SELECT per.[PersonUid]");
                    sb.AppendLine("FROM [Person] per INNER JOIN [Patient] pat ON per.PersonUid = pat.PersonUid");
                    sb.AppendFormat("WHERE\r\n{0}\r\n", where);
                    sb.AppendLine(")");
                }
                if (join.Length > 0)
                {
                    if (where.Length > 0)
                    {
                        sb.AppendLine("AND");
                    }
                    else
                    {
                        sb.AppendLine("WHERE");
                    }
                    sb.AppendLine("[v].[VisitUid] IN ");
                    sb.AppendLine("(");
                    sb.AppendLine("SELECT [v].[VisitUid]");
                    sb.AppendLine("FROM [Visit] [v]");
                    sb.AppendFormat("WHERE\r\n{0}\r\n", join);
                    sb.AppendLine(")");
                }
            }
            else
            {
                // Patient format: Uid holds PersonUid and Uid2 is NULL. Both formats stamp the
                // user uid and the UTC time on every row.
                sb.AppendFormat("SELECT '{0}', PersonUid, NULL, '{1}', GetUTCDate()", batchProcess.BatchProcessUid, userUid);
                sb.AppendLine();
                sb.AppendLine("FROM Patient");
                // A WHERE clause is added only when a condition exists. With no conditions, every
                // Patient row would be inserted.
                if (where.Length > 0)
                {
                    sb.AppendLine("WHERE");
                    sb.AppendLine("PersonUid IN ");
                    sb.AppendLine("(");
                    sb.AppendLine("SELECT per.[PersonUid]");
                    sb.AppendLine("FROM [Person] per INNER JOIN [Patient] pat ON per.PersonUid = pat.PersonUid");
                    sb.AppendFormat("WHERE\r\n{0}\r\n", where);
                    sb.AppendLine(")");
                }
                if (join.Length > 0)
                {
                    if (where.Length > 0)
                    {
                        sb.AppendLine("AND");
                    }
                    else
                    {
                        sb.AppendLine("WHERE");
                    }
                    sb.AppendLine("PersonUid IN ");
                    sb.AppendLine("(");
                    sb.AppendLine("SELECT [v].[PatientUid]");
                    sb.AppendLine("FROM [Visit] [v]");
                    sb.AppendFormat("WHERE\r\n{0}\r\n", join);
                    sb.AppendLine(")");
                }
            }
            // See if the user has cancelled the batchprocess.
            if (ct.IsCancellationRequested)
            {
                // Cancellation is checked before the insert runs, so a cancelled run writes no
                // rows.
                return;
            }

            string cmd = sb.ToString();
            BatchProcessLogger.Current.Info("Patient Documents Insert BatchProcessDetail Rows BatchProcessUid {0} Name {1} Command {2}", batchProcess.BatchProcessUid, batchProcess.Name, cmd);
            // Save Data...
            int retVal = batchProcess.Context.ExecuteNonQuery(new DataStoreCommand(cmd, parameters, 600));

            // See if the user has cancelled the batchprocess.
            if (ct.IsCancellationRequested || retVal > 0)
            {
                return;
            }

            throw new BatchProcessException("No Patients found with data matching the specified criteria. No batch details generated.");
        }

        /// <summary>
        /// The current time is captured once and passed to the document creator. The result is
        /// serialized into DetailXml.
        /// </summary>
        public bool GenerateDetailInfo(BatchProcessDetail batchProcessDetail)
        {
            DateTime now = DateTime.Now;

            Stopwatch sw = new Stopwatch();
            sw.Start();

            EHIExtractDocumentCreator documentCreator = new EHIExtractDocumentCreator(batchProcessDetail.Context, now);
            EHIExtractBatchGeneratedDocument generatedEhiExtract = documentCreator.CreateDocuments(batchProcessDetail);

            sw.Stop();

            SaveGeneratedDocumentAsDetailXml(batchProcessDetail, generatedEhiExtract);

            // Any error recorded on the detail, including one from
            // SaveGeneratedDocumentAsDetailXml, deselects it. The method still returns true either
            // way.
            if (!string.IsNullOrEmpty(batchProcessDetail.Error))
            {
                batchProcessDetail.Selected = false;
            }

            return true;
        }

        /// <summary>
        /// Reads the batch's view row with the OverWrite load rule and copies its status, counts
        /// and identity into a summary element.
        /// </summary>
        public void GenerateSummaryInfo(BatchProcess batchProcess)
        {
            var meInfo = batchProcess.Context.GetObjectFromTable<ViewBatchProcess>(batchProcess.BatchProcessUid, ObjectContext.LoadRules.OverWrite);

            var document = new XDocument();
            var xeSummary = new XElement("summary");
            document.Add(xeSummary);

            xeSummary.SetAttributeValue("Status", meInfo.Status);
            xeSummary.SetAttributeValue("RunMode", meInfo.RunMode);
            // The counts come from the …Null properties. When one of these values is null,
            // SetAttributeValue leaves that attribute out.
            xeSummary.SetAttributeValue("TotalGeneratedItems", meInfo.TotalGeneratedItemsNull);
            xeSummary.SetAttributeValue("TotalCompletedItems", meInfo.TotalCompletedItemsNull);
            xeSummary.SetAttributeValue("TotalErrors", meInfo.TotalErrorItemsNull);
            xeSummary.SetAttributeValue("TotalDetailItems", meInfo.TotalDetailItemsNull);
            xeSummary.SetAttributeValue("CreatedDateTime", meInfo.CreatedDateTime);
            xeSummary.SetAttributeValue("Name", meInfo.Name);
            xeSummary.SetAttributeValue("Archive", meInfo.Archive);
            xeSummary.SetAttributeValue("BatchProcessType", meInfo.BatchProcessType);
            xeSummary.SetAttributeValue("BatchProcessUid", meInfo.BatchProcessUid);

            if (!string.IsNullOrEmpty(batchProcess.Parameters))
            {
                // The original Parameters root is nested inside the summary element, so the
                // summary also records the criteria used.
                var xeParameters = XDocument.Parse(batchProcess.Parameters).Root;
                xeSummary.Add(xeParameters);
            }

            batchProcess.SummaryXml = xeSummary.ToString();
        }

        /// <summary>
        /// After detail generation, the batch waits for approval.
        /// </summary>
        public void SetStatusAfterDetailGeneration(BatchProcess batchProcess)
        {
            batchProcess.Status = BatchProcess.Statuss.AwaitingApproval;
        }

        #endregion

        #region Private Methods


        /// <summary>
        /// Generates SQL WHERE for ids seperated by semicolon.
        /// </summary>
        /// <param name="s">String of ids.</param>
        /// <returns>SQL</returns>
        protected string GenerateFindWhere(string s)
        {
            // Builds a literal match. One id gives " = 'x'", and "a;b" gives " IN ('a', 'b')".
            // Single quotes inside ids are doubled.
            string[] a = s.Split(';');
            if (a.Length == 1)
            {
                return string.Format(" = '{0}'", a[0].Replace("'", "''"));
            }

            var sbIn = new StringBuilder();
            foreach (string uid in a)
            {
                if (sbIn.Length > 0)
                {
                    sbIn.Append(", ");
                }
                sbIn.AppendFormat("'{0}'", uid.Replace("'", "''"));
            }

            return string.Format(" IN ({0})", sbIn);
        }

        /// <summary>
        /// Generates SQL WHERE for the specified control.
        /// </summary>
        /// <param name="xd">XML document with parameters.</param>
        /// <param name="controlName">Control name.</param>
        /// <param name="where">Where to append result.</param>
        /// <param name="condition">SQL where condition with {0} in location where find where string should apply.</param>
        protected void GenerateFindWhere(XDocument xd, string controlName, StringBuilder where, string condition)
        {
            // The control name is concatenated into the XPath. If the control is missing or has an
            // empty Guid, the builder is left unchanged.
            XElement xe = xd.Root.XPathSelectElement("./Control[@Name='" + controlName + "']");
            string r = xe == null ? null : (string) xe.Attribute("Guid");
            if (string.IsNullOrEmpty(r))
            {
                return;
            }

            // Otherwise a find control with Guids need to be used.
            AppendWhere(where, condition, GenerateFindWhere(r));
        }

        /// <summary>
        /// Generates SQL WHERE for the specified control.
        /// </summary>
        /// <param name="xd">XML document with parameters.</param>
        /// <returns>WHERE sql.</returns>
        protected string GenerateAgeWhere(XDocument xd)
        {
            // Returns null when both age bounds are empty. Otherwise it requires a parseable
            // findTimeType Guid and throws ArgumentException without one.
            XElement xe = xd.Root.XPathSelectElement("./Control[@Name='textAgeFrom']");
            string r = xe == null ? null : (string) xe.Attribute("Value");

            xe = xd.Root.XPathSelectElement("./Control[@Name='textAgeTo']");
            string r2 = xe == null ? null : (string) xe.Attribute("Value");

            if (string.IsNullOrEmpty(r) && string.IsNullOrEmpty(r2))
            {
                return null;
            }

            xe = xd.Root.XPathSelectElement("./Control[@Name='findTimeType']");
            string timeType = xe == null ? null : (string) xe.Attribute("Guid");

            Guid timeTypeUid;
            if (!Guid.TryParse(timeType, out timeTypeUid))
            {
                throw new ArgumentException("The TimeTypeUid must be specified");
            }

            // Each bound is converted to a date with PrmDateTimeUtil.GetDateFromToday, using the
            // chosen time type.
            DateTime? date1 = PrmDateTimeUtil.GetDateFromToday(r, timeTypeUid);
            DateTime? date2 = PrmDateTimeUtil.GetDateFromToday(r2, timeTypeUid);

            if (date1.HasValue && date2.HasValue)
            {
                // The placeholders are crossed. The textAgeTo date is the inclusive lower
                // Birthdate bound, and the textAgeFrom date is the exclusive upper bound.
                return string.Format("[per].[Birthdate] >= '{1}' AND [per].[Birthdate] < '{0}'", date1.Value.ToShortDateString(), date2.Value.ToShortDateString());
            }
            else if (date1.HasValue)
            {
                return string.Format("[per].[Birthdate] < '{0}'", date1.Value.ToShortDateString());
            }
            else if (date2.HasValue)
            {
                return string.Format("[per].[Birthdate] >= '{0}'", date2.Value.ToShortDateString());
            }

            return null;
        }

        /// <summary>
        /// Generates SQL WHERE for the visit criterias.
        /// </summary>
        /// <param name="xd">XML document with parameters.</param>
        /// <param name="where">Where to append result.</param>
        protected void GenerateVisitWhere(XDocument xd, StringBuilder where)
        {
            // Start and end dates are optional, but text that does not parse as a DateTime throws
            // ArgumentException.
            var xe = xd.Root.XPathSelectElement("./Control[@Name='visitTimespan']");
            string d = xe == null ? null : (string) xe.Attribute("StartDate");
            string d2 = xe == null ? null : (string) xe.Attribute("EndDate");

            DateTime? visitDate1 = null;
            DateTime? visitDate2 = null;
            if (!string.IsNullOrEmpty(d))
            {
                DateTime dt;
                if (!DateTime.TryParse(d, out dt))
                {
                    throw new ArgumentException("Invalid start date " + d);
                }
                visitDate1 = dt;
            }
            if (!string.IsNullOrEmpty(d2))
            {
                DateTime dt;
                if (!DateTime.TryParse(d2, out dt))
                {
                    throw new ArgumentException("Invalid end date " + d2);
                }
                visitDate2 = dt;
            }

            xe = xd.Root.XPathSelectElement("./Control[@Name='visitCompletedDate']");
            d = xe == null ? null : (string) xe.Attribute("StartDate");
            d2 = xe == null ? null : (string) xe.Attribute("EndDate");

            DateTime? visitCompletedDate1 = null;
            DateTime? visitCompletedDate2 = null;
            if (!string.IsNullOrEmpty(d))
            {
                DateTime dt;
                if (!DateTime.TryParse(d, out dt))
                {
                    throw new ArgumentException("Invalid start date " + d);
                }
                visitCompletedDate1 = dt;
            }
            if (!string.IsNullOrEmpty(d2))
            {
                DateTime dt;
                if (!DateTime.TryParse(d2, out dt))
                {
                    throw new ArgumentException("Invalid end date " + d2);
                }
                visitCompletedDate2 = dt;
            }

            xe = xd.Root.XPathSelectElement("./Control[@Name='findProvider']");
            string i = xe == null ? null : (string) xe.Attribute("Guid");

            // When radioRendering is true, the provider filter uses RenderingProviderUid.
            // Otherwise it uses ProviderUid.
            bool isRenderingProvider = GetCheckbox(xd, "radioRendering", false);

            // No need to include search for visits if nothing have been entered.
            if (!visitDate1.HasValue && !visitDate2.HasValue && string.IsNullOrEmpty(i))
            {
                return;
            }
            if (!string.IsNullOrEmpty(i))
            {
                // Every condition here uses the [v] alias, so the builder must be placed inside a
                // query over Visit [v].
                AppendWhere(where, isRenderingProvider ? "[v].[RenderingProviderUid] {0}" : "[v].[ProviderUid] {0}", GenerateFindWhere(i));
            }
            if (visitDate1.HasValue)
            {
                AppendWhere(where, "[v].[VisitDate] >= '{0}'", visitDate1);
            }
            if (visitDate2.HasValue)
            {
                AppendWhere(where, "[v].[VisitDate] <= '{0}'", visitDate2);
            }
            if (visitCompletedDate1.HasValue)
            {
                // The visitCompletedDate bounds are also compared against [v].[VisitDate]. The
                // nullable dates are written in their default string form.
                AppendWhere(where, "[v].[VisitDate] >= '{0}'", visitCompletedDate1);
            }
            if (visitCompletedDate2.HasValue)
            {
                AppendWhere(where, "[v].[VisitDate] <= '{0}'", visitCompletedDate2);
            }

            xe = xd.Root.XPathSelectElement("./Control[@Name='findServiceSite']");
            i = xe == null ? null : (string) xe.Attribute("Guid");
            if (!string.IsNullOrEmpty(i))
            {
                AppendWhere(where, "[v].[ServiceSiteUid] {0}", GenerateFindWhere(i));
            }
        }

        /// <summary>
        /// Generates SQL WHERE for the patient diagnosis criterias.
        /// </summary>
        /// <param name="xd">XML document with parameters.</param>
        /// <param name="where">Where to append result.</param>
        protected void GeneratePatientDxWhere(XDocument xd, StringBuilder where)
        {
            // Diagnosis criteria come from two attributes, Code09 and Code10. If both are empty,
            // nothing is added.
            var xe = xd.Root.XPathSelectElement("./Control[@Name='findDiagnosis']");
            string c = xe == null ? null : (string) xe.Attribute("Code09");
            string c2 = xe == null ? null : (string) xe.Attribute("Code10");

            if (string.IsNullOrEmpty(c) && string.IsNullOrEmpty(c2))
            {
                return;
            }

            if (!string.IsNullOrEmpty(c) && !string.IsNullOrEmpty(c2))
            {
                // With both codes present, a visit matches if either code matches. Quotes are
                // doubled before formatting.
                AppendWhere(where, "[v].[VisitUid] IN (SELECT [vd].VisitUid FROM VisitDiagnosis [vd] WHERE [vd].[Code] = '{0}' OR vd.Code10 = '{1}')", c.Replace("'", "''"), c2.Replace("'", "''"));
            }
            else if (!string.IsNullOrEmpty(c))
            {
                AppendWhere(where, "[v].[VisitUid] IN (SELECT [vd].VisitUid FROM VisitDiagnosis [vd] WHERE [vd].[Code] = '{0}')", c.Replace("'", "''"));
            }
            else
            {
                AppendWhere(where, "[v].[VisitUid] IN (SELECT [vd].VisitUid FROM VisitDiagnosis [vd] WHERE [vd].[Code10] = '{0}')", c2.Replace("'", "''"));
            }
        }

     


        /// <summary>
        /// Returns the checkbox value for the specified control.
        /// </summary>
        /// <param name="xd">Xml document.</param>
        /// <param name="controlName">Name of control.</param>
        /// <param name="defaultValue">Default value.</param>
        /// <returns>Checkbox value or default value number if no checkbox value could be found.</returns>
        protected bool GetCheckbox(XDocument xd, string controlName, bool defaultValue)
        {
            // A missing control or an empty Value returns defaultValue. Any other text must be
            // "true" or "false" in any letter case, or an ArgumentException is thrown.
            XElement xe = xd.Root.XPathSelectElement("./Control[@Name='" + controlName + "']");
            string v = xe == null ? null : (string) xe.Attribute("Value");

            if (string.IsNullOrEmpty(v))
            {
                return defaultValue;
            }

            bool valueAsBool;
            if (!bool.TryParse(v, out valueAsBool))
            {
                throw new ArgumentException("Could not read the value for " + controlName + " it was " + v);
            }

            return valueAsBool;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Every condition after the first is prefixed with "AND ", and each one ends with a
        /// newline. For example, adding "A", then "B {0}" with x, gives "A\nAND B x\n".
        /// </summary>
        protected void AppendWhere(StringBuilder where, string condition, params object[] values)
        {
            if (where.Length > 0)
            {
                where.Append("AND ");
            }

            // With no values, the condition is appended as-is, so any braces in it are not treated
            // as format placeholders.
            if ((values == null) || (values.Length == 0))
            {
                where.AppendLine(condition);
                return;
            }

            where.AppendFormat(condition, values).AppendLine();
        }

        #endregion



        #region Save detail Xml Methods

        private void SaveGeneratedDocumentAsDetailXml(BatchProcessDetail batchProcessDetail, EHIExtractBatchGeneratedDocument generatedDocuments)
        {
            // A null result from the creator becomes a detail error instead of an exception.
            if (generatedDocuments == null)
            {
                SetBatchProcessDetailError(batchProcessDetail, "EHI Extract generation failed - Unable to create EHIExtractBatchGeneratedDocument.", null);
                return;
            }

            // The generated document is serialized to XML. If serialization returns null, an error
            // is recorded and DetailXml is left unchanged.
            XElement sumXml = XElementObjectSerializer.ToXElement(generatedDocuments);

            if (sumXml != null)
            {
                batchProcessDetail.DetailXml = sumXml.ToString();
            }
            else
            {
                SetBatchProcessDetailError(batchProcessDetail, "EHI Extract generation failed - Unable to save EHIExtractBatchGeneratedDocument.", null);
            }
        }

        #endregion

        #region SetErrorStatus

        /// <summary>
        /// Stores the error through BatchProcessDetailError and deselects the detail, which marks
        /// it as failed to GenerateDetailInfo.
        /// </summary>
        private void SetBatchProcessDetailError(BatchProcessDetail batchProcessDetail, string summary, string details)
        {
            BatchProcessDetailError.SetError(batchProcessDetail, summary, details);
            batchProcessDetail.Selected = false;
        }

        #endregion
    }
}
