/*
 * Covers three message builders on a started server. The first is the sig text the prescribe
 * service derives from a sigwriter result. The second is the CancelRx XML for a stored
 * prescription, and the third is the refill response XML for an accepted and then a denied
 * request. The cancel test saves and reloads its data so the generator reads stored values, while
 * the refill test builds from unsaved objects.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AppService.Core.Models.Lists.Medications;
using AppService.Core.Models.Medication;
using cyviRix.FrameworkBO.Services.NCPDP;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util.NCPDPD;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Prescribing
{
    /// <summary>
    /// E-prescribing messages built from prescriptions made in the store: the sig text a message carries, the
    /// CancelRx of a sent prescription, and the answer to a pharmacy's refill request.
    /// </summary>
    [Collection("Start")]
    public class PrescribeMessageTests
    {
        /// <summary>
        /// The sigwriter result has dose 1 capsule, patient wording for route and frequency, 10
        /// days, 2 refills, total 30, and dispense as written set.
        /// </summary>
        static SigwriterResultsDto Prescription()
        {
            return new SigwriterResultsDto
            {
                Drug = new DrugDto { Description = "Amoxicillin 500 MG Oral Capsule" },
                Route = new MedicationRouteDto { Name = "oral", PatientInstructions = "by mouth" },
                RefillQuantity = 2,
                DispenseAsWritten = true,
                Instruction = new SigwriterResultsDto.InstructionDto
                {
                    Action = new MedicationActionDto { Name = "Take" },
                    DosageQuantity = "1",
                    DosageUnit = new MedicationUnitDto { Name = "capsule" },
                    Frequency = new MedicationFrequencyDto { Name = "TID", PatientInstructions = "three times a day" },
                    Days = 10,
                    TotalQuantity = "30"
                }
            };
        }

        [Fact]
        public void TheSigTextOfAPrescriptionWithDoseRouteAndFrequency()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var prescribe = server.Container.GetInstance<IPrescribeService>();
                // For a NewRx the text is action, dose, unit, route and frequency wording, then
                // days supply and refills; the total quantity and DAW are left out.
                Assert.Equal("Take 1 capsule by mouth three times a day; days supply 10; refills 2;", prescribe.CalculateSigText(Prescription(), ePrescribeType.NewRx));
                // A ChangeRx from the same result adds "Qty: 30;" and ends with "DAW;" because
                // DispenseAsWritten is set.
                string change = prescribe.CalculateSigText(Prescription(), ePrescribeType.ChangeRx);
                Assert.Contains("Qty: 30;", change);
                Assert.EndsWith("DAW;", change);
            }
        }

        [Fact]
        public void ACancelIsBuiltForTheSentPrescription()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                new PracticeSettingsFactory(context).CreateObject(Guid.NewGuid()).Name = "Main Street Clinic";
                var sig = new MedicationSIGFactory(context).CreateObject(Guid.NewGuid());
                sig.Name = "Lisinopril 10 MG Oral Tablet";
                sig.FDB_MEDID = 1001;
                var rpm = new RelPatientMedicationFactory(context).CreateObject(Guid.NewGuid());
                rpm.MedicationSIGUid = sig.MedicationSIGUid;
                // The reference number lives in the DataXML; SetChanged marks it edited so the
                // save includes it, and the reload from a fresh context reads it back.
                rpm.DataXML.RxReferenceNumber = "RX-778";
                rpm.DataXML.SetChanged();
                context.SaveChanges();

                var stored = new RelPatientMedicationFactory(new ObjectContext()).FindObject(rpm.RelPatientMedicationUid);
                // The generator gets the container's prescribe service and is fed the reloaded
                // prescription, not the one still in the creating context.
                XDocument cancel = new V6R1eCancelRxNorsaviaXMLGenerator(server.Container.GetInstance<IPrescribeService>()).GenerateCancelRxRequest(stored);

                // The request element is named after the prescription's table, and its attributes
                // use the metadata names for message type and reference number.
                XElement request = cancel.Root.Element(RelPatientMedication.DatabaseMetaData.DbTableName);
                Assert.Equal("CANRX", (string)request.Attribute(RelPatientMedication.DatabaseMetaData.MessageType));
                Assert.Equal("RX-778", (string)request.Attribute(RelPatientMedication.DatabaseMetaData.RxReferenceNumber));
                Assert.Equal("Lisinopril 10 MG Oral Tablet", (string)request.Element("MedicationSIG").Attribute(MedicationSIG.MetaData.Name));
                // No patient is linked to this prescription, and the request carries no Patient
                // element.
                Assert.Null(request.Element("Patient"));
            }
        }

        [Fact]
        public void TheAnswerToARefillRequestNamesTheRequestAndThePrescriptionSent()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var sig = new MedicationSIGFactory(context).CreateObject(Guid.NewGuid());
                sig.Name = "Metformin 500 MG Oral Tablet";
                sig.DetailQuantity = "60";
                sig.RefillQuantity = 3;
                var rvm = new RelVisitMedicationFactory(context).CreateObject(Guid.NewGuid());
                rvm.MedicationSIGUid = sig.MedicationSIGUid;
                var message = context.CreateObject<Message_Rx_Refill_Request>(Guid.NewGuid());
                // An accept answer is given for a line tied to the visit medication. The MessageID
                // set on RequestInfo is the pharmacy's request id, which the response echoes back.
                var item = new MessageRxRefillData.RxRefillItem { AcceptRefillRequest = (int)MessageRxRefillData.AcceptRefillRequest.Accept, RelVisitMedicationUid = rvm.RelVisitMedicationUid };
                item.RequestInfo.MessageID = "PHARM-42";
                item.TransmissionInfo.OrderID = "OUT-1";

                // Nothing is saved here; the generator works from the unsaved message and item.
                XElement answer = new V6R1eRxRefillResponseNorsaviaXMLGenerator().GenerateRxRefillRequest(message, item).Root.Element("RxRenewalResponse");
                Assert.Equal("Approved", (string)answer.Attribute("Response"));
                Assert.Equal("PHARM-42", (string)answer.Attribute("RelatesToMessageID"));
                // Quantity comes from the sig's DetailQuantity.
                Assert.Equal("60", (string)answer.Element("Medication").Attribute("Quantity"));

                // The same item is reused, and switching it to Deny with
                // IsDenyWithNewProviderChange turns the response into
                // DeniedNewPrescriptionToFollow.
                item.AcceptRefillRequest = (int)MessageRxRefillData.AcceptRefillRequest.Deny;
                item.IsDenyWithNewProviderChange = true;
                Assert.Equal("DeniedNewPrescriptionToFollow", (string)new V6R1eRxRefillResponseNorsaviaXMLGenerator().GenerateRxRefillRequest(message, item).Root.Element("RxRenewalResponse").Attribute("Response"));
            }
        }
    }
}
