/*
 * Runs care plan oversight billing from start to finish against a started server host. The first
 * test saves the whole chain: a procedure, a diagnosis, a service site with a financial center, a
 * provider on that site, an in-home medical services provider, a patient, and a care management
 * definition linked to one diagnosis. It then builds a CPO financial note in a sibling context,
 * runs it through FinancialNoteProcessor, and reads the superbill back in a third context. The
 * second test shows that CreateCPO refuses a provider uid that matches no provider. In both tests
 * the setup is saved before the sibling contexts are created.
 */
using System;
using System.IO;
using System.Linq;
using cyviRix.FrameworkBO.Services.PatientCareManagement;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using cyviRix.Prm.BusinessObject.NonEntityObjects.Financials;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Billing
{
    /// <summary>
    /// Every test class here is in the xUnit "Start" collection, so these tests never run in
    /// parallel with each other or with the other classes, each of which starts its own host.
    /// </summary>
    [Collection("Start")]
    public class CareManagementBillingTests
    {
        [Fact]
        public void CarePlanOversightIsBilledAsAnInHomeSuperbillOnTheDefinitionsDiagnosis()
        {
            // The host lives for the using block and is given a StringWriter that the test never
            // reads.
            using (ServerHost.Start(new StringWriter()))
            {
                var context = new ObjectContext();
                // billMonth is always day 1 of the previous month. If today is in month 5, it is
                // day 1 of month 4; in month 1, AddMonths rolls it back to month 12 of the year
                // before.
                DateTime billMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1);
                // Only the uid is kept. Nothing passes it to CreateCPO, yet the superbill's only
                // procedure must match it.
                Guid procedureUid = Create<ListProcedure>(context, p => p.Code = "G0181").ProcedureUid;
                Guid diagnosisUid = Create<ListDiagnosis>(context, d => d.Code = "I10").ListDiagnosisUid;
                // No FinancialCenter row is created for this uid. The superbill's center can only
                // come from the provider's default service site, which carries it.
                Guid centerUid = Guid.NewGuid();
                var site = Create<ListServiceSite>(context, s => s.FinancialCenterUid = centerUid);
                var provider = Create<Provider>(context, p => p.DefaultServiceSiteUid = site.ServiceSiteUid);
                // This in-home type is what makes the note billable. Later the test replaces it
                // with a random type to show the refusal.
                var homeCare = Create<MedicalServicesProvider>(context, m => m.MedicalServicesTypeUid = SystemGuid.MedicalServicesProviderTypeInHome);
                var person = Create<Person>(context, p => p.FullName = "Pat Example");
                var patient = Create<Patient>(context, p => p.PersonUid = person.PersonUid);
                var definition = Create<PatientCareManagement>(context, c =>
                {
                    c.PatientUid = patient.PatientUid;
                    c.CareTypeUid = SystemGuid.CarePlanOversightType;
                    c.ProviderUid = provider.ProviderUid;
                    c.MedicalServicesProviderUid = homeCare.MedicalServicesProviderUid;
                    // The effective date is two months before billMonth, so the definition is
                    // already in effect for the whole billed month.
                    c.EffectiveDate = billMonth.AddMonths(-2);
                });
                // This link is the only source of the diagnosis that the superbill's first
                // diagnosis pointer must resolve to.
                Create<RelPatientCareManagementDiagnosis>(context, r => { r.PatientCareManagementUid = definition.PatientCareManagementUid; r.DiagnosisUid = diagnosisUid; });
                context.SaveChanges();

                var noteContext = context.CreateSiblingContext();
                var note = new CCMCPOFinancialNote(noteContext) { ChargeDate = PatientCareManagementService.GetFinancialNoteChargeDate(billMonth), PatientUid = patient.PersonUid };
                string warning;
                // warning is passed as the assertion message, so a refusal reports the service's
                // own reason.
                Assert.True(PatientCareManagementService.CreateCPO(note, new PatientFactory(noteContext).FindObject(patient.PatientUid), provider.ProviderUid, billMonth, noteContext, out warning), warning);
                // The superbill read below comes from running the note through the processor. The
                // test asserts nothing about CreateCPO beyond its returning true.
                new FinancialNoteProcessor().Execute(noteContext, note, null);
                noteContext.SaveChanges();

                var reader = context.CreateSiblingContext();
                Superbill superbill = new SuperbillFactory(reader).FindFirst("PatientUid = {0}", patient.PatientUid);
                Assert.Equal(centerUid, superbill.FinancialCenterUid);
                Assert.Equal(provider.ProviderUid, superbill.ClaimingProviderUid);
                SuperbillProcedure procedure = superbill.SuperbillProcedureSuperbill.Single();
                Assert.Equal(procedureUid, procedure.ProcedureUid);
                // The pointer is a DisplayOrder value, not an index: pointer 1 selects the
                // superbill diagnosis whose DisplayOrder is 1, and that must be the linked I10
                // diagnosis.
                Assert.Equal(1, procedure.DiagnosisPointer1);
                Assert.Equal(diagnosisUid, superbill.SuperbillDiagnosisSuperbill.Single(d => d.DisplayOrder == procedure.DiagnosisPointer1).DiagnosisUid);

                // Only hospice and in-home care plan oversight is billed.
                homeCare.MedicalServicesTypeUid = Guid.NewGuid();
                // The type change is saved before a new sibling context is made, so that context
                // loads the changed provider.
                context.SaveChanges();
                var other = context.CreateSiblingContext();
                // A fresh note is used here and is never processed or saved. Only the refusal and
                // its warning text are checked.
                Assert.False(PatientCareManagementService.CreateCPO(new CCMCPOFinancialNote(other), new PatientFactory(other).FindObject(patient.PatientUid), provider.ProviderUid, billMonth, other, out warning));
                Assert.Contains("Hospice or In Home", warning);
            }
        }

        [Fact]
        public void CarePlanOversightForAProviderThatIsNotFoundIsRefusedWithAWarning()
        {
            using (ServerHost.Start(new StringWriter()))
            {
                var context = new ObjectContext();
                DateTime billMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1);
                var patient = Create<Patient>(context, p => p.PersonUid = Create<Person>(context, n => n.FullName = "Pat Example").PersonUid);
                // This definition has no provider and no medical services provider, so the refusal
                // can only turn on the provider uid passed in.
                Create<PatientCareManagement>(context, c =>
                {
                    c.PatientUid = patient.PatientUid;
                    c.CareTypeUid = SystemGuid.CarePlanOversightType;
                    c.EffectiveDate = billMonth.AddMonths(-2);
                });
                context.SaveChanges();

                var noteContext = context.CreateSiblingContext();
                string warning;
                // A newly generated uid matches no Provider row.
                Assert.False(PatientCareManagementService.CreateCPO(new CCMCPOFinancialNote(noteContext), new PatientFactory(noteContext).FindObject(patient.PatientUid), Guid.NewGuid(), billMonth, noteContext, out warning));
                // Assert.Contains on strings is an ordinal, case-sensitive match, so the warning
                // must contain lowercase "provider".
                Assert.Contains("provider", warning);
            }
        }

        /// <summary>
        /// Creates an entity in the given context and lets the caller fill its fields. Nothing is
        /// stored until the caller runs SaveChanges on that context.
        /// </summary>
        static T Create<T>(ObjectContext context, Action<T> set) where T : EntityObject
        {
            T entity = context.CreateObject<T>();
            set(entity);
            return entity;
        }
    }
}
