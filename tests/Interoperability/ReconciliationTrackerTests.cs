/*
 * Runs DiseaseTracker and QuestionTracker against the server's store. Diseases and questions they
 * create in a context are remembered, and DeleteUnusedDiseases or DeleteUnusedQuestions removes
 * those that no diagnosis or history answer refers to. Entries that existed before the tracker,
 * and created ones now in use, survive. Each test checks the outcome through a fresh
 * ObjectContext, so only saved rows count. The last test covers CcdCodes' naming of code-system
 * OIDs, which needs no store.
 */
using System;
using System.IO;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory;
using cyviRix.Prm.Client.UI.Attachments.ClinicalInformationReconciliation;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Interoperability
{
    /// <summary>
    /// Clinical-document reconciliation: the diseases and history questions it creates while importing are
    /// dropped again when nothing of the patient uses them; coding-system names of imported codes.
    /// </summary>
    [Collection("Start")]
    public class ReconciliationTrackerTests
    {
        [Fact]
        public void DiseasesCreatedDuringReconciliationThatNoDiagnosisOfThePatientUsesAreDeleted()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var setup = new ObjectContext();
                ListDisease asthma = new ListDiseaseFactory(setup).CreateObject();
                asthma.Name = "Asthma";
                setup.SaveChanges();

                Guid patientUid = Guid.NewGuid();
                var oc = new ObjectContext();
                var tracker = new DiseaseTracker(patientUid);
                // Find returns the already saved disease by name. An empty name finds nothing.
                Assert.Equal(asthma.DiseaseUid, tracker.Find(oc, "Asthma").DiseaseUid);
                Assert.Null(tracker.Find(oc, ""));

                var longName = new DiseaseTracker.DiseaseCreationParameters();
                // A name longer than the limit is cut to 97 characters plus "...", 100 in all. The
                // full name is kept in Notes ahead of the note text, joined by a space.
                longName.CreateName(new string('x', 120));
                longName.CreateNote("from the imported document");
                ListDisease unused = tracker.Create(oc, longName);
                var goutName = new DiseaseTracker.DiseaseCreationParameters();
                goutName.CreateName("Gout");
                ListDisease gout = tracker.Create(oc, goutName);
                // Only Gout gets a diagnosis for the patient, added unsaved in the tracker's
                // context, so the long-named disease is the unused one.
                new ProblemDiagnosisUtility(patientUid, Guid.NewGuid(), NeoDate.Today, oc, null).AddProblemDiagnosis(gout.DiseaseUid);

                Assert.Equal(new string('x', 97) + "...", unused.Name);
                Assert.Equal(new string('x', 120) + " from the imported document", unused.Notes);

                // DeleteUnusedDiseases runs before SaveChanges, so the unsaved diagnosis in the
                // same context already counts as a use.
                tracker.DeleteUnusedDiseases(oc);
                oc.SaveChanges();

                var check = new ListDiseaseFactory(new ObjectContext());
                Assert.NotNull(check.FindObject(gout.DiseaseUid));
                Assert.NotNull(check.FindObject(asthma.DiseaseUid));
                // The deleted row can't be found by its truncated name, so it is looked up by the
                // full-name note instead.
                Assert.Null(check.FindFirst("Notes = {0}", new string('x', 120) + " from the imported document"));
            }
        }

        [Fact]
        public void ADiseaseCreatedDuringReconciliationThatAnExistingDiagnosisNowUsesIsKept()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                Guid patientUid = Guid.NewGuid();
                var setup = new ObjectContext();
                PatientProblemDiagnosisHistory existing = new PatientProblemDiagnosisHistoryFactory(setup).CreateObject();
                existing.PatientUid = patientUid;
                // The existing diagnosis has only a name at this point. Its DiseaseUid is pointed
                // at the new disease later, in the tracker's context.
                existing.Name = "Gout";
                setup.SaveChanges();

                var oc = new ObjectContext();
                var tracker = new DiseaseTracker(patientUid);
                var goutName = new DiseaseTracker.DiseaseCreationParameters();
                goutName.CreateName("Gout");
                ListDisease gout = tracker.Create(oc, goutName);
                // The row is loaded into the tracker's context and changed there without saving.
                // DeleteUnusedDiseases still sees this new reference and keeps Gout.
                new PatientProblemDiagnosisHistoryFactory(oc).FindObject(existing.PatientProblemDiagnosisHistoryUid).DiseaseUid = gout.DiseaseUid;

                tracker.DeleteUnusedDiseases(oc);
                oc.SaveChanges();

                Assert.NotNull(new ListDiseaseFactory(new ObjectContext()).FindObject(gout.DiseaseUid));
            }
        }

        [Fact]
        public void QuestionsCreatedDuringReconciliationWithoutAPatientAnswerAreDeleted()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                Guid familyHistory = Guid.NewGuid();
                var oc = new ObjectContext();
                var tracker = new QuestionTracker();
                // Both questions go in the same history group with distinct display orders. Only
                // the first gets a PatientHistoryDetail answer.
                ListQuestion answered = tracker.Create(oc, new QuestionTracker.QuestionCreationParameters { QuestionName = "Father: diabetes", HistoryGroupUid = familyHistory, DisplayOrder = 1 });
                ListQuestion unanswered = tracker.Create(oc, new QuestionTracker.QuestionCreationParameters { QuestionName = "Mother: stroke", HistoryGroupUid = familyHistory, DisplayOrder = 2 });
                PatientHistoryDetail detail = new PatientHistoryDetailFactory(oc).CreateObject();
                detail.QuestionUid = answered.QuestionUid;

                // Questions created through the tracker allow multiple answers.
                Assert.True(answered.AllowMultiple);
                // Find matches on name and group together. The same name under another group finds
                // nothing, and a match is the very instance created in this context.
                Assert.Same(answered, tracker.Find(oc, "Father: diabetes", familyHistory));
                Assert.Null(tracker.Find(oc, "Father: diabetes", Guid.NewGuid()));

                tracker.DeleteUnusedQuestions(oc);
                oc.SaveChanges();

                var check = new ListQuestionFactory(new ObjectContext());
                Assert.NotNull(check.FindObject(answered.QuestionUid));
                Assert.Null(check.FindObject(unanswered.QuestionUid));
            }
        }

        [Fact]
        public void OnlySnomedRxNormAndNdcCodesGetACodingSystemName()
        {
            // Only these three OIDs get a name. Any other code system, including the first ICD-10
            // entry, and null all give UNKNOWN.
            Assert.Equal("SNOMED", CcdCodes.GetCodingSystemName(CcdCodes.CodeSystemSnoMedOid));
            Assert.Equal("RXNORM", CcdCodes.GetCodingSystemName(CcdCodes.CodeSystemRxNormOid));
            Assert.Equal("NDC", CcdCodes.GetCodingSystemName(CcdCodes.CodeSystemNdcOid));
            Assert.Equal("UNKNOWN", CcdCodes.GetCodingSystemName(CcdCodes.Icd10CodeSystem[0]));
            Assert.Equal("UNKNOWN", CcdCodes.GetCodingSystemName(null));
        }
    }
}
