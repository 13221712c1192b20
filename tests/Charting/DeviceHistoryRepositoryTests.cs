/*
 * Checks that the device-history repository returns one patient's rows of one grouping, with the
 * current row first and the other rows ordered by Sequence, newest first. The test builds five
 * rows in one ObjectContext through Row and saves them once. It then queries through the
 * container's IPatientMedicalDeviceHistoryRepository and compares the returned ids, the current
 * flag, the notes and the grouping.
 */
using System;
using System.IO;
using System.Linq;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Charting
{
    /// <summary>
    /// A patient's implanted-device history by grouping, through the start's container's repository: the current row
    /// first, then the older rows newest first, only of that patient and grouping.
    /// </summary>
    [Collection("Start")]
    public class DeviceHistoryRepositoryTests
    {
        [Fact]
        public void GroupingHistoryListsTheCurrentRowThenOlderRowsNewestFirst()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                Guid patient = Guid.NewGuid(), grouping = Guid.NewGuid();
                var oldest = Row(context, patient, grouping, false, new DateTime(2021, 1, 1), "first implant");
                var current = Row(context, patient, grouping, true, new DateTime(2022, 1, 1), "current");
                var older = Row(context, patient, grouping, false, new DateTime(2023, 1, 1), "revised");
                // Each of the last two rows shares only one of the two keys, patient or grouping,
                // so both are expected to be left out of the result.
                Row(context, patient, Guid.NewGuid(), true, new DateTime(2023, 1, 1), "other device");
                Row(context, Guid.NewGuid(), grouping, true, new DateTime(2023, 1, 1), "other patient");
                context.SaveChanges();

                // A fresh ObjectContext keeps the query apart from the context that created and
                // saved the rows.
                var history = scope.GetService<IPatientMedicalDeviceHistoryRepository>()
                    .GetMedicalDeviceHistoryByGroupingId(new ObjectContext(), patient, grouping).ToList();

                // Traced order: the current row (Sequence 2022) comes first, then the non-current
                // rows by Sequence descending, 2023 before 2021. The rows named older and oldest
                // fall in this order by their dates, not by their names.
                Assert.Equal(new[] { current, older, oldest }, history.Select(h => h.PatientMedicalDeviceId));
                Assert.True(history[0].IsCurrentHistoryRow);
                Assert.Equal("current", history[0].Notes);
                Assert.Equal(grouping, history[2].GroupingId);
            }
        }

        /// <summary>
        /// Creates an unsaved history row in the given context and returns its
        /// PatientMedicalDeviceHistoryUid, which the test matches against PatientMedicalDeviceId in
        /// the results. The caller must call SaveChanges.
        /// </summary>
        static Guid Row(ObjectContext context, Guid patient, Guid grouping, bool current, DateTime sequence, string notes)
        {
            var row = new PatientMedicalDeviceHistoryFactory(context).CreateObject();
            row.PatientUid = patient;
            row.GroupingUid = grouping;
            row.IsCurrentHistoryRow = current;
            row.Sequence = sequence;
            row.Notes = notes;
            return row.PatientMedicalDeviceHistoryUid;
        }
    }
}
