/*
 * Drives IInviteToCallService.UpdateParticipants, taken from the server's container, against a
 * stored appointment and its contact links. The test then reads AppointmentTelehealthParticipant
 * and Audit rows back. Setup is saved from one ObjectContext, and the service runs in a second
 * context that the test saves itself, so the service's changes reach the store only after that
 * save. A third, fresh context then reads only what was committed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AppService.Core.Models.InviteToCall;
using cyviRix.FrameworkBO.Interfaces.InviteToCall;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Telehealth
{
    [Collection("Start")]
    public class AuditTrailTelehealthInviteTests
    {
        // A contact invited to a video appointment gets a participant row, and the change is written to the audit trail
        // (Auditing.WriteAuditFull) as a telehealth event of the patient, naming the row, the user and the invitee.
        [Fact]
        public void AnInvitedContactIsAuditedForThePatient()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                Person patient = new PersonFactory(context).CreateObject();
                patient.FirstName = "Ada";
                patient.LastName = "Lovelace";
                Person contact = new PersonFactory(context).CreateObject();
                contact.FirstName = "Ann";
                contact.LastName = "Cole";
                contact.Email1 = "ann.cole@example.org";
                Appointment appointment = new AppointmentFactory(context).CreateObject();
                appointment.PatientUid = patient.PersonUid;
                ViewFindVideoPersonContact link = new ViewFindVideoPersonContactFactory(context).CreateObject();
                link.PersonUid = patient.PersonUid;
                link.ContactPersonUid = contact.PersonUid;
                link.JoinTelehealthCall = true;
                context.SaveChanges();
                Guid user = Guid.NewGuid();

                var work = new ObjectContext();
                // The request lists the contacts and providers to invite, with no providers here.
                // UserId is the acting user that the audit row is expected to name.
                var result = server.Container.GetInstance<IInviteToCallService>().UpdateParticipants(work, new InviteToCallParticipantsRequestDto
                {
                    AppointmentId = appointment.AppointmentUid,
                    ContactIds = new List<Guid> { contact.PersonUid },
                    ProviderIds = new List<Guid>(),
                    UserId = user
                });
                // Without this save, the participant and audit rows stay in work and the lookups
                // below find nothing.
                work.SaveChanges();

                // The service's ErrorMessage is passed in so that a failure shows its reason.
                Assert.True(result.Result.IsSuccessful, result.Result.ErrorMessage);
                var after = new ObjectContext();
                // FindFirst fills the {0} placeholder with the appointment uid. The fresh context
                // makes sure the row comes from the store.
                AppointmentTelehealthParticipant invited = new AppointmentTelehealthParticipantFactory(after).FindFirst("AppointmentUid = {0}", appointment.AppointmentUid);
                Assert.Equal(contact.PersonUid, invited.ParticipantUid);
                // The audit row is looked up by the patient rather than the contact, so it has to
                // be filed under the appointment's patient.
                Audit audit = new AuditFactory(after).FindFirst("PatientUid = {0}", patient.PersonUid);
                Assert.Equal("telehealth", audit.Type);
                Assert.Equal("AppointmentTelehealthParticipant", audit.TableName);
                Assert.Equal(invited.AppointmentTelehealthParticipantUid, audit.RowPrimaryUid);
                Assert.Equal(user, audit.UserUid);
                Assert.Contains("was invited to an appointment", audit.Description);
                // Changes must carry the invitee's id as text.
                Assert.Contains(contact.PersonUid.ToString(), audit.Changes);
            }
        }

        // Listing the invited contacts again, in either order, leaves their rows as they are.
        [Fact]
        public void ListingTheSameContactsInAnotherOrderChangesNoParticipant()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                Person patient = new PersonFactory(context).CreateObject();
                Appointment appointment = new AppointmentFactory(context).CreateObject();
                appointment.PatientUid = patient.PersonUid;
                var contacts = new List<Guid>();
                foreach (var name in new[] { "Ann", "Bea" })
                {
                    Person contact = new PersonFactory(context).CreateObject();
                    contact.FirstName = name;
                    contact.Email1 = name + "@example.org";
                    ViewFindVideoPersonContact link = new ViewFindVideoPersonContactFactory(context).CreateObject();
                    link.PersonUid = patient.PersonUid;
                    link.ContactPersonUid = contact.PersonUid;
                    link.JoinTelehealthCall = true;
                    // Both contacts are already Contact participants of the appointment before any
                    // call, so the service starts from an existing invited set.
                    AppointmentTelehealthParticipant participant = new AppointmentTelehealthParticipantFactory(context).CreateObject();
                    participant.AppointmentUid = appointment.AppointmentUid;
                    participant.ParticipantUid = contact.PersonUid;
                    participant.ParticipantType = ParticipantTypes.Contact;
                    contacts.Add(contact.PersonUid);
                }
                context.SaveChanges();

                // The reversed order runs first and the original order second. Each runs in its
                // own context and save, so each pass sees the result of the one before.
                foreach (var order in new[] { new List<Guid> { contacts[1], contacts[0] }, new List<Guid> { contacts[0], contacts[1] } })
                {
                    var work = new ObjectContext();
                    var result = server.Container.GetInstance<IInviteToCallService>().UpdateParticipants(work, new InviteToCallParticipantsRequestDto
                    {
                        AppointmentId = appointment.AppointmentUid,
                        ContactIds = order,
                        ProviderIds = new List<Guid>(),
                        UserId = Guid.NewGuid()
                    });
                    work.SaveChanges();
                    Assert.True(result.Result.IsSuccessful, result.Result.ErrorMessage);
                }

                var rows = new AppointmentTelehealthParticipantFactory(new ObjectContext()).Find("AppointmentUid = {0}", appointment.AppointmentUid);
                // Two rows means nothing was added or duplicated. No IsUninvited flag means
                // neither contact was dropped when the order changed.
                Assert.Equal(2, rows.Count);
                Assert.All(rows, r => Assert.False(r.IsUninvited));
            }
        }
    }
}
