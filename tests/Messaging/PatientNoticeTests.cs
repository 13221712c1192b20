/*
 * Tests that the patient and portal notification services refuse incomplete requests before
 * sending anything. Each refusal returns a failed result whose first error text is compared word
 * for word. The portal test adds data step by step between three calls, so each call fails at the
 * next check in order: practice name, then patient or responsible party, then a template for the
 * notice kind.
 */
using System;
using System.IO;
using AppService.Core.Models.Notifications;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces.Notifications;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Messaging
{
    /// <summary>
    /// The new-patient and portal notices from a scope of the start's container, where they refuse before anything is
    /// sent (delivering a notice to a person needs SQL Server: see README, "Notifications to a person").
    /// </summary>
    [Collection("Start")]
    public class PatientNoticeTests
    {
        [Fact]
        public void NewPatientNoticeToAnUnknownPatientIsRefused()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                var context = new ObjectContext();
                // A named practice is saved, so the refusal can only come from the patient lookup.
                new PracticeSettingsFactory(context).CreateObject(Guid.NewGuid()).Name = "Main Street Clinic";
                context.SaveChanges();
                scope.Initialize(host.RuntimeContext.DBConnection);

                // All three identifiers are fresh GUIDs, so none of them matches a stored patient.
                var result = scope.GetService<IPatientNotificationService>().SendNewPatientNotification(new ObjectContext(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());

                Assert.False(result.IsSuccess);
                Assert.Equal("Unable to send notification. Cannot find patient.", result.GetFirstError());
            }
        }

        [Fact]
        public void PortalAccountNoticeNeedsThePracticeNameAPatientOrResponsiblePartyAndATemplateForIt()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                var context = new ObjectContext();
                var settings = new PracticeSettingsFactory(context).CreateObject(Guid.NewGuid());
                var person = new PersonFactory(context).CreateObject(Guid.NewGuid());
                context.SaveChanges();
                scope.Initialize(host.RuntimeContext.DBConnection);
                var notices = scope.GetService<IPatientPortalNotificationService>();

                // The settings row exists but has no name. The practice-name error is reported
                // first, even though the person is neither a patient nor a responsible party yet.
                var unnamed = notices.SendAccountNotification(new ObjectContext(), person.PersonUid, PatientPortalEmailNotificationEnum.WelcomeEmail, Guid.NewGuid());
                settings.Name = "Main Street Clinic";
                context.SaveChanges();
                // Now the name is set, but the person is still not linked to any account.
                var notAccount = notices.SendAccountNotification(new ObjectContext(), person.PersonUid, PatientPortalEmailNotificationEnum.WelcomeEmail, Guid.NewGuid());
                // Linking the person as an account responsible party gets past the party check. A
                // ResetPassword notice then fails for lack of a formatting model.
                new AccountResponsiblePartyFactory(context).CreateObject(Guid.NewGuid()).PersonUid = person.PersonUid;
                context.SaveChanges();
                // Each call gets a new ObjectContext so that it sees the changes saved just before
                // it.
                var noResetForParty = notices.SendAccountNotification(new ObjectContext(), person.PersonUid, PatientPortalEmailNotificationEnum.ResetPassword, Guid.NewGuid());

                Assert.Equal("Practice name is not configured.", unnamed.GetFirstError());
                Assert.Equal("Unable to send notification. User is not a patient or account responsbile party.", notAccount.GetFirstError());
                Assert.Equal("No formatting model available.", noResetForParty.GetFirstError());
            }
        }
    }
}
