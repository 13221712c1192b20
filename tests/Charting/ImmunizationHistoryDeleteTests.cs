/*
 * Checks FndImmunizationHistoryUtil's delete against immunization history rows saved for one
 * patient. NewHistory builds unsaved rows with a vaccine type, an administered time and an origin
 * creation time. Rows that share a vaccine type and an administered time form one combination
 * administration. Both deletes are staged in one ObjectContext and saved together, and the results
 * are read back through a fresh context.
 */
using System;
using System.IO;
using AppService.Core.Models.FND.History;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.FND;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Charting
{
    [Collection("Start")]
    public class ImmunizationHistoryDeleteTests
    {
        // Removing one component of a combination vaccine given days ago strikes out every component of that
        // administration (inactive today, flagged deleted, with the reason); an entry made today outside a visit is
        // deleted outright.
        [Fact]
        public void AnOldComboIsStruckOutTogetherAndTodaysEntryIsDeleted()
        {
            // Only the server host is started; the util is constructed directly rather than
            // resolved from a container.
            using (ServerHost.Start(TextWriter.Null))
            {
                var oc = new ObjectContext();
                Patient patient = new PatientFactory(oc).CreateObject();
                patient.PersonUid = new PersonFactory(oc).CreateObject().PersonUid;
                Guid combo = Guid.NewGuid();
                // Both combination rows get the same administered time, three days ago at 10:00,
                // and both were created three days ago. The third row is given and created today,
                // with a different vaccine type.
                DateTime given = DateTime.Today.AddDays(-3).AddHours(10);
                ImmunizationHistory first = NewHistory(oc, patient, combo, given, DateTime.Now.AddDays(-3));
                ImmunizationHistory second = NewHistory(oc, patient, combo, given, DateTime.Now.AddDays(-3));
                ImmunizationHistory today = NewHistory(oc, patient, Guid.NewGuid(), DateTime.Today.AddHours(9), DateTime.Now);
                oc.SaveChanges();

                var util = new FndImmunizationHistoryUtil();
                var user = new CurrentUserDto { UserUid = Guid.NewGuid(), Login = "nurse" };
                var context = new ObjectContext();
                // Only the first combination row is named here; the second is expected to be
                // struck out along with it.
                var struck = util.DeleteImmunizationHistory(context, null, patient.PatientUid, null, user,
                    new ImmunizationHistoryDeleteDto { ImmunizationHistoryId = first.ImmunizationHistoryUid, Reason = "Entered twice" });
                // No reason is given here, and the row made today is still expected to be deleted.
                var deleted = util.DeleteImmunizationHistory(context, null, patient.PatientUid, null, user,
                    new ImmunizationHistoryDeleteDto { ImmunizationHistoryId = today.ImmunizationHistoryUid });
                context.SaveChanges();

                Assert.True(struck.Success);
                Assert.True(deleted.Success);
                var check = new ObjectContext();
                foreach (Guid uid in new[] { first.ImmunizationHistoryUid, second.ImmunizationHistoryUid })
                {
                    ImmunizationHistory row = check.GetObject<ImmunizationHistory>(uid);
                    // Struck rows stay in the store, with today's date as InactiveDate, the delete
                    // flag set and the reason as Notes.
                    Assert.Equal(DateTime.Today, row.InactiveDate);
                    Assert.True(row.IsDelete);
                    Assert.Equal("Entered twice", row.Notes);
                }
                // Today's row is expected to be gone from the store, not just flagged.
                Assert.Null(check.GetObject<ImmunizationHistory>(today.ImmunizationHistoryUid));
            }
        }

        /// <summary>
        /// Returns an unsaved row in the given context; the caller saves.
        /// </summary>
        static ImmunizationHistory NewHistory(ObjectContext oc, Patient patient, Guid typeofVaccine, DateTime given, DateTime created)
        {
            ImmunizationHistory history = new ImmunizationHistoryFactory(oc).CreateObject();
            history.PatientUid = patient.PatientUid;
            history.TypeofVaccineUid = typeofVaccine;
            history.AdministeredDateTime = given;
            history.OriginCreateTime = created;
            return history;
        }
    }
}
