/*
 * Saves drug-allergy history for two patients and leaves a third with none. One patient's entry
 * lists a drug and the other's holds only the no-known-drug-allergies question. The test then asks
 * the allergy service from the initialized container for each patient's status. The host must
 * start and the scope must be initialized with its database connection before any service is
 * resolved. The entries are saved first because the service reads through its own fresh
 * ObjectContext.
 */
using System;
using System.IO;
using AppService.Core.Models.FND.Allergies;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.FrameworkBO.Interfaces.Patients;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Charting
{
    /// <summary>
    /// The patient header's drug allergy status, read by the allergy service the start's container gives the header:
    /// an allergy, only a "no known drug allergies" entry, or nothing recorded.
    /// </summary>
    [Collection("Start")]
    public class PatientHeaderAllergyTests
    {
        [Fact]
        public void TheDrugAllergyStatusIsAllergiesNoKnownAllergiesOrNotAsked()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var oc = new ObjectContext();
                // notAsked gets no history at all, and that must read as NotAsked.
                Guid allergic = Guid.NewGuid(), noKnown = Guid.NewGuid(), notAsked = Guid.NewGuid();
                AddDrugAllergyEntry(oc, allergic, "Penicillin");
                // Only the question text sets this entry apart from the allergy. The service must
                // read it as a statement of no allergies, not as an allergy it names.
                AddDrugAllergyEntry(oc, noKnown, "* NO KNOWN DRUG ALLERGIES");
                oc.SaveChanges();

                Assert.NotNull(scope.GetService<IPatientHeaderService>());
                var service = scope.GetService<IFndAllergiesService>();
                Func<Guid, PatientAllergyStatusEnum> status = patient =>
                    service.GetPatientAllergyStatus(new ObjectContext(), SystemGuid.HistoryGroupDrugAllergy, patient, Guid.Empty);
                Assert.Equal(PatientAllergyStatusEnum.Allergies, status(allergic));
                Assert.Equal(PatientAllergyStatusEnum.NoKnownAllergies, status(noKnown));
                Assert.Equal(PatientAllergyStatusEnum.NotAsked, status(notAsked));
            }
        }

        /// <summary>
        /// Each entry is a history row in the drug-allergy group, a list question holding the text,
        /// and a detail row joining the two by their uids. All three stay unsaved until the caller
        /// saves the context.
        /// </summary>
        private static void AddDrugAllergyEntry(ObjectContext oc, Guid patientUid, string question)
        {
            var history = new PatientHistoryFactory(oc).CreateObject();
            history.PatientUid = patientUid;
            history.HistoryGroupUid = SystemGuid.HistoryGroupDrugAllergy;
            // Active from the day before the test runs.
            history.ActiveDate = DateTime.Today.AddDays(-1);
            var listQuestion = new ListQuestionFactory(oc).CreateObject();
            listQuestion.Name = question;
            var detail = new PatientHistoryDetailFactory(oc).CreateObject();
            detail.PatientHistoryUid = history.PatientHistoryUid;
            detail.QuestionUid = listQuestion.QuestionUid;
            detail.QuestionName = question;
        }
    }
}
