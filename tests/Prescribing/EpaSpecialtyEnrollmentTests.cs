using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AppService.Core.Models.Medication;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Services.NCPDP;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;
using FrameworkBO.Host;
using Neo.Core;
using Stubs.IntegrationHub;
using Xunit;

namespace FrameworkBO.Tests.Prescribing
{
    /// <summary>
    /// Sharing the Start collection with the other server tests makes xUnit run them one at a time.
    /// </summary>
    [Collection("Start")]
    public class EpaSpecialtyEnrollmentTests
    {
        // The ePA request (IEpaRequestService.SendSpoAndEpaRequest) also posts the specialty enrollment, but the client
        // sends it only after the ePA licence check (IEpaCommonService.IsSendEpaAllowed) passes, which no licence here
        // does (its refusal is tested in ClinicalServiceTests). The product also posts the enrollment when
        // the prescriber approves a pharmacy's change request (IPrescribeClientService.SendChangeRx), with no licence
        // check on that path: the test takes it. The enrolled specialty pharmacy (the integration hub, at the specialty
        // onboarding configuration's address) acknowledges it.
        [Fact]
        public void ApprovedChangeRequestEnrollsTheSpecialtyPrescription()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var hub = new IntegrationHubStandIn().Start())
            using (var scope = new AppServerCompositionRoot())
            {
                // The scope is initialized on the started server's database connection before any
                // service is taken from it.
                scope.Initialize(server.RuntimeContext.DBConnection);
                // The hub treats this pharmacy id as enrolled; it matches the master pharmacy's
                // PharmacyID and the change item's PharmacyID.
                hub.SpecialtyPharmacies.Add("7654321");
                var context = new ObjectContext();
                RelVisitMedication rvm = SpecialtyPrescription(context, hub);
                // Queues the prescription for transmission; this is saved with the rest below.
                rvm.eRxStatusUid = SystemGuid.eRxQueueForTransmissionStatusUid;
                // The prescription the pharmacy asks to change, as the patient's history holds it.
                var original = new RelVisitMedicationFactory(context).CreateObject(Guid.NewGuid());
                // The original shares the new prescription's visit and SIG, and the history row
                // below ties it to the patient.
                original.VisitUid = rvm.VisitUid;
                original.MedicationSIGUid = rvm.MedicationSIGUid;
                original.Prescribed = true;
                var history = new RelPatientMedicationFactory(context).CreateObject(Guid.NewGuid());
                history.PatientUid = rvm.Visit.PatientUid;
                history.RelVisitMedicationUid = original.RelVisitMedicationUid;
                history.MedicationSIGUid = rvm.MedicationSIGUid;
                var site = new ListServiceSiteFactory(context).CreateObject(Guid.NewGuid());
                // Only this site's id is used below, through the change item.
                site.FinancialCenterUid = Guid.NewGuid();
                // Everything is saved before any service reads it.
                context.SaveChanges();
                var prescribe = scope.GetService<IPrescribeService>();
                var request = context.CreateObject<Message_Electronic_Rx_Change_Request>(Guid.NewGuid());
                // The change is accepted with changes. The item ties pharmacy, provider, site,
                // history row and both prescriptions together by uid, and its drug repeats the
                // SIG's NDC and the item's medid.
                var item = new MessageChangeRxData.ChangeRxItem
                {
                    AcceptChangeRequest = (int)MessageChangeRxData.ChangeRxItem.DenyCode.GenericAcceptWithChanges,
                    MasterPharmacyUid = rvm.Pharmacy.MasterPharmacyUid,
                    PharmacyClearinghouseUid = SystemGuid.PharmacyClearinghouseSureScriptsUid,
                    PharmacyUid = rvm.Pharmacy.PharmacyUid,
                    ProviderUid = rvm.MedicationSIG.ProviderUid,
                    ServiceSiteUid = site.ServiceSiteUid,
                    RelPatientMedicationUid = history.RelPatientMedicationUid,
                    RelVisitMedicationUid = rvm.RelVisitMedicationUid,
                    RxMessageFromChangeRxRequest = new RxMessage<RxChangeRequest> { Body = new RxChangeRequest() },
                    medid = 586044,
                    VisitPrescription = prescribe.SerializeVisitPrescriptionDto(new SigwriterResultsDto
                    {
                        Drug = new DrugDto { FederalDeaClassCode = "0", MedId = 586044, Ndc = "00074055402", Description = rvm.MedicationSIG.Name, DrugTypeDescription = "" },
                        Instruction = new SigwriterResultsDto.InstructionDto { TotalQuantity = "2", StartText = "Inject 40 mg under the skin every 14 days" },
                        RefillQuantity = 0
                    }, true)
                };
                // These are the pharmacy's own message id for the change and the enrolled pharmacy
                // id from above.
                item.RequestInfo.MessageID = "PHARM-CHG-77";
                item.RequestInfo.PharmacyID = "7654321";

                // This path posts the enrollment without the ePA licence check; the results are
                // read back from rvm, the same tracked object the helper returned.
                scope.GetService<IPrescribeClientService>().SendChangeRx(request, item, 0, false, rvm.Visit.PatientUid, rvm.MedicationSIG.ProviderUid);

                // The SpoStatus of Pending set by the helper has become Acknowledged from the
                // hub's reply.
                Assert.Equal(RelVisitMedication.SpoStatuss.Acknowledged, rvm.SpoStatus);
                XNamespace spo = "http://www.surescripts.com/messaging";
                // The stored enrollment request is XML; its NCPDPID is matched by local name under
                // the namespaced Pharmacy element and must equal the enrolled id.
                Assert.Equal("7654321", XDocument.Parse(rvm.SpoRequest).Descendants(spo + "Pharmacy").Descendants().Single(e => e.Name.LocalName == "NCPDPID").Value);
                // The approved change also marks the prescription as prescribed.
                Assert.True(rvm.Prescribed);
            }
        }

        /// <summary>A specialty e-prescription to an enrolled pharmacy.</summary>
        private static RelVisitMedication SpecialtyPrescription(ObjectContext context, IntegrationHubStandIn hub)
        {
            new PracticeSettingsFactory(context).CreateObject(Guid.NewGuid()).Name = "Main Street Clinic";
            var partner = new ListIntegrationPartnerFactory(context).CreateObject(Guid.NewGuid());
            // This is the onboarding configuration at its fixed system id; its sync URL is the
            // hub, which is where the enrollment is posted.
            TransmissionConfiguration onboarding = new TransmissionConfigurationFactory(context).CreateObject(SystemGuid.TransmissionConfigurationSpecialtyPatientOnboard);
            onboarding.TransmissionType = "SpecialtyOnboarding";
            onboarding.IntegrationPartnerUid = partner.IntegrationPartnerUid;
            onboarding.DralanoVaultSyncURL = hub.Url;
            var master = new MasterPharmacyFactory(context).CreateObject(Guid.NewGuid());
            // The master pharmacy sits under the clearinghouse row created inline at its fixed
            // system id.
            master.PharmacyClearinghouseUid = new ListPharmacyClearinghouseFactory(context).CreateObject(SystemGuid.PharmacyClearinghouseSureScriptsUid).PharmacyClearinghouseUid;
            master.PharmacyID = "7654321";
            master.ServiceLevelCode = 1 | 4;
            master.NPI = "1972537364";
            var pharmacy = new ListPharmacyFactory(context).CreateObject(Guid.NewGuid());
            pharmacy.MasterPharmacyUid = master.MasterPharmacyUid;
            pharmacy.Name = "Specialty Rx";

            var doctor = new PersonFactory(context).CreateObject(Guid.NewGuid());
            doctor.FirstName = "Greg";
            doctor.LastName = "House";
            // The provider is created with the person's uid as its own key, so ProviderUid equals
            // PersonUid; the directory entry below relies on that when it uses provider.PersonUid.
            var provider = new ProviderFactory(context).CreateObject(doctor.PersonUid);
            provider.PersonUid = doctor.PersonUid;
            provider.NPI = "1234567893";
            provider.SPI = "1234567890001";
            provider.IsePrescribingEnabled = true;
            var directory = new ProviderDirectoryFactory(context).CreateObject(Guid.NewGuid());
            directory.ProviderUid = provider.PersonUid;
            directory.NPI = provider.NPI;
            directory.SPI = provider.SPI;
            directory.ClinicName = "Main Street Clinic";
            directory.Address.Address1 = "9 Elm St";
            directory.Address.City = "Cambridge";
            directory.Address.State = "MA";
            directory.Address.Zip = "02139";
            directory.Phone1.PhoneNumber = "6175550100";
            directory.Phone2.PhoneNumber = "6175550101";
            directory.IsChangeRxEnabled = true;

            var person = new PersonFactory(context).CreateObject(Guid.NewGuid());
            person.FirstName = "Ann";
            person.LastName = "Lee";
            person.Birthdate = new NeoDate(new DateTime(1980, 3, 2));
            var female = new ListGenderFactory(context).CreateObject(Guid.NewGuid());
            female.ANSICode = "F";
            female.SurescriptsANSICode = "F";
            person.GenderUid = female.GenderUid;
            person.Address1.Address1 = "1 Main St";
            person.Address1.City = "Cambridge";
            person.Address1.State = "MA";
            person.Address1.Zip = "02139";
            var patient = new PatientFactory(context).CreateObject(Guid.NewGuid());
            patient.PersonUid = person.PersonUid;
            patient.ExternalID = "P-77";
            var visit = new VisitFactory(context).CreateObject(Guid.NewGuid());
            visit.PatientUid = patient.PatientUid;
            visit.ProviderUid = provider.ProviderUid;
            // Uses only the date part of the local clock, with no time of day.
            visit.VisitDate = DateTime.Now.Date;

            var sig = new MedicationSIGFactory(context).CreateObject(Guid.NewGuid());
            sig.Name = "Adalimumab 40 MG/0.4ML Pen-injector Kit";
            sig.ProviderUid = provider.ProviderUid;
            sig.ProviderDirectoryUid = directory.ProviderDirectoryUid;
            sig.PharmacyUid = pharmacy.PharmacyUid;
            sig.NDC = "00074055402";
            sig.DispenseAsWritten = true;
            sig.ScheduleEPCS = "0";
            // The SIG detail carries the quantity and directions that match the TotalQuantity and
            // StartText of the change item's prescription.
            var detail = new SIGDetailFactory(context).CreateObject(Guid.NewGuid());
            detail.MedicationSIGUid = sig.MedicationSIGUid;
            detail.Quantity = "2";
            detail.QuantityTrim = "2";
            detail.DirectionEPrescribe = "Inject 40 mg under the skin every 14 days";
            var rvm = new RelVisitMedicationFactory(context).CreateObject(Guid.NewGuid());
            rvm.VisitUid = visit.VisitUid;
            rvm.MedicationSIGUid = sig.MedicationSIGUid;
            rvm.ReadyToPrescribe = true;
            // Enrollment starts Pending, and the test expects Acknowledged after the change is
            // sent.
            rvm.SpoStatus = RelVisitMedication.SpoStatuss.Pending;
            // Marks the prescription's formulary data as specialty.
            rvm.FormularyXML.IsSpecialtySureScripts = true;
            return rvm;
        }
    }
}
