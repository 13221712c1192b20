/*
 * Adapts a stored patient problem diagnosis history record to the comparison and deletion
 * interfaces used during reconciliation, and creates new stored problems from parsed
 * chart-document problems. MyUid mirrors the wrapped record's uid, and Guid.Empty means there is
 * no record or it has already been deleted. CreateProblem chooses a path by code system: an ICD-10
 * code, an ICD-9 code, or a disease lookup by description. All three paths end in CompleteProblem,
 * which sets dates and status and makes the new record the wrapped Problem. Text formatting and
 * both comparisons read only the wrapped record, so an empty wrapper compares as empty text with
 * no record date.
 */
using System;
using System.Linq;
using System.Text;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory;
using cyviRix.Prm.Client.UI.Attachments.ClinicalInformationReconciliation;
using FrameworkBO.Util.ClincalDocument.ClinicalInformationReconciliation.Compare;
using FrameworkBO.Util.ClincalDocument.ClinicalInformationReconciliation.ChartDocument;
using Neo.Core.Util;
using Neo.Core;

namespace FrameworkBO.Util.ClincalDocument.ClinicalInformationReconciliation.PrmProblem
{
    public class PrmHistoryProblem : IPrmComparable, IDeletable
    {
        /// <summary>
        /// Used both to add new problem diagnoses and to mark existing ones deleted.
        /// </summary>
        readonly ProblemDiagnosisUtility pdu;
        /// <summary>
        /// Resolves a description to an existing disease record on the path taken when no ICD code
        /// is usable.
        /// </summary>
        readonly DiseaseTracker diseaseTracker;

        /// <summary>
        /// A null problem leaves MyUid at Guid.Empty, which makes DeleteObject a no-op.
        /// </summary>
        public PrmHistoryProblem(DiseaseTracker diseaseTracker, ProblemDiagnosisUtility pdu, PatientProblemDiagnosisHistory problem)
        {
            this.pdu = pdu;
            this.diseaseTracker = diseaseTracker;
            Problem = problem;
            if (problem != null)
            {
                MyUid = problem.PatientProblemDiagnosisHistoryUid;
            }
        }

        /// <summary>
        /// An empty wrapper like this one can be filled in by CreateProblem, which sets Problem and
        /// MyUid.
        /// </summary>
        public PrmHistoryProblem(DiseaseTracker diseaseTracker, ProblemDiagnosisUtility pdu)
        {
            this.pdu = pdu;
            this.diseaseTracker = diseaseTracker;
            Problem = null;
            this.MyUid = Guid.Empty;
        }

        public PatientProblemDiagnosisHistory Problem { get; private set; }
        public Guid MyUid { get; set; }

        public int CompareByName(IPrmComparable rightSide)
        {
            return CompareProblemByName(rightSide);
        }

        public int CompareByDate(IPrmComparable rightSide)
        {
            return CompareProblemByDate(rightSide);
        }

        public string GetAsTextString()
        {
            return PatientProblemTextString(this);
        }

        /// <summary>
        /// MyUid is cleared before the record is loaded and marked, so a second call returns at
        /// once. The record is looked up in the given context by the saved uid and marked deleted
        /// with a fixed reason text.
        /// </summary>
        public void DeleteObject(ObjectContext context)
        {
            // if MyUid == Guid.Empty, then the object has already been deleted and we don't need to do it again.
            if (this.MyUid == Guid.Empty) return;
            {
                var problemUid = this.MyUid;
                this.MyUid = Guid.Empty;

                var ppdh = new PatientProblemDiagnosisHistoryFactory(context).FindObject(problemUid);
                pdu.MarkAsDeleted(ppdh, "deleted from problem interface");
            }
        }

