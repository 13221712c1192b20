/*
 * Imports one coded problem from a chart document into a patient's problem history through
 * PrmHistoryProblem. That class is built on a DiseaseTracker and a ProblemDiagnosisUtility for the
 * same patient. Imported() wraps the problem the way a parsed document supplies it. Each test
 * calls CreateProblem once and reads the resulting PatientProblemDiagnosisHistory row: which code
 * column the code lands in by its code system, which status and onset the row takes, and that a
 * problem without a code or a known disease throws ReconcileException and leaves no row.
 */
using System;
using System.IO;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory;
using cyviRix.Prm.Client.UI.Attachments.ClinicalInformationReconciliation;
using FrameworkBO.Host;
using FrameworkBO.Util.ChartDocParsing;
using FrameworkBO.Util.ClincalDocument.ClinicalInformationReconciliation.ChartDocument;
using FrameworkBO.Util.ClincalDocument.ClinicalInformationReconciliation.PrmProblem;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Interoperability
{
    [Collection("Start")]
    public class ProblemReconcileTests
    {
        /// <summary>
        /// The description, the code's display name and the dates are set separately so a test can
        /// see which one feeds the row. The status is a bare code with no code system, and the
        /// second constructor argument is null.
        /// </summary>
        static ChartDocumentHistoryProblemCommon Imported(string code, string codeSystem, string status, DateTime? start, DateTime? end)
        {
            var problem = new ChartDocument_Problem { Description = "Essential hypertension", StartDate = start, EndDate = end };
            problem.Problem = new CodedValue { Code = code, CodeSystemIdentifier = codeSystem, DisplayName = "Hypertension" };
            problem.Status = new CodedValue { Code = status };
            return new ChartDocumentHistoryProblemCommon(problem, null);
        }

        [Fact]
        public void ImportedIcd10ProblemBecomesAHistoryRowWithTheDocumentsStatusAndOnset()
        {
            using (ServerHost.Start(new StringWriter()))
            using (var oc = new ObjectContext())
            {
                Guid patientUid = Guid.NewGuid();
                var pdu = new ProblemDiagnosisUtility(patientUid, Guid.NewGuid(), NeoDate.Today, oc, null);
                var reconciled = new PrmHistoryProblem(new DiseaseTracker(patientUid), pdu);

                // The code system passed with I10 puts the code in Code10 and leaves Code9 empty.
                // The status code given here maps to the inactive status, and with no end date the
                // onset is the start date.
                reconciled.CreateProblem(Imported("I10", "2.16.840.1.113883.6.90", "73425007", new DateTime(2019, 4, 2), null), patientUid, oc);

                PatientProblemDiagnosisHistory row = reconciled.Problem;
                Assert.Equal(row.PatientProblemDiagnosisHistoryUid, reconciled.MyUid);
                Assert.Equal("I10", row.Code10);
                Assert.Null(row.Code9);
                Assert.Equal(SystemGuid.ProblemDiagnosisStatusInactive, row.ProblemStatusUid);
                Assert.Equal(new DateTime(2019, 4, 2).ToShortDateString(), row.OnsetTimeFrame.Answer);
                // The text form starts with the code's display name, not Description. Onset and
                // recorded dates follow, and the recorded date is checked against today.
                Assert.StartsWith("Hypertension [Onset: " + new DateTime(2019, 4, 2).ToShortDateString() + "] [Recorded: " + DateTime.Today.ToShortDateString() + "]", reconciled.GetAsTextString());
            }
        }

        [Fact]
        public void AnEndDateResolvesTheProblemWhateverItsStatusAndOnsetTakesTheEarlierDate()
        {
            using (ServerHost.Start(new StringWriter()))
            using (var oc = new ObjectContext())
            {
                Guid patientUid = Guid.NewGuid();
                var reconciled = new PrmHistoryProblem(new DiseaseTracker(patientUid), new ProblemDiagnosisUtility(patientUid, Guid.NewGuid(), NeoDate.Today, oc, null));

                // The start date here is later than the end date. The onset takes the end date,
                // the earlier of the two, and the end date alone sets both the resolved time frame
                // and the resolved status even though a status code is supplied.
                reconciled.CreateProblem(Imported("401.9", "2.16.840.1.113883.6.103", "55561003", new DateTime(2020, 3, 5), new DateTime(2020, 1, 10)), patientUid, oc);

                Assert.Equal("401.9", reconciled.Problem.Code9);
                Assert.Equal(SystemGuid.ProblemStatus_Resolved, reconciled.Problem.ProblemStatusUid);
                Assert.Equal(new DateTime(2020, 1, 10).ToShortDateString(), reconciled.Problem.OnsetTimeFrame.Answer);
                Assert.Equal(new DateTime(2020, 1, 10).ToShortDateString(), reconciled.Problem.ResolvedTimeFrame.Answer);
            }
        }

        [Fact]
        public void AnUncodedProblemWhoseDiseaseIsUnknownIsRefused()
        {
            using (ServerHost.Start(new StringWriter()))
            using (var oc = new ObjectContext())
            {
                Guid patientUid = Guid.NewGuid();
                var reconciled = new PrmHistoryProblem(new DiseaseTracker(patientUid), new ProblemDiagnosisUtility(patientUid, Guid.NewGuid(), NeoDate.Today, oc, null));
                // An empty code and code system leave only the names to identify the disease. With
                // none found, CreateProblem throws.
                var imported = Imported("", "", "55561003", null, null);

                Assert.Throws<ReconcileException>(() => reconciled.CreateProblem(imported, patientUid, oc));
                // After the throw neither Problem nor MyUid is set, so a failed import leaves no
                // half-built row behind.
                Assert.Null(reconciled.Problem);
                Assert.Equal(Guid.Empty, reconciled.MyUid);
            }
        }
    }
}
