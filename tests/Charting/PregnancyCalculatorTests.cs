/*
 * Saves two obstetric cases for one patient: a closed old case and an open case whose
 * estimated-delivery module holds a final due date. It then checks the pregnancy service's
 * active-case test and quick-view text for that patient, and for a patient with no case at all.
 */
using System;
using System.IO;
using cyviRix.FrameworkBO.Services.Pregnancy;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Charting
{
    /// <summary>
    /// Tests in the Start collection never run in parallel with each other.
    /// </summary>
    [Collection("Start")]
    public class PregnancyCalculatorTests
    {
        [Fact]
        public void QuickViewCountsGestationalAgeBackFromTheOpenCasesDueDate()
        {
            using (ServerHost.Start(new StringWriter()))
            {
                var context = new ObjectContext();
                Guid patientUid = Guid.NewGuid(), otherUid = Guid.NewGuid();
                // The expected GA of 20w 3d is 280 days less the 137 left to the due date, which
                // gives 143 days, or 20 weeks and 3 days.
                DateTime due = DateTime.Today.AddDays(137);
                // This closed case has an older due date, which must not be the one picked.
                Case(context, patientUid, DateTime.Today.AddYears(-2), DateTime.Today.AddYears(-1), DateTime.Today.AddDays(-300));
                Case(context, patientUid, DateTime.Today.AddDays(-140), null, due);
                context.SaveChanges();

                var service = new PregnancyCalculatorService();
                var reader = context.CreateSiblingContext();
                Assert.True(service.HasActivePregnancyCase(reader, patientUid));
                // The expected text ends with " - " after the due date.
                Assert.Equal("GA: 20w 3d - EDD: " + due.ToShortDateString() + " - ", service.GetPregnancyDataQuickView(reader, patientUid));
                Assert.False(service.HasActivePregnancyCase(reader, otherUid));
                // A patient with no case gets the word Unknown as the gestational age.
                Assert.Equal("GA: Unknown", service.GetGestationalAge(reader, otherUid));
            }
        }

        static void Case(ObjectContext context, Guid patientUid, DateTime start, DateTime? end, DateTime finalEdd)
        {
            Guid caseUid = Guid.NewGuid();
            var patientCase = context.CreateObject<PatientCase>(caseUid);
            patientCase.PatientCaseUid = caseUid;
            patientCase.PatientUid = patientUid;
            patientCase.CaseTypeUid = SystemGuid.OBCaseTypeUid;
            patientCase.StartDate = start;
            // Open cases leave EndDate unset.
            if (end.HasValue)
            {
                patientCase.EndDate = end.Value;
            }
            var module = context.CreateObject<PatientCaseModuleData>(Guid.NewGuid());
            module.PatientCaseUid = caseUid;
            module.Name = PregnancyUtils.EstimatedDeliveryDateModule;
            // The initial due date lies five days after the final one. So the quick-view date
            // matching the final one shows which value is read.
            module.ModuleData = $"<Module><Control Name=\"prmTextBoxInitialEDD\" Value=\"{finalEdd.AddDays(5):yyyy-MM-dd}\"/><Control Name=\"prmTextBoxFinalEDD\" Value=\"{finalEdd:yyyy-MM-dd}\"/></Module>";
        }
    }
}
