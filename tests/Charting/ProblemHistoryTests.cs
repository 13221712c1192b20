/*
 * Gives one patient three entries with the same disease uid, recorded in different years, plus one
 * other problem. Another patient gets a later entry for the same disease. The sort utility must
 * return one entry per disease for the first patient, keeping the latest, and nothing of the other
 * patient's.
 */
using System;
using System.IO;
using System.Linq;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.ProblemDiagnosis;
using FrameworkBO.Host;
using FrameworkBO.Util.ProblemDiagnosis;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Charting
{
    [Collection("Start")]
    public class ProblemHistorySortTests
    {
        // A problem entered three times shows once in the medical history, as its latest entry; another patient's
        // problems stay out.
        [Fact]
        public void AProblemEnteredSeveralTimesShowsOnceAsItsLatestEntry()
        {
            using (ServerHost.Start(TextWriter.Null))
            using (var oc = new ObjectContext())
            {
                Guid patientUid = Guid.NewGuid();
                Guid dryEye = Guid.NewGuid();
                Problem(oc, patientUid, dryEye, "Dry eye", 2023);
                // The latest entry is created in the middle, so creation order cannot pick it.
                PatientProblem latest = Problem(oc, patientUid, dryEye, "Dry eye", 2025);
                Problem(oc, patientUid, dryEye, "Dry eye", 2024);
                PatientProblem asthma = Problem(oc, patientUid, Guid.NewGuid(), "Asthma", 2022);
                // A later entry that belongs to another patient; it must not win over the first
                // patient's latest.
                Problem(oc, Guid.NewGuid(), dryEye, "Dry eye", 2026);

                var list = new SortProblemDiagnosisUtility().FilteredSortedList(null, new PatientMedicalHxFilterCriteria(), patientUid, NeoDate.Null, oc);

                // OrderBy on a boolean puts false first. That fixes the compared order as asthma
                // then latest, whatever order the utility returns.
                Assert.Equal(new[] { asthma.ItemUid, latest.ItemUid }, list.Cast<PatientProblem>().Select(p => p.ItemUid).OrderBy(u => u == latest.ItemUid));
            }
        }

        static PatientProblem Problem(ObjectContext oc, Guid patientUid, Guid diseaseUid, string name, int year)
        {
            PatientProblem problem = oc.CreateObject<PatientProblem>();
            problem.PatientUid = patientUid;
            problem.DiseaseUid = diseaseUid;
            problem.Name = name;
            problem.IsPatientProblem = true;
            // Only the year differs between entries, so it alone decides which entry is latest.
            problem.RecordDateTime = new NeoDate(new DateTime(year, 3, 1));
            return problem;
        }
    }
}
