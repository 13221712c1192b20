using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using cyviRix.FrameworkBO.Interfaces.Util;
using cyviRix.FrameworkBO.Util.Surescripts.Epa;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using FrameworkBO.Host;
using Neo.Core;
using Stubs.IntegrationHub;
using Xunit;

namespace FrameworkBO.Tests.Part8
{
    [Collection("Start")]
    public class EpaSpecialtyEnrollmentTests
    {
        // A specialty medication's ePA request (the start's IEpaRequestService) first posts the specialty enrollment
        // through the integration hub (the specialty onboarding configuration's address), which the enrolled specialty
        // pharmacy acknowledges; the prior-authorization request itself stays behind the e-prescribing licence check, which
        // this server has no licence for, so it is refused and nothing is queued.
        [Fact]
        public void SpecialtyMedicationIsEnrolledAndItsUnlicensedPriorAuthorizationRefused()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var hub = new IntegrationHubStandIn().Start())
            {
                hub.SpecialtyPharmacies.Add("7654321");
                var context = new ObjectContext();
                RelVisitMedication rvm = SpecialtyPrescription(context, hub);
                context.SaveChanges();

                var result = server.Container.GetInstance<IEpaRequestService>().SendSpoAndEpaRequest(context, rvm, (medication, objectContext) =>
                {
                    var initiation = new EpaInitiation(null, new EpaUser(), objectContext, medication);
                    bool valid = initiation.Validate(out EpaInitiation.EPAInitiationMessage message);
                    return (valid, initiation, message);
                });

                Assert.Equal(RelVisitMedication.SpoStatuss.Acknowledged, rvm.SpoStatus);
                XNamespace spo = "http://www.surescripts.com/messaging";
                Assert.Equal("7654321", XDocument.Parse(rvm.SpoRequest).Descendants(spo + "Pharmacy").Descendants().Single(e => e.Name.LocalName == "NCPDPID").Value);
                Assert.True(result.IsFailure);
                Assert.Contains("Practice is not licensed for E-prescribing", result.GetErrorDescription());
                Assert.Null(new TransmissionOutboundFactory(context).FindFirst("ForeignObjectUid = {0}", rvm.RelVisitMedicationUid));
            }
        }

        private class EpaUser : CurrentUserBase
        {
            public override bool Init(Guid userUid, out string msg)
            {
                msg = null;
                return true;
            }
        }

        /// <summary>A specialty e-prescription to an enrolled pharmacy for a consenting patient with Rx benefits.</summary>
        private static RelVisitMedication SpecialtyPrescription(ObjectContext context, IntegrationHubStandIn hub)
        {
            new PracticeSettingsFactory(context).CreateObject(Guid.NewGuid()).Name = "Main Street Clinic";
            var partner = new ListIntegrationPartnerFactory(context).CreateObject(Guid.NewGuid());
            TransmissionConfiguration onboarding = new TransmissionConfigurationFactory(context).CreateObject(SystemGuid.TransmissionConfigurationSpecialtyPatientOnboard);
            onboarding.TransmissionType = "SpecialtyOnboarding";
            onboarding.IntegrationPartnerUid = partner.IntegrationPartnerUid;
            onboarding.DralanoVaultSyncURL = hub.Url;
            var master = new MasterPharmacyFactory(context).CreateObject(Guid.NewGuid());
            master.PharmacyClearinghouseUid = new ListPharmacyClearinghouseFactory(context).CreateObject(SystemGuid.PharmacyClearinghouseSureScriptsUid).PharmacyClearinghouseUid;
            master.PharmacyID = "7654321";
            master.ServiceLevelCode = 1;
            var pharmacy = new ListPharmacyFactory(context).CreateObject(Guid.NewGuid());
            pharmacy.MasterPharmacyUid = master.MasterPharmacyUid;
            pharmacy.Name = "Specialty Rx";

            var doctor = new PersonFactory(context).CreateObject(Guid.NewGuid());
            doctor.FirstName = "Greg";
            doctor.LastName = "House";
            var provider = new ProviderFactory(context).CreateObject(doctor.PersonUid);
            provider.PersonUid = doctor.PersonUid;
            provider.NPI = "1234567893";
            provider.SPI = "1234567890001";
            provider.IsePrescribingEnabled = true;
            var directory = new ProviderDirectoryFactory(context).CreateObject(Guid.NewGuid());
            directory.ProviderUid = provider.PersonUid;
            directory.NPI = provider.NPI;
            directory.SPI = provider.SPI;

            var person = new PersonFactory(context).CreateObject(Guid.NewGuid());
            person.FirstName = "Ann";
            person.LastName = "Lee";
            person.Birthdate = new NeoDate(new DateTime(1980, 3, 2));
            var female = new ListGenderFactory(context).CreateObject(Guid.NewGuid());
            female.ANSICode = "F";
            female.SurescriptsANSICode = "F";
            person.GenderUid = female.GenderUid;
            person.Address1.Zip = "02139";
            var patient = new PatientFactory(context).CreateObject(Guid.NewGuid());
            patient.PersonUid = person.PersonUid;
            patient.ExternalID = "P-77";
            patient.eRXHPatientConsent = true;
            var coverage = new PatienteRxEligibilityFactory(context).CreateObject(Guid.NewGuid());
            coverage.PatientUid = patient.PatientUid;
            coverage.PayorID = "T00000000020627";
            coverage.InterchangeControlNumber = "000000123";
            coverage.SubscriberID = "ZX8812";
            var visit = new VisitFactory(context).CreateObject(Guid.NewGuid());
            visit.PatientUid = patient.PatientUid;
            visit.ProviderUid = provider.ProviderUid;

            var sig = new MedicationSIGFactory(context).CreateObject(Guid.NewGuid());
            sig.Name = "Adalimumab 40 MG/0.4ML Pen-injector Kit";
            sig.ProviderUid = provider.ProviderUid;
            sig.ProviderDirectoryUid = directory.ProviderDirectoryUid;
            sig.PharmacyUid = pharmacy.PharmacyUid;
            sig.PatienteRxEligibilityUid = coverage.PatienteRxEligibilityUid;
            sig.NDC = "00074055402";
            sig.DispenseAsWritten = true;
            sig.ScheduleEPCS = "0";
            var detail = new SIGDetailFactory(context).CreateObject(Guid.NewGuid());
            detail.MedicationSIGUid = sig.MedicationSIGUid;
            detail.Quantity = "2";
            detail.QuantityTrim = "2";
            detail.DirectionEPrescribe = "Inject 40 mg under the skin every 14 days";
            var rvm = new RelVisitMedicationFactory(context).CreateObject(Guid.NewGuid());
            rvm.VisitUid = visit.VisitUid;
            rvm.MedicationSIGUid = sig.MedicationSIGUid;
            rvm.ReadyToPrescribe = true;
            rvm.SpoStatus = RelVisitMedication.SpoStatuss.Pending;
            rvm.ePAStatus = RelVisitMedication.ePAStatuss.Initial;
            rvm.FormularyXML.IsSpecialtySureScripts = true;
            return rvm;
        }
    }
}