        /// <summary>
        /// ICD-10 is tested before ICD-9, so an identifier accepted by both takes the ICD-10 path.
        /// A missing problem code, an empty code or an unlisted code system falls through to the
        /// disease lookup by description, and failures surface as a ReconcileException carrying
        /// chartDoc.MyUid.
        /// </summary>
        public void CreateProblem(ChartDocumentHistoryProblemCommon chartDoc, Guid patientUid, ObjectContext context)
        {
            if (chartDoc.Problem.Problem != null && !string.IsNullOrEmpty(chartDoc.Problem.Problem.Code) &&
                CcdCodes.Icd10CodeSystem.Contains(chartDoc.Problem.Problem.CodeSystemIdentifier))
            {
                CreateDiagnosisForIcdCode10(chartDoc);
                return;
            }
            else if (chartDoc.Problem.Problem != null && !string.IsNullOrEmpty(chartDoc.Problem.Problem.Code) &&
                CcdCodes.Icd9CodeSystem.Contains(chartDoc.Problem.Problem.CodeSystemIdentifier))
            {
                CreateDiagnosisForIcdCode9(chartDoc);
                return;
            }
            CreateProblemUsingDisease(context, chartDoc);
        }

        /// <summary>
        /// Returns an empty string, not null, when the wrapper or its record is missing.
        /// </summary>
        public static string PatientProblemTextString(PrmHistoryProblem prmHistoryProblem)
        {
            var sb = new StringBuilder();
            if (prmHistoryProblem != null && prmHistoryProblem.Problem != null)
            {
                FormatProblemTextString(prmHistoryProblem, sb);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Texts are compared ordinally, ignoring case, and equal texts are then ordered by record
        /// date ascending, with undated records first. The right side must be a PrmHistoryProblem
        /// for the cast to succeed.
        /// </summary>
        private int CompareProblemByName(IPrmComparable rightSide)
        {
            if (rightSide == null) return 1;

            // Compare the problem first
            var nameResult = string.Compare(GetAsTextString(), ((PrmHistoryProblem)rightSide).GetAsTextString(), StringComparison.OrdinalIgnoreCase);
            if (nameResult != 0) return nameResult; // return the name compare result if they're not the same.
            
            // If the problems are the same, then go by the record dates
            var dt1 = this.GetRecordDate();
            var dt2 = ((PrmHistoryProblem)rightSide).GetRecordDate();

            if (dt1 == dt2) return 0;
            if (!dt1.HasValue) return -1;
            if (!dt2.HasValue) return 1;

            // If everything is narrowed down to this point, then compare the record times:
            var result = DateTime.Compare(Convert.ToDateTime(dt1), Convert.ToDateTime(dt2));
            return result;
        }

        /// <summary>
        /// Record dates run newest first, yet an undated item still sorts before a dated one,
        /// because the null checks come before the reversed comparison. Equal dates fall back to
        /// the text comparison; for example, of an earlier and a later record date, the later one
        /// sorts first.
        /// </summary>
        private int CompareProblemByDate(IPrmComparable rightSide)
        {
            if (rightSide == null) return 1;

            DateTime? startDate1 = GetRecordDate();
            DateTime? startDate2 = ((PrmHistoryProblem)rightSide).GetRecordDate();
            if (startDate1 == startDate2) return 0;
            if (!startDate1.HasValue) return -1;
            if (!startDate2.HasValue) return 1;

            //desending order reverse the order of the input parameters
            var result = DateTime.Compare(Convert.ToDateTime(startDate2.Value), Convert.ToDateTime(startDate1.Value));

            if (result == 0)
            {
                return string.Compare(GetAsTextString(), ((PrmHistoryProblem)rightSide).GetAsTextString(), StringComparison.OrdinalIgnoreCase);
            }
            return result;
        }

        /// <summary>
        /// Example: a record named Asthma with the onset answer "childhood" and a record date gives
        /// "Asthma [Onset: childhood] [Recorded: &lt;short date&gt;]"; when the name is empty, the
        /// text begins with a space.
        /// </summary>
        private static void FormatProblemTextString(PrmHistoryProblem prmHistoryProblem, StringBuilder sb)
        {
            PatientProblemDiagnosisHistory ppdh = prmHistoryProblem.Problem;

            // Format: Problem name, [Onset: ppdh.OnsetTimeFrame.Answer], {Recorded:ppdh.RecordDateTime}, [Resolved: ppdh.ResolvedTimeFrame.Answer] ppdh.Notes
            if (!string.IsNullOrEmpty(ppdh.Name))
            {
                sb.Append(ppdh.Name);
            }

            if (ppdh.OnsetTimeFrame != null && !string.IsNullOrEmpty(ppdh.OnsetTimeFrame.Answer))
            {
                sb.Append(" [Onset: " + ppdh.OnsetTimeFrame.Answer + "]");
            }
            
            if (ppdh.RecordDateTimeNull != null)
            {
                sb.Append(" [Recorded: " + ppdh.RecordDateTimeNull.Value.ToShortDateString() + "]");
            }

            if (ppdh.ResolvedTimeFrame != null && !string.IsNullOrEmpty(ppdh.ResolvedTimeFrame.Answer))
            {
                    sb.Append(" [Resolved: " + ppdh.ResolvedTimeFrame.Answer + "]");
            }

            if (!string.IsNullOrEmpty(ppdh.Notes))
            {
                sb.Append(" " + ppdh.Notes);
            }

        }

        /// <summary>
        /// Null when there is no wrapped record or the record has no record date.
        /// </summary>
        private DateTime? GetRecordDate()
        {
            return this.Problem == null ? null : this.Problem.RecordDateTimeNull;
        }

        

        /// <summary>
        /// The display name is preferred over the description as the diagnosis name, and the code
        /// goes in the second code argument, while the ICD-9 path uses the first.
        /// </summary>
        void CreateDiagnosisForIcdCode10(ChartDocumentHistoryProblemCommon chartDoc)
        {
            string name = !string.IsNullOrEmpty(chartDoc.Problem.Problem.DisplayName) ? chartDoc.Problem.Problem.DisplayName : chartDoc.Problem.Description;
            var result = pdu.AddProblemDiagnosis(null, chartDoc.Problem.Problem.Code, name);
            if (result == null)
            {                
                throw new ReconcileException(chartDoc.MyUid, "CreateDiagnosisForIcdCode10 unable to create diagnosis.");
            }

            CompleteProblem(result, chartDoc);
        }

        void CreateDiagnosisForIcdCode9(ChartDocumentHistoryProblemCommon chartDoc)
        {
            string name = !string.IsNullOrEmpty(chartDoc.Problem.Problem.DisplayName) ? chartDoc.Problem.Problem.DisplayName : chartDoc.Problem.Description;
            var result = pdu.AddProblemDiagnosis(chartDoc.Problem.Problem.Code, null, name);
            if (result == null)
            {                
                throw new ReconcileException(chartDoc.MyUid, "CreateDiagnosisForIcdCode9 unable to create diagnosis.");
            }

            CompleteProblem(result, chartDoc);
        }

        /// <summary>
        /// The disease is matched on the problem's description only, not on its code. A failed
        /// match or a failed add throws before anything is completed, and CompleteProblem runs
        /// inside the unload scope.
        /// </summary>
        void CreateProblemUsingDisease(ObjectContext objectContext, ChartDocumentHistoryProblemCommon chartDoc)
        {
            // overriding HCM is very slow, so just get a list of disease that already exist.
            using(new ObjectContextUnloadType(objectContext, typeof(ListDisease)))
            {
                ListDisease disease = this.diseaseTracker.Find(objectContext, chartDoc.Problem.Description);
                if (disease == null)
                {                    
                    throw new ReconcileException(chartDoc.MyUid, "CreateProblem unable to determine disease.");
                }

                var ppdh = pdu.AddProblemDiagnosis(disease.DiseaseUid);
                if (ppdh == null)
                {                    
                    throw new ReconcileException(chartDoc.MyUid, "CreateProblemUsingDisease unable to create problem.");
                }

                CompleteProblem(ppdh, chartDoc);
            }
        }

        /// <summary>
        /// One current time is captured, so RecordDateTime and ActiveDate are identical. The onset
        /// is written to both Answer and Value of the onset time frame as a short date string. The
        /// status first comes from the parsed status code, but any end date, whether parsed or
        /// present only as EndDateString text, overrides it with the resolved problem status.
        /// Finally the new record becomes Problem and its uid becomes MyUid, so later comparisons
        /// and DeleteObject act on it.
        /// </summary>
        private void CompleteProblem(PatientProblemDiagnosisHistory ppdh, ChartDocumentHistoryProblemCommon chartDoc)
        {
            var pt = new ProblemTimes();

            ppdh.RecordDateTime = pt.Now;
            ppdh.ActiveDate = pt.GetActiveDate(chartDoc.Problem.StartDate, chartDoc.Problem.EndDate);
            var onsetDate = pt.GetOnsetDate(chartDoc.Problem.StartDate, chartDoc.Problem.EndDate);
            var resolutionDate = chartDoc.Problem.EndDate;
            ppdh.ProblemStatusUid = MapProblemStatus(chartDoc.Problem);

            if (onsetDate.HasValue)
            {
                ppdh.OnsetTimeFrame.Answer = onsetDate.Value.ToShortDateString();
                ppdh.OnsetTimeFrame.Value = onsetDate.Value.ToShortDateString();
                ppdh.OnsetTimeFrame.TimeFrameUid = SystemGuid.TimeFrame_Default;
            }

            // Example: a start date earlier than the end date gives onset at the start, resolution
            // at the end and a resolved status; with no dates at all there is no onset and no
            // resolution, and the mapped status stands.
            if (resolutionDate != null)
            {
                ppdh.ResolvedTimeFrame.Answer = resolutionDate.Value.ToShortDateString();
                ppdh.ResolvedTimeFrame.Value = resolutionDate.Value.ToShortDateString();
                ppdh.ResolvedTimeFrame.TimeFrameUid = SystemGuid.TimeFrame_Default;
                ppdh.ProblemStatusUid = SystemGuid.ProblemStatus_Resolved;
            }
            else if (!string.IsNullOrEmpty(chartDoc.Problem.EndDateString))
            {
               ppdh.ProblemStatusUid = SystemGuid.ProblemStatus_Resolved;
            }
            this.Problem = ppdh;
            this.MyUid = ppdh.PatientProblemDiagnosisHistoryUid;
        }

        /// <summary>
        /// A null problem, or a status code that matches none of the three listed values, maps to
        /// active. Matching is exact string equality on Status.Code, so Status and its Code must be
        /// present whenever problem is not null.
        /// </summary>
        private Guid MapProblemStatus(ChartDocParsing.ChartDocument_Problem problem)
        {
            if (problem == null)
            {
                return SystemGuid.ProblemDiagnosisStatusActive;
            }
            else if (problem.Status.Code.Equals("55561003"))
            {
                return SystemGuid.ProblemDiagnosisStatusActive;
            }
            else if (problem.Status.Code.Equals("73425007"))
            {
                return SystemGuid.ProblemDiagnosisStatusInactive;
            }
            else if (problem.Status.Code.Equals("413322009"))
            {
                return SystemGuid.ProblemDiagnosisStatusResolved;
            }
            else
            {
                return SystemGuid.ProblemDiagnosisStatusActive;
            }
        }

        /// <summary>
        /// Takes the time once at construction, so every value read from one instance shares the
        /// same now.
        /// </summary>
        class ProblemTimes
        {
            readonly DateTime now;

            public ProblemTimes()
            {
                this.now = DateTime.Now;
            }

            public DateTime Now
            {
                get { return this.now; }
            }

            public DateTime? GetActiveDate(DateTime? startDate, DateTime? endDate)
            {
                return now; // new active date is now for all problems.
            }

            /// <summary>
            /// If both Onset & resolution are present, Onset should take on the lesser of the two values. 
            /// If only one of the dates is present, use this for Onset.
            /// </summary>
            /// <param name="startDate"></param>
            /// <param name="endDate"></param>
            /// <returns></returns>
            public DateTime? GetOnsetDate(DateTime? startDate, DateTime? endDate)
            {
                // Example: a start in May with an end in March returns the March end date; with
                // both dates missing the result is null.
                if (startDate != null && endDate != null)
                {
                    var dt = DateTime.Compare(startDate.Value, endDate.Value);
                    if (dt < 0)
                    {
                        return startDate;
                    }
                    else if (dt == 0)
                    {
                        return startDate;
                    }
                    else // startDate > endDate!
                    {
                        return endDate;
                    }
                }
                else if(startDate != null)
                {
                    return startDate;
                }
                else
                {
                    return endDate;
                }
            }
        }
    }
}
