/*
 * Drives the portal's client requests the way the portal sends them. Request wraps an action name
 * and its argument XML in a ClientRequest envelope, hands it to ProcessClientRequest with the
 * host's DB connection, and parses the XML answer. Each test starts its own host, seeds and saves
 * rows in one ObjectContext, and then reads the results back through a new context. Failures come
 * back as an Errors node in the answer, whose absence or text the tests check.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util.ChartAccess.ClientRequest;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.PatientPortal
{
    /// <summary>
    /// The portal's requests beside its account (PortalRequestTests), each through ProcessClientRequest as the portal
    /// sends them: a password change, an audit entry, a new message routed to the practice's group, a family history
    /// change kept for review, and the payment widget's responsible parties.
    /// </summary>
    [Collection("Start")]
    public class PortalActionRequestTests
    {
        /// <summary>
        /// Arguments are concatenated unescaped, so callers pass well-formed XML fragments. LoadXml
        /// throws if the answer is not XML.
        /// </summary>
        static XmlDocument Request(IDBContext db, string action, string arguments)
        {
            var answer = new XmlDocument();
            answer.LoadXml(new ProcessClientRequest().ProcessRequest(db, "<ClientRequest><ActionName>" + action + "</ActionName><InputArguments>" + arguments + "</InputArguments></ClientRequest>"));
            return answer;
        }

        [Fact]
        public void APatientChangesHisPasswordOnceButNotToTheSameOneAgain()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                PersonWeb account = new PersonWebFactory(context).CreateObject();
                // No Person row is created; the request finds the account by this uid alone.
                account.PersonUid = Guid.NewGuid();
                account.PatientWebAccess = true;
                account.Password = "old-hash";
                // RequireNew starts as true so the test can see the password change clear it.
                account.RequireNew = true;
                context.SaveChanges();
                string arguments = "<PersonUids><Uid>" + account.PersonUid + "</Uid></PersonUids><EncryptedNewPassword>new-hash</EncryptedNewPassword>";

                XmlDocument changed = Request(server.RuntimeContext.DBConnection, "PutPersonWeb_UpdatePassword", arguments);
                // Identical arguments a second time. The stored password now equals the new one,
                // so this request returns an error instead of saving.
                XmlDocument again = Request(server.RuntimeContext.DBConnection, "PutPersonWeb_UpdatePassword", arguments);

                Assert.Null(changed.SelectSingleNode("//Errors"));
                PersonWeb stored = new PersonWebFactory(new ObjectContext()).FindFirst("PersonUid = {0}", account.PersonUid);
                // The new password is stored exactly as sent, and RequireNew is cleared in the
                // same save.
                Assert.Equal(("new-hash", false), (stored.Password, stored.RequireNew));
                Assert.Contains("New password cannot match Current password.", again.SelectSingleNode("//Errors").InnerText);
            }
        }

        [Fact]
        public void AnAuditEntryIsKeptForThePatient()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                // No patient row exists; the audit entry is stored with whatever PatientUid is
                // sent.
                Guid patientUid = Guid.NewGuid();
                XmlDocument answer = Request(server.RuntimeContext.DBConnection, "PutAuditTrail",
                    "<Description>Viewed lab results</Description><Type>patientportal</Type><Workstation>Portal</Workstation><PatientUid>" + patientUid + "</PatientUid>");

                Assert.Null(answer.SelectSingleNode("//Errors"));
                Audit audit = new AuditFactory(new ObjectContext()).FindFirst("PatientUid = {0}", patientUid);
                Assert.Equal(("Viewed lab results", "patientportal", "Portal"), (audit.Description, audit.Type, audit.Workstation));
            }
        }

        [Fact]
        public void ANewMessageGoesToTheGroupThePracticeRoutesItsTypeTo()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                Guid type = Guid.NewGuid(), subType = Guid.NewGuid(), group = Guid.NewGuid();
                var context = new ObjectContext();
                Person person = new PersonFactory(context).CreateObject();
                person.FirstName = "Ann";
                person.LastName = "Lee";
                new PatientFactory(context).CreateObject().PersonUid = person.PersonUid;
                // The routing XML maps one message type and subtype pair to a user group. The
                // request below sends the same pair, so the message goes to that group.
                new PracticeSettingsFactory(context).CreateObject().RoutePatientMessages = new PatientMessagesToUserGroup(
                    "<Routing><PatientMessage MessageTypeUid='" + type + "' MessageSubTypeUid='" + subType + "' UserGroupUid='" + group + "'/></Routing>");
                context.SaveChanges();

                XmlDocument answer = Request(server.RuntimeContext.DBConnection, "PutMessage_CreateNewMessage",
                    "<PersonUids><Uid>" + person.PersonUid + "</Uid></PersonUids><MessageTypeUid>" + type + "</MessageTypeUid><MessageSubTypeUid>" + subType
                    + "</MessageSubTypeUid><MessageBody>Please call me</MessageBody>");

                var read = new ObjectContext();
                // The answer returns the new message's uid under MessageResult, and the message is
                // loaded by it.
                Message message = read.GetObject<Message>(new Guid(answer.SelectSingleNode("//MessageResult/MessageUid").InnerText));
                Assert.Equal(person.PersonUid, message.PersonUid);
                // Only the fixed prefix of the header is checked.
                Assert.StartsWith("Portal message from ", message.Header);
                Assert.Equal(group, new MessageUserFactory(read).FindFirst("MessageUid = {0}", message.MessageUid).UserGroupUid);
                // The body the patient typed is kept in the message's survey XML, not on the
                // message row.
                Assert.Contains("Please call me", new MessageSurveyFactory(read).FindFirst("MessageUid = {0}", message.MessageUid).MessageXml);
            }
        }

        [Fact]
        public void ANewMessageKeepsTheUrgencyThePatientChoseAndIsRoutineWithoutOne()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                Guid type = Guid.NewGuid(), subType = Guid.NewGuid(), urgent = Guid.NewGuid();
                var context = new ObjectContext();
                Person person = new PersonFactory(context).CreateObject();
                person.LastName = "Lee";
                new PatientFactory(context).CreateObject().PersonUid = person.PersonUid;
                // An empty routing list, so the urgency outcome does not depend on any matching
                // route.
                new PracticeSettingsFactory(context).CreateObject().RoutePatientMessages = new PatientMessagesToUserGroup("<Routing/>");
                context.SaveChanges();
                string arguments = "<PersonUids><Uid>" + person.PersonUid + "</Uid></PersonUids><MessageTypeUid>" + type + "</MessageTypeUid><MessageSubTypeUid>" + subType
                    + "</MessageSubTypeUid><MessageBody>Please call me</MessageBody>";

                XmlDocument chosen = Request(server.RuntimeContext.DBConnection, "PutMessage_CreateNewMessage", arguments + "<MessageUrgencyUid>" + urgent + "</MessageUrgencyUid>");
                // This request omits MessageUrgencyUid, so its message gets
                // SystemGuid.RoutineMessageUrgency, as asserted below.
                XmlDocument plain = Request(server.RuntimeContext.DBConnection, "PutMessage_CreateNewMessage", arguments);

                var read = new ObjectContext();
                Assert.Equal(urgent, read.GetObject<Message>(new Guid(chosen.SelectSingleNode("//MessageResult/MessageUid").InnerText)).MessageUrgencyUid);
                Assert.Equal(SystemGuid.RoutineMessageUrgency, read.GetObject<Message>(new Guid(plain.SelectSingleNode("//MessageResult/MessageUid").InnerText)).MessageUrgencyUid);
            }
        }

        [Fact]
        public void FamilyHistoryChangesAreKeptTogetherInOnePendingMessageForReview()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                // The family history uids are random; the requests record the changes for review
                // and do not touch existing history rows.
                Guid personUid = Guid.NewGuid(), added = Guid.NewGuid(), removed = Guid.NewGuid();
                var context = new ObjectContext();
                ListHxRelationship mother = new ListHxRelationshipFactory(context).CreateObject();
                mother.Name = "Mother";
                ListDisease diabetes = new ListDiseaseFactory(context).CreateObject();
                diabetes.Name = "Diabetes";
                context.SaveChanges();

                Request(server.RuntimeContext.DBConnection, "SavePatientFamilyHistoryData", "<PersonUids><Uid>" + personUid + "</Uid></PersonUids><Action><Value>ADD</Value></Action>"
                    + "<PatientFamilyHistoryUids><Uid>" + added + "</Uid></PatientFamilyHistoryUids><HxRelationshipUid><Uid>" + mother.HxRelationshipUid + "</Uid></HxRelationshipUid>"
                    + "<PatientFamilyHistoryDisease><DiseaseUid>" + diabetes.DiseaseUid + "</DiseaseUid></PatientFamilyHistoryDisease>");
                // The delete joins the same pending message as the earlier add. Single below would
                // throw if a second message had been made.
                XmlDocument answer = Request(server.RuntimeContext.DBConnection, "SavePatientFamilyHistoryData", "<PersonUids><Uid>" + personUid + "</Uid></PersonUids>"
                    + "<Action><Value>DELETE</Value></Action><PatientFamilyHistoryUids><Uid>" + removed + "</Uid></PatientFamilyHistoryUids>");

                Assert.Null(answer.SelectSingleNode("//Errors"));
                var read = new ObjectContext();
                Message pending = new MessageFactory(read).Find("PersonUid = {0}", personUid).Single();
                Assert.StartsWith("Patient Family History update", pending.MessageTCMessage.Reason);
                var changes = new XmlDocument();
                changes.LoadXml(new MessageSurveyFactory(read).FindFirst("MessageUid = {0}", pending.MessageUid).MessageXml);
                // The add entry carries the relationship and disease names looked up from the
                // seeded list rows, not only their uids.
                Assert.Equal(added.ToString(), changes.SelectSingleNode("//Add/PatientFamilyHistory/PatientFamilyHistoryUid").InnerText);
                Assert.Equal("Mother", changes.SelectSingleNode("//Add/PatientFamilyHistory/HxRelationshipName").InnerText);
                Assert.Equal("Diabetes", changes.SelectSingleNode("//Add/PatientFamilyHistory/Diseases/Item/DiseaseName").InnerText);
                Assert.Equal(removed.ToString(), changes.SelectSingleNode("//Delete/PatientFamilyHistoryUid").InnerText);
            }
        }

        [Fact]
        public void ThePaymentWidgetGetsThePersonsResponsiblePartyAndBalance()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                Guid personUid = Guid.NewGuid(), party = Guid.NewGuid();
                var context = new ObjectContext();
                // Rows of the responsible party view are seeded directly. The second row, for
                // another person, checks that the request filters by PersonUid.
                ViewResponsibleParty row = new ViewResponsiblePartyFactory(context).CreateObject();
                row.PersonUid = personUid;
                row.AccountResponsiblePartyUid = party;
                row.PersonBalanceAll = "125.40";
                new ViewResponsiblePartyFactory(context).CreateObject().PersonUid = Guid.NewGuid();
                context.SaveChanges();

                XmlDocument answer = Request(server.RuntimeContext.DBConnection, "GetWebWidgetParams", "<PersonUids><Uid>" + personUid + "</Uid></PersonUids>");

                XmlNode result = answer.SelectSingleNode("//PersonWebResult");
                // Exactly one result, so the other person's row was left out.
                Assert.Single(answer.SelectNodes("//PersonWebResult").Cast<XmlNode>());
                Assert.Equal((party.ToString(), "125.40"), (result["AccountResponsiblePartyUid"].InnerText, result["PersonBalanceAll"].InnerText));
            }
        }
    }
}
