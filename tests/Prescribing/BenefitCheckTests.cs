using System;
using System.IO;
using System.Linq;
using AppService.Core.Models.Surescripts;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Util.Surescripts.RFS;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Stubs.IntegrationHub;
using Xunit;

namespace FrameworkBO.Tests.Prescribing
{
    [Collection("Start")]
    public class BenefitCheckTests
    {
        // A patient medication benefit check for a prescription goes to the clearinghouse through the integration hub (the
        // PMBC transmission's mailbox is opened on first use) and the payer's answer for the drug's NDC becomes the
        // requested medication's pricing at each pharmacy, with prior authorization as a restriction.
        [Fact]
        public void BenefitCheckReadsThePayersPricingForThePrescribedDrug()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var hub = new IntegrationHubStandIn().Start())
            {
                RestSurescriptsService service = Prescription(hub, "PMBC", out TransmissionConfiguration pmbc);

                // Blocking on .Result keeps the test synchronous; a failed call surfaces here as
                // an AggregateException.
                var response = service.GetPMBCData().Result;

                Assert.Equal(StatusEnum.completed, response.Status);
                var requested = response.Medications.Single();
                Assert.Equal("Atorvastatin 20 MG Oral Tablet", requested.Description);
                var pricing = requested.PricingCoverages.Single();
                Assert.Equal("Corner Pharmacy", pricing.PharmacyName);
                Assert.Equal("12.50", pricing.PatientPayAmount);
                Assert.Contains("Prior Authorization Required", pricing.Restrictions);
                // A fresh context re-reads the saved PMBC configuration, which shows that the
                // mailbox client id opened during the check was stored and not only set in memory.
                Assert.False(string.IsNullOrEmpty(new TransmissionConfigurationFactory(new ObjectContext()).FindObject(pmbc.TransmissionConfigurationUid).NorsaviaClientID));
            }
        }

        // The representative formulary check of the same prescription (its own RFS transmission) reads the payer's
        // formulary status of the drug.
        [Fact]
        public void FormularyCheckReadsThePayersFormularyStatusOfThePrescribedDrug()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var hub = new IntegrationHubStandIn().Start())
            {
                RestSurescriptsService service = Prescription(hub, "RFS", out _);

                var response = service.GetRFSData().Result;

                Assert.Equal(StatusEnum.completed, response.Status);
                var requested = response.Medications.Single();
                Assert.Equal("Atorvastatin 20 MG Oral Tablet", requested.Description);
                // The hub was given formulary status "2"; the response is expected to carry it as
                // this text.
                Assert.Equal("On-Formulary/Non-Preferred", requested.FormularyStatus);
            }
        }

        private static RestSurescriptsService Prescription(IntegrationHubStandIn hub, string transmissionType, out TransmissionConfiguration configuration)
        {
            // PriorAuthRequired is what the benefit test expects to surface as the "Prior
            // Authorization Required" restriction.
            hub.AddBenefit(new HubBenefit { Ndc = "00093721401", DrugDescription = "Atorvastatin 20 MG Oral Tablet", PharmacyNcpdpId = "4455667",
                PharmacyName = "Corner Pharmacy", PatientPayAmount = "12.50", FormularyStatus = "2", PriorAuthRequired = true });
            var context = new ObjectContext();
            new PracticeSettingsFactory(context).CreateObject(Guid.NewGuid()).Name = "Main Street Clinic";
            configuration = new TransmissionConfigurationFactory(context).CreateObject();
            configuration.TransmissionType = transmissionType;
            configuration.DralanoVaultSyncURL = hub.Url;
            configuration.DralanoVaultURL = hub.Url;
            MedicationSIG sig = new MedicationSIGFactory(context).CreateObject();
            sig.Name = "Atorvastatin 20 mg tablet";
            sig.NDC = "00093721401";
            RelVisitMedication medication = new RelVisitMedicationFactory(context).CreateObject();
            medication.MedicationSIG = sig;
            // Saved so the configuration can later be re-read from a fresh context, as the benefit
            // test does.
            context.SaveChanges();
            var serverContext = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
            return new RestSurescriptsService(serverContext, context, null, null, medication);
        }
    }
}
