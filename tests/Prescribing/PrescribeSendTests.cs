/*
 * Every test builds the same ready-to-send visit prescription with Prescription, then changes one
 * thing: the NPI, the pharmacy's clearinghouse, the patient's SSN, a supervising provider, or the
 * message to answer. Validation tests read the refusal text returned by EPrescribeValidate, while
 * status and send tests inspect the prescription or the rows written afterwards. Tests that talk
 * to the vault start an IntegrationHubStandIn and point a transmission configuration's sync and
 * async URLs at it, then check what it recorded. The directory and mailbox tests first create a
 * mailbox, after which the configuration carries the client id the hub knows.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using cyviRix.Framework.Context;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Services.NCPDP;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util.NCPDPD;
using Neo.Core;
using Stubs.IntegrationHub;
using Xunit;

namespace FrameworkBO.Tests.Prescribing
{
    /// <summary>
    /// Validating and sending a visit's prescriptions, answering a pharmacy's change request, registering a
    /// prescriber in the directory and downloading what waits in the mailbox, through the start's container; messages
    /// reach the Norsavia vault (the integration hub's stand-in) at the URLs of the product's transmission configuration.
    /// </summary>
    [Collection("Start")]
    public class PrescribeSendTests
    {
        /// <summary>
        /// Passed to Prescription for a valid prescriber and compared with the NPI found in the
        /// sent messages.
        /// </summary>
        const string Npi = "1234567893";

        /// <summary>A visit with one e-prescription to a Surescripts pharmacy, ready to send.</summary>
        static RelVisitMedication Prescription(ObjectContext context, string npi)
        {
            // These are reference rows under fixed system Guids: a named practice, the new_rx
            // message type, and the clearinghouse the master pharmacy belongs to.
            new PracticeSettingsFactory(context).CreateObject(Guid.NewGuid()).Name = "Main Street Clinic";
            new ListeRxMessageTypeFactory(context).CreateObject(SystemGuid.eRxMessageType_new_rx).Tag = "new_rx";
            var clearinghouse = new ListPharmacyClearinghouseFactory(context).CreateObject(SystemGuid.PharmacyClearinghouseSureScriptsUid);
            var master = new MasterPharmacyFactory(context).CreateObject(Guid.NewGuid());
            master.PharmacyClearinghouseUid = clearinghouse.PharmacyClearinghouseUid;
            master.PharmacyID = "1234567";
            master.ServiceLevelCode = 1;
            master.Name = "Corner Drug";
            var pharmacy = new ListPharmacyFactory(context).CreateObject(Guid.NewGuid());
            pharmacy.MasterPharmacyUid = master.MasterPharmacyUid;
            pharmacy.Name = "Corner Drug";

            var doctor = new PersonFactory(context).CreateObject(Guid.NewGuid());
            doctor.FirstName = "Greg";
            doctor.LastName = "House";
            // The provider is created with the doctor's PersonUid as its key, so ProviderUid and
            // PersonUid are the same Guid; the directory row relies on that by using PersonUid as
            // its ProviderUid.
            var provider = new ProviderFactory(context).CreateObject(doctor.PersonUid);
            provider.PersonUid = doctor.PersonUid;
            provider.NPI = npi;
            provider.IsePrescribingEnabled = true;
            var directory = new ProviderDirectoryFactory(context).CreateObject(Guid.NewGuid());
            directory.ProviderUid = provider.PersonUid;
            directory.NPI = npi;
            // The directory entry repeats the NPI, adds an SPI, and is linked from the sig.
            directory.SPI = "1234567890001";

            var person = new PersonFactory(context).CreateObject(Guid.NewGuid());
            person.FirstName = "Ann";
            person.LastName = "Lee";
            person.Birthdate = new NeoDate(new DateTime(1980, 3, 2));
            var female = new ListGenderFactory(context).CreateObject(Guid.NewGuid());
            female.ANSICode = "F";
            person.GenderUid = female.GenderUid;
            person.Address1.Zip = "02139";
            var patient = new PatientFactory(context).CreateObject(Guid.NewGuid());
            patient.PersonUid = person.PersonUid;
            var visit = new VisitFactory(context).CreateObject(Guid.NewGuid());
            visit.PatientUid = patient.PatientUid;
            visit.ProviderUid = provider.ProviderUid;

            var sig = new MedicationSIGFactory(context).CreateObject(Guid.NewGuid());
            sig.Name = "Lisinopril 10 MG Oral Tablet";
            sig.ProviderUid = provider.ProviderUid;
            sig.ProviderDirectoryUid = directory.ProviderDirectoryUid;
            sig.PharmacyUid = pharmacy.PharmacyUid;
            sig.NDC = "00093011101";
            sig.ScheduleEPCS = "0";
            var detail = new SIGDetailFactory(context).CreateObject(Guid.NewGuid());
            detail.MedicationSIGUid = sig.MedicationSIGUid;
            detail.Quantity = "30";
            // The one detail line gets a quantity of 30 in both fields and the e-prescribe
            // direction text.
            detail.QuantityTrim = "30";
            detail.DirectionEPrescribe = "Take 1 tablet by mouth daily";
            var rvm = new RelVisitMedicationFactory(context).CreateObject(Guid.NewGuid());
            rvm.VisitUid = visit.VisitUid;
            rvm.MedicationSIGUid = sig.MedicationSIGUid;
            // The prescription is marked ready and queued for transmission, but nothing here is
            // saved, so each test decides whether and when to save.
            rvm.ReadyToPrescribe = true;
            rvm.eRxStatusUid = SystemGuid.eRxQueueForTransmissionStatusUid;
            return rvm;
        }

        [Fact]
        public void AValidPrescriptionGoesOutAsTheNewRxTheVaultReceives()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var vault = new IntegrationHubStandIn().Start())
            {
                // Sets the ambient server context that the later client send is given.
                PRMServerContext.Current = new PRMServerContext("127.0.0.1", 8000, "127.0.0.1", "cyviRix", false);
                var context = new ObjectContext();
                RelVisitMedication rvm = Prescription(context, Npi);
                // The eRx configuration's sync and async URLs both point at the hub, so sending
                // reaches no other endpoint.
                var eRx = new TransmissionConfigurationFactory(context).CreateObject(Guid.NewGuid());
                eRx.TransmissionType = "eRx";
                eRx.DralanoVaultSyncURL = vault.Url;
                eRx.DralanoVaultURL = vault.Url;

                // SubmitERx works on the unsaved objects; the save that follows stores what it
                // created, which the fresh context then finds by the prescription's Uid.
                Assert.True(server.Container.GetInstance<IPrescribeService>().SubmitERx(rvm.Visit, Guid.Empty, null));
                context.SaveChanges();
                eRxOutbound newRx = new eRxOutboundFactory(new ObjectContext()).FindFirst("RelVisitMedicationUid = {0}", rvm.RelVisitMedicationUid);
                // The in-memory prescription has moved to the transmit status.
                Assert.Equal(RelVisitMedication.Statuss.ePrescribeTransmit, rvm.Status);

                // Sends the stored message XML synchronously under the "eRx" type, the same type
                // the configuration was given.
                string reply = server.Container.GetInstance<INorsaviaClientUtil>().SendSyncNorsaviaMessage(PRMServerContext.Current, "eRx", newRx.MessageXML);

                Assert.Contains("<status>success</status>", reply);
                HubRequest sent = vault.VaultMessages.Single();
                // The client id is read from the saved configuration, since the test never assigns
                // one.
                Assert.Equal(new TransmissionConfigurationFactory(new ObjectContext()).FindObject(eRx.TransmissionConfigurationUid).NorsaviaClientID, sent.NorsaviaClientId);
                XElement message = XElement.Parse(sent.Body);
                // dlgRef carries the outbound row's order number, linking the vault message to it.
                Assert.Equal(newRx.OrderNumber, (string)message.Attribute("dlgRef"));
                Assert.Equal(Npi, (string)message.Element("prescriber").Attribute("NPI"));
                Assert.Equal("1234567", (string)message.Element("pharmacy").Attribute("NCPDPID"));
                Assert.Equal("Lee", (string)message.Element("patient").Attribute("lastName"));
            }
        }

        [Fact]
        public void APrescriptionWithoutThePrescribersNpiIsRefused()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                // Nothing is saved; validation works on the in-memory prescription made with a
                // null NPI.
                RelVisitMedication rvm = Prescription(new ObjectContext(), null);

                // The refusal is a text of messages that each end in "; ", so the assertion
                // includes the separator.
                string refusal = server.Container.GetInstance<IPrescribeService>().EPrescribeValidate(rvm, false, Guid.Empty, false, false, false);

                Assert.Contains("Provider NPI number is required; ", refusal);
            }
        }

        [Fact]
        public void AFaxPrescriptionWithoutACoverSheetIsNotPendingTransmission()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                RelVisitMedication rvm = Prescription(context, Npi);
                // Moves the pharmacy's master to the fax clearinghouse, makes its first phone a
                // fax number, and enables fax prescribing for the provider.
                rvm.Pharmacy.MasterPharmacy.PharmacyClearinghouseUid = new ListPharmacyClearinghouseFactory(context).CreateObject(SystemGuid.PharmacyClearinghouseFaxUid).PharmacyClearinghouseUid;
                rvm.Pharmacy.Phone1.PhoneTypeUid = SystemGuid.PhoneType_Fax;
                rvm.MedicationSIG.Provider.IsFaxPrescribingEnabled = true;

                // EPrescribeStatus sets eRxStatusUid on the prescription it is given; the expected
                // value is a fixed Guid, not the queue-for-transmission status Prescription set.
                server.Container.GetInstance<IPrescribeService>().EPrescribeStatus(rvm, true);

                Assert.Equal(new Guid("F2D16555-CBB4-48CC-86DD-322E67E1100A"), rvm.eRxStatusUid);
            }
        }

        [Fact]
        public void APrescriptionForAPatientWithATenDigitSsnIsRefused()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                RelVisitMedication rvm = Prescription(new ObjectContext(), Npi);
                // Ten digits is one more than the nine the refusal asks for.
                rvm.Visit.Patient.Person.SocialSecurityNumber = "1234567890";

                // Unlike the NPI test, this call passes true for the fourth and fifth arguments.
                string refusal = server.Container.GetInstance<IPrescribeService>().EPrescribeValidate(rvm, false, Guid.Empty, true, true, false);

                Assert.Contains("Patient's social security number must be 9 digits", refusal);
            }
        }

        [Fact]
        public void APrescriptionWhoseSupervisorHasNoCompleteAddressIsRefused()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                RelVisitMedication rvm = Prescription(context, Npi);
                var supervisor = new PersonFactory(context).CreateObject(Guid.NewGuid());
                supervisor.FirstName = "Lisa";
                supervisor.LastName = "Cuddy";
                // The supervising provider is keyed by the supervisor's PersonUid and has only a
                // name, with no address.
                rvm.MedicationSIG.SupervisingProviderUid = new ProviderFactory(context).CreateObject(supervisor.PersonUid).ProviderUid;
                rvm.MedicationSIG.SupervisingProvider.PersonUid = supervisor.PersonUid;
                // Only the practice's main address line is filled; the supervisor still has no
                // address.
                PracticeSettings.GetPracticeSettings(context, false).MainAddress.Address1 = "1 Main Street";

                string refusal = server.Container.GetInstance<IPrescribeService>().EPrescribeValidate(rvm, false, Guid.Empty, true, true, false);

                Assert.Contains("Supervising Provider address is required", refusal);
            }
        }

        [Fact]
        public void ADeniedChangeRequestIsAnsweredToThePharmacysRequest()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                // Change responses go through the composition root's client service, so the root
                // is initialized on the server's connection first.
                scope.Initialize(server.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                RelVisitMedication rvm = Prescription(context, Npi);
                var request = context.CreateObject<Message_Electronic_Rx_Change_Request>(Guid.NewGuid());
                // The deny answer names the pharmacy, clearinghouse, provider and a new deny
                // reason Guid, with a comment that becomes the response Note.
                var item = new MessageChangeRxData.ChangeRxItem
                {
                    AcceptChangeRequest = (int)MessageChangeRxData.ChangeRxItem.DenyCode.Deny,
                    MasterPharmacyUid = rvm.Pharmacy.MasterPharmacyUid,
                    PharmacyClearinghouseUid = SystemGuid.PharmacyClearinghouseSureScriptsUid,
                    PharmacyUid = rvm.Pharmacy.PharmacyUid,
                    ProviderUid = rvm.MedicationSIG.ProviderUid,
                    eRxMessageDenyReasonUid = Guid.NewGuid(),
                    ResponseComment = "Patient no longer takes it"
                };
                item.RequestInfo.MessageID = "PHARM-CHG-9";
                item.RequestInfo.PharmacyID = "1234567";

                // The response is written as a TransmissionOutbound of type CHGRES, which is then
                // found through the same context.
                scope.GetService<IPrescribeClientService>().SendChangeRx(request, item, 0, false, rvm.Visit.PatientUid, Guid.NewGuid());

                TransmissionOutbound answer = new TransmissionOutboundFactory(context).FindFirst("TransmissionType = {0}", "CHGRES");
                XElement response = XDocument.Parse(answer.RawMessage).Root.Element("RxChangeResponse");
                Assert.Equal("Denied", (string)response.Attribute("Response"));
                Assert.Equal("PHARM-CHG-9", (string)response.Attribute("RelatesToMessageID"));
                Assert.Equal("Patient no longer takes it", (string)response.Attribute("Note"));
                // The response's MessageID is the outbound row's own Uid in "N" format: 32 hex
                // digits with no hyphens.
                Assert.Equal(answer.TransmissionOutboundUid.ToString("N"), (string)response.Attribute("MessageID"));
                Assert.Equal(Npi, (string)response.Element("Prescriber").Attribute("NPI"));
            }
        }

        [Fact]
        public void APrescriberIsRegisteredInTheDirectoryThroughTheVault()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var vault = new IntegrationHubStandIn().Start())
            {
                var context = new ObjectContext();
                RelVisitMedication rvm = Prescription(context, Npi);
                var directoryConfiguration = new TransmissionConfigurationFactory(context).CreateObject(SystemGuid.TransmissionConfigurationeRxProviderDirectoryUid);
                directoryConfiguration.TransmissionType = "eRxDirectory";
                directoryConfiguration.DralanoVaultSyncURL = vault.Url;
                directoryConfiguration.DralanoVaultURL = vault.Url;
                context.SaveChanges();
                // Creating the mailbox before sending gives the configuration the client id the
                // hub is checked against later.
                NorsaviaUtil.SyncCreateMailbox(server.RuntimeContext.DBConnection, context, directoryConfiguration);
                ProviderDirectory entry = rvm.MedicationSIG.ProviderDirectory;

                // Builds the AddPrescriber request from the sig's directory entry with a new
                // request Guid.
                XDocument registration = new V6R1eProviderDirectoryNorsaviaXMLGenerator(server.Container.GetInstance<IPrescribeService>())
                    .GenerateProviderDirectoryRequest("AddPrescriber", entry, Guid.NewGuid());
                Assert.True(NorsaviaUtil.SendNorsaviaMessageFromSyncTask(server.RuntimeContext.DBConnection, registration.ToString(), "eRxDirectory", directoryConfiguration.TransmissionConfigurationUid));

                // The sync-task send reaches the hub as an asynchronous message; Single fails if
                // there are none or several.
                HubRequest sent = vault.VaultMessages.Single(m => m.Async);
                Assert.Equal(directoryConfiguration.NorsaviaClientID, sent.NorsaviaClientId);
                Assert.Equal("eRxDirectory", sent.Service);
                // The request type is found on the first descendant carrying a RequestType
                // attribute, wherever it is nested.
                XElement request = XDocument.Parse(sent.Body).Root.Descendants().First(e => e.Attribute("RequestType") != null);
                Assert.Equal("AddPrescriber", (string)request.Attribute("RequestType"));
                Assert.Contains(XDocument.Parse(sent.Body).Descendants(), e => (string)e.Attribute("NPI") == Npi);
            }
        }

        [Fact]
        public void WhatWaitsInTheMailboxIsDownloadedOnceAsUnprocessedTransmissionData()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var vault = new IntegrationHubStandIn().Start())
            {
                var context = new ObjectContext();
                new PracticeSettingsFactory(context).CreateObject(Guid.NewGuid()).Name = "Main Street Clinic";
                var eRx = new TransmissionConfigurationFactory(context).CreateObject(Guid.NewGuid());
                eRx.TransmissionType = "eRx";
                // The hub has no mailbox for this client id, so the first download fails.
                eRx.NorsaviaClientID = "unregistered";
                eRx.DralanoVaultSyncURL = vault.Url;
                eRx.DralanoVaultURL = vault.Url;
                context.SaveChanges();
                // The exception message starts with the hub's 401 answer.
                Assert.StartsWith("DralanoVault answered 401", Assert.Throws<Exception>(() => NorsaviaUtil.DownloadMessages(server.RuntimeContext.DBConnection, "eRx", Guid.Empty)).Message);
                // After this the configuration carries a registered client id, and the inbound
                // message is queued under it.
                NorsaviaUtil.SyncCreateMailbox(server.RuntimeContext.DBConnection, context, eRx);
                vault.QueueInbound(eRx.NorsaviaClientID, "<RxChangeRequest MessageID=\"PHARM-CHG-9\"/>");

                NorsaviaUtil.DownloadMessages(server.RuntimeContext.DBConnection, "eRx", Guid.Empty);
                // The second download finds the message already taken, so Single sees exactly one
                // stored row.
                NorsaviaUtil.DownloadMessages(server.RuntimeContext.DBConnection, "eRx", Guid.Empty);

                TransmissionData received = new TransmissionDataFactory(new ObjectContext()).Find("TransmissionType = {0}", "eRx").Single();
                // The stored text is the re-serialized element, with a space before "/>", not the
                // queued string.
                Assert.Equal("<RxChangeRequest MessageID=\"PHARM-CHG-9\" />", received.RawMessage);
                // Downloaded messages are stored as not yet processed.
                Assert.False(received.MessageProcessed);
            }
        }
    }
}
