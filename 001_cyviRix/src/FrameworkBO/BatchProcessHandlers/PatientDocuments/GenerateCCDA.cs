/*
 * Runs a patient-document batch process. The batch's parameters XML is a list of Control elements
 * found by Name, and their values are turned into SQL filter text. One INSERT ... SELECT then
 * creates a BatchProcessDetail row for each matching patient, or for each matching visit when the
 * chosen note type is "Visit". Patient-level conditions go into one builder and visit-level
 * conditions, all written against the alias [v], into another. Each builder becomes an IN
 * subquery, and the two are joined with AND. Each detail row is later passed to
 * PatientDocumentCreator, and its result is timed and stored as the detail XML, or recorded as an
 * error.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;
using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Util;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.BatchProcessHandlers;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util.BatchProcessing.BatchProcessLogging;
using cyviRix.FrameworkBO.Util.BatchProcessing.PatientDocumentBatch;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Database;

namespace FrameworkBO.BatchProcessHandlers.PatientDocuments
{
    /// <summary>
    /// Implements the handler hooks the batch framework calls: detail rows are generated first,
    /// then the status is set, then each detail is built and the summary is created.
    /// </summary>
    public class GenerateCCDA : IGenerateBatchProcessDetailHandlers
    {
        /// <summary>
        /// Builds the summary from the ViewBatchProcess row with the same uid, not from the
        /// BatchProcess object, so the counts are the ones the view reports.
        /// </summary>
        public void GenerateSummaryInfo(BatchProcess batchProcess)
        {
            ViewBatchProcess vbp = batchProcess.Context.GetObjectFromTable<ViewBatchProcess>(batchProcess.BatchProcessUid);

            var doc = new XDocument();
            var xSummary = new XElement("summary");
            doc.Add(xSummary);

            // XElement.SetAttributeValue removes or skips an attribute when its value is null, so
            // any null field in the view row simply does not appear in the summary.
            xSummary.SetAttributeValue("Status", vbp.Status);
            xSummary.SetAttributeValue("RunMode", vbp.RunMode);

            xSummary.SetAttributeValue("TotalGeneratedItems", vbp.TotalGeneratedItemsNull);
            xSummary.SetAttributeValue("TotalCompletedItems", vbp.TotalCompletedItemsNull);
            xSummary.SetAttributeValue("TotalErrors", vbp.TotalErrorItemsNull);
            xSummary.SetAttributeValue("TotalDetailItems", vbp.TotalDetailItemsNull);

            xSummary.SetAttributeValue("CreatedDateTime", vbp.CreatedDateTime);
            xSummary.SetAttributeValue("Name", vbp.Name);
            xSummary.SetAttributeValue("Archive", vbp.Archive);

            xSummary.SetAttributeValue("BatchProcessType", vbp.BatchProcessType);
            xSummary.SetAttributeValue("BatchProcessUid", vbp.BatchProcessUid);

            // The parameters document's root element is nested inside the summary, so the summary
            // shows the criteria the batch was run with. Parameters that are not valid XML make
            // XDocument.Parse throw.
            if (!string.IsNullOrEmpty(batchProcess.Parameters))
            {
                xSummary.Add(XDocument.Parse(batchProcess.Parameters).Root);
            }


            // Only the summary element is serialized, not the XDocument around it, so no XML
            // declaration is written.
            batchProcess.SummaryXml = xSummary.ToString();

        }

        /// <summary>
        /// Builds one document for one detail row. This method always returns true; success or
        /// failure is recorded on the detail itself through DetailXml, Error and Selected.
        /// </summary>
        public bool GenerateDetailInfo(BatchProcessDetail batchProcessDetail)
        {
            // The same local timestamp is given to the creator for the whole document.
            DateTime dt = DateTime.Now;

            var stp = new Stopwatch();
            stp.Start();

            var creator = new PatientDocumentCreator(batchProcessDetail.Context, dt);
            var generatedCcda = creator.CreateDocument(batchProcessDetail);

            stp.Stop();
            // The elapsed time covers only CreateDocument. It is written onto the result before
            // serialization so that it becomes part of the saved detail XML.
            if (generatedCcda != null) generatedCcda.Debug.TotalCreationTimeElapsed = stp.Elapsed.ToString();

            SaveGeneratedDocumentAsDetailXml(batchProcessDetail, generatedCcda);

            // An error may have been set by the creator or by the save step. In either case the
            // detail is deselected so it is not picked up as a finished document.
            if (!string.IsNullOrEmpty(batchProcessDetail.Error))
            {
                batchProcessDetail.Selected = false;
            }

            return true;
        }

        /// <summary>
        /// Turns the parameters into one set-based INSERT, so all detail rows are created in a
        /// single database round trip rather than one per patient.
        /// </summary>
        public void GenerateBatchProcessDetail(BatchProcess batchProcess, Guid userUid, System.Threading.CancellationToken ct)
        {
            var batchProcessParameters = string.IsNullOrEmpty(batchProcess.Parameters) ? new XDocument() : XDocument.Parse(batchProcess.Parameters);

            // The findFormattingModel control is required. Its Tag attribute chooses between one
            // detail row per patient and one per visit (the exact text "Visit").
            var controlNode = batchProcessParameters.Root.XPathSelectElement("./Control[@Name='findFormattingModel']");
            if (controlNode == null) throw new ArgumentException("There are insufficient data to generate");
            var clinicalNoteTypeUid = (string)controlNode.Attribute("Tag");
            var clinicalNoteTypesNode = batchProcessParameters.Root.XPathSelectElement("./Control[@Name='findClinicalNoteTypes']");
            var releaseNoIgnoreClinicalNoteTypeNode = batchProcessParameters.Root.XPathSelectElement("./Control[@Name='radioFormatting']");
            // When both the note-type picker and the radioFormatting control are present, any
            // Value other than "true" (case-insensitive, and including a missing Value) forces
            // visit mode. This overrides the Tag read above.
            if (clinicalNoteTypesNode != null && releaseNoIgnoreClinicalNoteTypeNode != null)
            {
                var releaseNoIgnoreClinicalNoteType = ((string)releaseNoIgnoreClinicalNoteTypeNode.Attribute("Value"))?.ToLower() == "true";
                if (!releaseNoIgnoreClinicalNoteType)
                {
                    //always generate visits for release notes from visit screen
                    clinicalNoteTypeUid = "Visit";
                }
            }

            var sqlPatient = new StringBuilder();
            var patientWhere = new StringBuilder();
            var sqlPatientDataWhere = new StringBuilder();

            sqlPatient.AppendLine("SELECT per.[PersonUid]");
            sqlPatient.AppendLine("FROM [Person] per INNER JOIN [Patient] pat ON per.PersonUid = pat.PersonUid");

            //Genders
            GenerateFindWhere(batchProcessParameters, "findGender", patientWhere, "per.[GenderUid] {0}");

            //PrimaryCareProvider
            GenerateFindWhere(batchProcessParameters, "findPrimaryProvider", patientWhere, "pat.[ProviderUid] {0}");

            //PatientNameFrom and PatientNameTo
            controlNode = batchProcessParameters.Root.XPathSelectElement("./Control[@Name='textPatientNameFrom']");
            // Name bounds are compared as text against LastName. Single quotes are doubled first
            // so that a name such as O'Neil stays inside the SQL literal.
            var nameFromText = controlNode == null ? null : (string)controlNode.Attribute("Value");
            if (!string.IsNullOrEmpty(nameFromText)) AppendWhere(patientWhere, "per.[LastName] >= '{0}'", EscapeSqlValue(nameFromText));
            controlNode = batchProcessParameters.Root.XPathSelectElement("./Control[@Name='textPatientNameTo']");
            var nameToText = controlNode == null ? null : (string)controlNode.Attribute("Value");
            // Appending "zzz" lets the upper bound include last names that start with the given
            // text. For example, "Smith" becomes "Smithzzz", which sorts after "Smithson".
            if (!string.IsNullOrEmpty(nameToText)) AppendWhere(patientWhere, "per.[LastName] <= '{0}zzz'", EscapeSqlValue(nameToText));

            //PatientUids
            controlNode = batchProcessParameters.Root.XPathSelectElement("./Control[@Name='findPatients']");
            var patientUidText = controlNode == null ? null : (string)controlNode.Attribute("Guid");
            if (!string.IsNullOrEmpty(patientUidText))
            {
                // Builds "per.[PersonUid] IN ('{0}','{1}')" for two uids. The string[] is passed
                // directly as the params object[], so each uid fills the placeholder with its own
                // index.
                var uids = Array.ConvertAll(patientUidText.Split(';'), EscapeSqlValue);
                var uidWhere = "per.[PersonUid] IN (";
                for (int i = 0; i < uids.Length; i++)
                {
                    if (i > 0) uidWhere += ",";
                    uidWhere += "'{" + i + "}'";
                }
                uidWhere += ")";
                AppendWhere(patientWhere, uidWhere, uids);
            }

            //AgeFrom and AgeTo
            var ageWhere = GenerateAgeWhere(batchProcessParameters);
            // The age text is already fully formatted, so it is appended with no values;
            // AppendWhere then writes it without a further string.Format pass.
            if (!string.IsNullOrEmpty(ageWhere)) AppendWhere(patientWhere, ageWhere);

            //include inactive Patients?
            if (!GetCheckbox(batchProcessParameters, "checkIncludeInactivePatients", false))
            {
                AppendWhere(patientWhere, "pat.[Inactive] = 0");
            }

            //include deceased patients?
            if (!GetCheckbox(batchProcessParameters, "checkIncludeDeceasedPatients", false))
            {
                AppendWhere(patientWhere, "per.DeathDate IS NULL");
            }

            //include test patients?
            if (!GetCheckbox(batchProcessParameters, "checkIncludeTestPatients", false))
            {
                // The test-patient status uid comes from SystemGuid and is not taken from user
                // input.
                AppendWhere(patientWhere, "pat.[PersonUid] NOT IN (SELECT [PatientUid] FROM [RelPatientStatus] WHERE PatientStatusUid = '{0}')", SystemGuid.PatientStatus_TestPatient.ToString());
            }

            //PlanUids
            GenerateFindWhere(batchProcessParameters, "findInsurancePlan", patientWhere, "pat.[PersonUid] IN (SELECT [PersonUid] FROM dbo.ViewPersonInsurance(GETUTCDATE(), NULL) WHERE [InsurancePlanUid] {0})");

            //CarrierUids
            GenerateFindWhere(batchProcessParameters, "findInsurancePayer", patientWhere, "pat.[PersonUid] IN (SELECT [PersonUid] FROM dbo.ViewPersonInsurance(GETUTCDATE(), NULL) WHERE [InsuranceCarrierUid] {0})");

            //Visit where filters
            GenerateVisitWhere(batchProcessParameters, sqlPatientDataWhere);

            //Diagnosis where filters
            GeneratePatientDxWhere(batchProcessParameters, sqlPatientDataWhere);

            //SuggestedProcedureUids
            GenerateFindWhere(batchProcessParameters, "findSO", sqlPatientDataWhere, "[v].[VisitUid] IN (SELECT [vp].[VisitUid] FROM VisitProcedure vp WHERE vp.IsPerformed=0 AND vp.ProcedureUid {0})");

            //PerformedProcedureUids
            GenerateFindWhere(batchProcessParameters, "findSP", sqlPatientDataWhere, "[v].[VisitUid] IN (SELECT [vp].[VisitUid] FROM VisitProcedure vp WHERE vp.IsPerformed=1 AND vp.ProcedureUid {0})");

            // Each inserted row carries the batch uid, the patient in Uid, either NULL or the
            // visit in Uid2, the requesting user, and the UTC time.
            var sqlInsert = new StringBuilder();
            sqlInsert.AppendLine("INSERT [BatchProcessDetail](BatchProcessUid, Uid, Uid2, LastModifiedByUid, LastModifiedDate)");
            // Patient mode: one row per Patient. If both filters exist, a patient must match the
            // patient conditions and also have at least one visit matching the visit conditions.
            if (String.Compare(clinicalNoteTypeUid, "Visit") != 0)
            {
                sqlInsert.AppendFormat("SELECT '{0}', PersonUid, NULL, '{1}', GetUTCDate()", batchProcess.BatchProcessUid, userUid).AppendLine();
                sqlInsert.AppendLine("FROM Patient");
                if (patientWhere.Length > 0)
                {
                    sqlInsert.AppendLine("WHERE");
                    sqlInsert.AppendLine("PersonUid IN ");
                    sqlInsert.AppendLine("(");
                    sqlInsert.AppendLine("SELECT per.[PersonUid]");
                    sqlInsert.AppendLine("FROM [Person] per INNER JOIN [Patient] pat ON per.PersonUid = pat.PersonUid");
                    sqlInsert.AppendFormat("WHERE\r\n{0}\r\n", patientWhere);
                    sqlInsert.AppendLine(")");
                }
                if (sqlPatientDataWhere.Length > 0)
                {
                    // "AND" or "WHERE" depends on whether the patient block already opened the
                    // WHERE clause. Without this, the second subquery would produce invalid SQL.
                    if (patientWhere.Length > 0) sqlInsert.AppendLine("AND");
                    else sqlInsert.AppendLine("WHERE");
                    sqlInsert.AppendLine("PersonUid IN ");
                    sqlInsert.AppendLine("(");
                    sqlInsert.AppendLine("SELECT [v].[PatientUid]");
                    sqlInsert.AppendLine("FROM [Visit] [v]");
                    sqlInsert.AppendFormat("WHERE\r\n{0}\r\n", sqlPatientDataWhere);
                    sqlInsert.AppendLine(")");
                }
            }
            else
            {
                // Visit mode: one row per Visit, with the patient in Uid and the visit in Uid2.
                // The visit-level filter here narrows by VisitUid, so each visit is tested on its
                // own.
                sqlInsert.AppendFormat("SELECT '{0}', PatientUid, VisitUid, '{1}', GetUTCDate()", batchProcess.BatchProcessUid, userUid).AppendLine();
                sqlInsert.AppendLine("FROM Visit [v]");
                if (patientWhere.Length > 0)
                {
                    sqlInsert.AppendLine("WHERE");
                    sqlInsert.AppendLine("[v].PatientUid IN ");
                    sqlInsert.AppendLine("(");
                    sqlInsert.AppendLine("SELECT per.[PersonUid]");
                    sqlInsert.AppendLine("FROM [Person] per INNER JOIN [Patient] pat ON per.PersonUid = pat.PersonUid");
                    sqlInsert.AppendFormat("WHERE\r\n{0}\r\n", patientWhere);
                    sqlInsert.AppendLine(")");
                }
                if (sqlPatientDataWhere.Length > 0)
                {
                    if (patientWhere.Length > 0) sqlInsert.AppendLine("AND");
                    else sqlInsert.AppendLine("WHERE");
                    sqlInsert.AppendLine("[v].[VisitUid] IN ");
                    sqlInsert.AppendLine("(");
                    sqlInsert.AppendLine("SELECT [v].[VisitUid]");
                    sqlInsert.AppendLine("FROM [Visit] [v]");
                    sqlInsert.AppendFormat("WHERE\r\n{0}\r\n", sqlPatientDataWhere);
                    sqlInsert.AppendLine(")");
                }
            }

            // A cancellation seen here stops the method before any SQL runs, so no detail rows are
            // written.
            if (ct.IsCancellationRequested) return;

            var sql = sqlInsert.ToString();

            BatchProcessLogger.Current.Info("Patient Documents Insert BatchProcessDetail Rows BatchProcessUid {0} Name {1} Command {2}", batchProcess.BatchProcessUid, batchProcess.Name, sql);

            // ExecuteNonQuery returns the affected row count, which here is the number of detail
            // rows inserted.
            var records = ((GeneralObject)batchProcess).Context.ExecuteNonQuery(new DataStoreCommand(sql, null, 600));

            // After a cancelled run the method returns quietly even when nothing was inserted. An
            // uncancelled run that matched nothing throws, so an empty batch is reported as an
            // error.
            if (ct.IsCancellationRequested || records > 0)
            {
                return;
            }

            throw new BatchProcessException("No Patients found with data matching the specified criteria. No batch details generated.");

        }

        public void CompletedDetailGeneration(BatchProcess batchProcess)
        {
        }

        public void DeleteBatchProcessTypeSpecificData(BatchProcess batchProcess)
        {
        }

        public void SetStatusAfterDetailGeneration(BatchProcess batchProcess)
        {
            // Once detail rows exist, the batch moves straight to ReadyForExtraction.
            batchProcess.Status = BatchProcessBase.Statuss.ReadyForExtraction;
        }

        public IBatchProcessPreviewSummaryResult PreviewGenerateSummary(ListBatchProcessType batchProcessType, string parametersAsXml, Guid userUid, System.Threading.CancellationToken ct)
        {
            throw new NotImplementedException("GenerateCCDA.PreviewGenerateSummary");
        }

        #region protected helpers

        /// <summary>
        /// Turns a semicolon-separated list into a comparison tail with a leading space. "a" gives
        /// " = 'a'", and "a;b" gives " IN ('a', 'b')". An empty segment, as in "a;", becomes ''.
        /// </summary>
        protected string GenerateFindWhere(string s)
        {
            var arr = s.Split(';');
            if (arr.Length == 1) return string.Format(" = '{0}'", EscapeSqlValue(arr[0]));
            var sb = new StringBuilder();
            foreach (var i in arr)
            {
                if (sb.Length > 0) sb.Append(", ");
                sb.AppendFormat("'{0}'", EscapeSqlValue(i));
            }
            return string.Format(" IN ({0})", sb.ToString());
        }

        /// <summary>
        /// Reads the Guid attribute of the named control. The condition is added only when that
        /// attribute is non-empty, with its {0} replaced by the tail built above.
        /// </summary>
        protected void GenerateFindWhere(XDocument xd, string controlName, StringBuilder where, string condition)
        {
            var controlNode = xd.Root.XPathSelectElement("./Control[@Name='" + controlName + "']");
            var s = controlNode == null ? null : (string)controlNode.Attribute("Guid");
            if (!string.IsNullOrEmpty(s)) AppendWhere(where, condition, GenerateFindWhere(s));
        }

        /// <summary>
        /// Returns null when neither age bound is given. Once either bound is given, findTimeType
        /// must hold a parseable Guid; otherwise the method throws.
        /// </summary>
        protected string GenerateAgeWhere(XDocument xd)
        {
            var controlNode = xd.Root.XPathSelectElement("./Control[@Name='textAgeFrom']");
            var ageFrom = controlNode == null ? null : (string)controlNode.Attribute("Value");
            controlNode = xd.Root.XPathSelectElement("./Control[@Name='textAgeTo']");
            var ageTo = controlNode == null ? null : (string)controlNode.Attribute("Value");
            if (string.IsNullOrEmpty(ageFrom) && string.IsNullOrEmpty(ageTo)) return null;

            controlNode = xd.Root.XPathSelectElement("./Control[@Name='findTimeType']");
            var s = controlNode == null ? null : (string)controlNode.Attribute("Guid");
            Guid g;
            if (!Guid.TryParse(s, out g)) throw new ArgumentException("The TimeTypeUid must be specified");

            // Each age text is converted by PrmDateTimeUtil using the chosen time-type Guid. An
            // empty bound may come back without a value and then adds no condition.
            var from = PrmDateTimeUtil.GetDateFromToday(ageFrom, g);
            var to = PrmDateTimeUtil.GetDateFromToday(ageTo, g);

            // The date from ageFrom becomes the exclusive upper limit on Birthdate, and the date
            // from ageTo becomes the inclusive lower limit. Dates are written with the current
            // culture's short date format.
            if (from.HasValue && to.HasValue) return string.Format("[per].[Birthdate] >= '{1}' AND [per].[Birthdate] < '{0}'", from.Value.ToShortDateString(), to.Value.ToShortDateString());
            if (from.HasValue) return string.Format("[per].[Birthdate] < '{0}'", from.Value.ToShortDateString());
            if (to.HasValue) return string.Format("[per].[Birthdate] >= '{0}'", to.Value.ToShortDateString());
            return null;
        }

        /// <summary>
        /// Adds visit-level conditions on [v]. The note-type filter is added before the early
        /// return below, so it stays in place even when no dates, providers or sites are given.
        /// </summary>
        protected void GenerateVisitWhere(XDocument xd, StringBuilder where)
        {
            var releaseNoIgnoreClinicalNoteTypeNode = xd.Root.XPathSelectElement("./Control[@Name='radioFormatting']");
            var clinicalNoteTypesNode = xd.Root.XPathSelectElement("./Control[@Name='findClinicalNoteTypes']");
            // Unlike the visit-mode check in GenerateBatchProcessDetail, this test needs Value to
            // be "false". A missing Value or control adds no note-type filter here.
            var releaseNoIgnoreClinicalNoteType = ((string)releaseNoIgnoreClinicalNoteTypeNode?.Attribute("Value"))?.ToLower() == "false";
            if (releaseNoIgnoreClinicalNoteType)
            {
                //generate release notes only for selected visit notes
                var clinicalNoteTypes = (string)clinicalNoteTypesNode?.Attribute("Guid");
                if (!string.IsNullOrEmpty(clinicalNoteTypes))
                {
                    AppendWhere(where, "[v].[ClinicalNoteTypeUid] {0}", GenerateFindWhere(clinicalNoteTypes));
                }
            }

            var controlNode = xd.Root.XPathSelectElement("./Control[@Name='visitTimespan']");
            string visitDateFrom = controlNode == null ? null : (string)controlNode.Attribute("StartDate");
            string visitDateTo = controlNode == null ? null : (string)controlNode.Attribute("EndDate");

            DateTime? dtVisitFrom = null;
            DateTime? dtVisitTo = null;
            // Date text is parsed with DateTime.TryParse under the current culture. Text that
            // cannot be parsed stops the whole batch with an ArgumentException naming the bad
            // value.
            if (!string.IsNullOrEmpty(visitDateFrom))
            {
                DateTime dtVisitFromResult;
                if (!DateTime.TryParse(visitDateFrom, out dtVisitFromResult))
                {
                    throw new ArgumentException("Invalid start date " + visitDateFrom);
                }
                dtVisitFrom = dtVisitFromResult;
            }
            if (!string.IsNullOrEmpty(visitDateTo))
            {
                DateTime dtVisitToResult;
                if (!DateTime.TryParse(visitDateTo, out dtVisitToResult))
                {
                    throw new ArgumentException("Invalid end date " + visitDateTo);
                }
                dtVisitTo = dtVisitToResult;
            }


            controlNode = xd.Root.XPathSelectElement("./Control[@Name='visitCompletedDate']");
            string visitCompletedDateFrom = controlNode == null ? null : (string)controlNode.Attribute("StartDate");
            string visitCompletedDateTo = controlNode == null ? null : (string)controlNode.Attribute("EndDate");

            DateTime? dtVisitCompletedFrom = null;
            DateTime? dtVisitCompletedTo = null;
            if (!string.IsNullOrEmpty(visitCompletedDateFrom))
            {
                DateTime dtVisitCompletedFromResult;
                if (!DateTime.TryParse(visitCompletedDateFrom, out dtVisitCompletedFromResult))
                {
                    throw new ArgumentException("Invalid start date " + visitCompletedDateFrom);
                }
                dtVisitCompletedFrom = dtVisitCompletedFromResult;
            }
            if (!string.IsNullOrEmpty(visitCompletedDateTo))
            {
                DateTime dtVisitCompletedToResult;
                if (!DateTime.TryParse(visitCompletedDateTo, out dtVisitCompletedToResult))
                {
                    throw new ArgumentException("Invalid end date " + visitCompletedDateTo);
                }
                dtVisitCompletedTo = dtVisitCompletedToResult;
            }



            controlNode = xd.Root.XPathSelectElement("./Control[@Name='findProvider']");
            string providerUids = controlNode == null ? null : (string)controlNode.Attribute("Guid");

            // radioRendering chooses which visit column the provider list is matched against. When
            // it is absent, the regular ProviderUid column is used.
            bool useRenderingProvider = GetCheckbox(xd, "radioRendering", false);

            controlNode = xd.Root.XPathSelectElement("./Control[@Name='findServiceSite']");
            string serviceSiteUids = controlNode == null ? null : (string)controlNode.Attribute("Guid");
            // With no visit dates, completed dates, providers or service sites there is nothing
            // to add, so this returns early.
            if (!dtVisitFrom.HasValue && !dtVisitTo.HasValue && !dtVisitCompletedFrom.HasValue && !dtVisitCompletedTo.HasValue && string.IsNullOrEmpty(providerUids)
                && string.IsNullOrEmpty(serviceSiteUids)) return;

            if (!string.IsNullOrEmpty(providerUids))
            {
                AppendWhere(where, useRenderingProvider ? "[v].[RenderingProviderUid] {0}" : "[v].[ProviderUid] {0}", GenerateFindWhere(providerUids));
            }

            if (dtVisitFrom.HasValue)
            {
                // The DateTime? is formatted into the quoted literal using the current culture's
                // default date and time text.
                AppendWhere(where, "[v].[VisitDate] >= '{0}'", dtVisitFrom);
            }

            if (dtVisitTo.HasValue)
            {
                AppendWhere(where, "[v].[VisitDate] <= '{0}'", dtVisitTo);
            }


            if (dtVisitCompletedFrom.HasValue)
            {
                AppendWhere(where, "[v].[CompletedDate] >= '{0}'", dtVisitCompletedFrom);
            }

            if (dtVisitCompletedTo.HasValue)
            {
                AppendWhere(where, "[v].[CompletedDate] <= '{0}'", dtVisitCompletedTo);
            }

            if (!string.IsNullOrEmpty(serviceSiteUids))
            {
                AppendWhere(where, "[v].[ServiceSiteUid] {0}", GenerateFindWhere(serviceSiteUids));
            }
        }

        /// <summary>
        /// Matches visits with a diagnosis in VisitDiagnosis. ICD-9 uses the Code column and ICD-10
        /// uses Code10, and when both are given a visit matching either one qualifies.
        /// </summary>
        protected void GeneratePatientDxWhere(XDocument xd, StringBuilder where)
        {
            var controlNode = xd.Root.XPathSelectElement("./Control[@Name='findDiagnosis']");

            string icd9 = controlNode == null ? null : (string)controlNode.Attribute("Code09");
            string icd10 = controlNode == null ? null : (string)controlNode.Attribute("Code10");

            if (string.IsNullOrEmpty(icd9) && string.IsNullOrEmpty(icd10)) return;

            if (!string.IsNullOrEmpty(icd9) && !string.IsNullOrEmpty(icd10))
            {
                AppendWhere(where, "[v].[VisitUid] IN (SELECT [vd].VisitUid FROM VisitDiagnosis [vd] WHERE [vd].[Code] = '{0}' OR vd.Code10 = '{1}')", EscapeSqlValue(icd9), EscapeSqlValue(icd10));
            }
            else if (!string.IsNullOrEmpty(icd9))
            {
                AppendWhere(where, "[v].[VisitUid] IN (SELECT [vd].VisitUid FROM VisitDiagnosis [vd] WHERE [vd].[Code] = '{0}')", EscapeSqlValue(icd9));
            }
            else
            {
                AppendWhere(where, "[v].[VisitUid] IN (SELECT [vd].VisitUid FROM VisitDiagnosis [vd] WHERE [vd].[Code10] = '{0}')", EscapeSqlValue(icd10));
            }
        }

        /// <summary>
        /// Reads the Value attribute of a named control as a bool. bool.TryParse accepts "true" or
        /// "false" in any case, an empty or missing value gives defaultValue, and any other text
        /// throws with the control name.
        /// </summary>
        protected bool GetCheckbox(XDocument xd, string controlName, bool defaultValue)
        {
            var controlNode = xd.Root.XPathSelectElement("./Control[@Name='" + controlName + "']");
            string hideInactivePatients = controlNode == null ? null : (string)controlNode.Attribute("Value");
            if (string.IsNullOrEmpty(hideInactivePatients)) return defaultValue;
            bool result;
            if (!bool.TryParse(hideInactivePatients, out result)) throw new ArgumentException("Could not read the value for " + controlName + " it was " + hideInactivePatients);
            return result;
        }

        /// <summary>
        /// Prefixes "AND " from the second condition on, and puts each condition on its own line.
        /// Callers must not begin their conditions with AND.
        /// </summary>
        protected void AppendWhere(StringBuilder where, string condition, params object[] values)
        {
            if (where.Length > 0) where.Append("AND ");
            // With no values the condition is written as-is, so braces in it are not treated as
            // format placeholders.
            if (values == null || values.Length == 0)
            {
                where.AppendLine(condition);
                return;
            }
            where.AppendFormat(condition, values).AppendLine();
        }

        #endregion


        #region Private helper methods

        /// <summary>
        /// Doubles single quotes so a value stays inside a '...' SQL literal. For example, O'Neil
        /// becomes O''Neil. Null passes through as null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Stores the serialized document as the detail's XML. A null document, or one whose
        /// ToXElement returns null, records an error instead, and DetailXml is left unchanged.
        /// </summary>
        private void SaveGeneratedDocumentAsDetailXml(BatchProcessDetail batchProcessDetail, PatientDocumentBatchGeneratedDocument generatedDocument)
        {
            if (generatedDocument == null)
            {
                SetBatchProcessDetailError(batchProcessDetail, "Patient Document generation failed - Unable to create PatientDocumentBatchGeneratedDocument.", null);
                return;
            }

            var xElement = generatedDocument.ToXElement();
            if (xElement != null)
            {
                batchProcessDetail.DetailXml = xElement.ToString();
            }
            else
            {
                SetBatchProcessDetailError(batchProcessDetail, "Patient Document generation failed - Unable to save PatientDocumentBatchGeneratedDocument.", null);
            }
        }

        /// <summary>
        /// Records the error through BatchProcessDetailError and deselects the detail, keeping both
        /// changes together for every failure path in this class.
        /// </summary>
        private void SetBatchProcessDetailError(BatchProcessDetail batchProcessDetail, string summary, string details)
        {
            BatchProcessDetailError.SetError(batchProcessDetail, summary, details);
            batchProcessDetail.Selected = false;
        }
        #endregion
    }
}
