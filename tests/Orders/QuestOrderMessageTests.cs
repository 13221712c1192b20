/*
 * Builds one visit's chart in a single context and saves it: patient, ordering provider, a billed
 * lab procedure with its order, a visit diagnosis, and the partner with its message rows. The ORM
 * generator is then run against a fresh context, and the HL7 segments it emits are checked. The
 * generator is driven in three steps: CanGenerateMessage, then GenerateORMMessage, then
 * ConvertMessageToString with a message control id. The text is split on carriage returns, the HL7
 * segment separator. Each expected segment is located by its prefix, so the order of the segments
 * is not asserted.
 */
using System;
using System.IO;
using System.Linq;
using cyviRix.FrameworkBO.WebServices.SoapClients.Quest.MessageGenerator;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Orders
{
    /// <summary>
    /// The Quest lab order: a visit's billed lab procedure becomes an HL7 ORM message through the partner's field
    /// mapping (the built-in one in test mode).
    /// </summary>
    [Collection("Start")]
    public class QuestOrderMessageTests
    {
        [Fact]
        public void VisitLabOrderBecomesAnOrmMessageWithPatientOrderAndDiagnosis()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var oc = new ObjectContext();
                Person person = new PersonFactory(oc).CreateObject();
                person.LastName = "Rivera";
                person.FirstName = "Ana";
                person.Birthdate = new DateTime(1980, 4, 2);
                Patient patient = new PatientFactory(oc).CreateObject();
                patient.PersonUid = person.PersonUid;
                patient.ExternalID = "P-77";
                Person doctorPerson = new PersonFactory(oc).CreateObject();
                doctorPerson.LastName = "House";
                Provider provider = new ProviderFactory(oc).CreateObject();
                provider.PersonUid = doctorPerson.PersonUid;
                provider.NPI = "1234567893";

                Visit visit = new VisitFactory(oc).CreateObject();
                visit.PatientUid = patient.PatientUid;
                visit.ProviderUid = provider.ProviderUid;
                visit.VisitDate = new DateTime(2026, 5, 4);
                ListProcedure lipidPanel = new ListProcedureFactory(oc).CreateObject();
                lipidPanel.Code = "80061";
                lipidPanel.ShortDescription = "Lipid panel";
                VisitProcedure visitProcedure = new VisitProcedureFactory(oc).CreateObject();
                visitProcedure.VisitUid = visit.VisitUid;
                visitProcedure.ProcedureUid = lipidPanel.ProcedureUid;
                ObservationOrder order = new ObservationOrderFactory(oc).CreateObject();
                order.VisitProcedureUid = visitProcedure.VisitProcedureUid;
                order.CyvirixAccessionNumber = "ACC-1";
                order.OrderProviderUid = provider.ProviderUid;
                ListDiagnosis hyperlipidemia = new ListDiagnosisFactory(oc).CreateObject();
                hyperlipidemia.Code = "E78.5";
                VisitDiagnosis visitDiagnosis = new VisitDiagnosisFactory(oc).CreateObject();
                visitDiagnosis.VisitUid = visit.VisitUid;
                visitDiagnosis.DiagnosisUid = hyperlipidemia.ListDiagnosisUid;

                HL7Partner quest = new HL7PartnerFactory(oc).CreateObject();
                quest.ExternalId = "Quest";
                quest.TestMode = true;
                ListLaboratory laboratory = new ListLaboratoryFactory(oc).CreateObject();
                laboratory.Name = "Quest";
                HL7PartnerMessage orm = new HL7PartnerMessageFactory(oc).CreateObject();
                orm.HL7Partner = quest;
                orm.MessageType = "ORM";
                HL7PartnerMessage abn = new HL7PartnerMessageFactory(oc).CreateObject();
                abn.HL7Partner = quest;
                abn.MessageType = "ABN";
                // A generator built with no bill codes and empty uids is used only to read its
                // main mapping XML, which the ABN row then stores as its own mapping table.
                abn.FieldMappingTable = new QuestORMMessageGenerator(oc, null, Guid.Empty, Guid.Empty).FieldMappingMainXML;
                oc.SaveChanges();

                // One bill code with a random uid. Grouping by BillCodeUid and taking Single
                // yields the one group the constructor takes. Single would throw if the array held
                // two distinct bill code uids.
                var billCodes = new[] { new VisitProcedureBillCode { VisitProcedureUid = visitProcedure.VisitProcedureUid, BillCodeUid = Guid.NewGuid() } };
                // A separate ObjectContext, so the generator reads the rows that SaveChanges
                // stored.
                var generator = new QuestORMMessageGenerator(new ObjectContext(), billCodes.GroupBy(b => b.BillCodeUid).Single(), visit.VisitUid, person.PersonUid);

                Assert.True(generator.CanGenerateMessage);
                // 7 is passed as the message control id. It reappears in MSH-10, right after the
                // ORM^O01 message type, as the EndsWith check shows.
                string message = generator.ConvertMessageToString(generator.GenerateORMMessage().Result, 7);
                string[] segments = message.Split('\r');

                // Only the start and end of MSH are checked, because the fields between them
                // include the MSH-7 timestamp, which changes on each run.
                Assert.StartsWith("MSH|^~\\&|Dralano|54900382||DAL|", segments[0]);
                Assert.EndsWith("|ORM^O01|7|P|2.3", segments[0]);
                // PID carries the patient's ExternalID in both PID-2 and PID-3, the name as
                // last^first, and the birthdate as yyyyMMdd.
                Assert.StartsWith("PID|1|P-77|P-77||Rivera^Ana||19800402|", segments.Single(s => s.StartsWith("PID|")));
                // ORC-1 NW marks a new order. The accession number is the placer order number here
                // and again in OBR-2.
                Assert.StartsWith("ORC|NW|ACC-1|", segments.Single(s => s.StartsWith("ORC|")));
                // OBR-4 places the procedure code and short description in its fourth and fifth
                // components, leaving the first three empty.
                Assert.StartsWith("OBR|1|ACC-1||^^^80061^Lipid panel|", segments.Single(s => s.StartsWith("OBR|")));
                // DG1-3 begins with the visit diagnosis code. Its following components are not
                // asserted.
                Assert.StartsWith("DG1|1||E78.5^", segments.Single(s => s.StartsWith("DG1|")));
                // No insurance on the account: one blank IN1 goes out, as the mapping's sendblank asks.
                Assert.Equal("IN1|1|", segments.Single(s => s.StartsWith("IN1|")).Substring(0, 6));
            }
        }
    }
}
