/*
 * Builds three kinds of access rows for one visit and checks that the visit-access service merges
 * them into named entries. One user appears both as direct visit access and as the patient's
 * default user. The group comes from the provider's default, and the other user comes from the
 * patient's default group field. The result must hold each uid once, named from the user-and-group
 * view and ordered by name, with IsUser taken from the row's type.
 */
using System;
using System.IO;
using System.Linq;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Services.ChartAccess.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Security
{
    /// <summary>
    /// Who may open a visit, through the start's container: the visit's own access, the provider's default chart access
    /// and the patient's default, merged without repeats and named from the user and group list, sorted by name.
    /// </summary>
    [Collection("Start")]
    public class ChartAccessTests
    {
        [Fact]
        public void VisitProviderAndPatientAccessAreMergedIntoNamedUsersAndGroups()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                // Services resolve from this scope only after it has the host's database
                // connection.
                scope.Initialize(host.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                Guid nurse = Guid.NewGuid(), billing = Guid.NewGuid(), doctor = Guid.NewGuid(), provider = Guid.NewGuid();
                var visit = new VisitFactory(context).CreateObject();
                visit.PatientUid = Guid.NewGuid();
                var visitAccess = context.CreateObject<VisitAccess>();
                visitAccess.VisitUid = visit.VisitUid;
                visitAccess.UserUid = nurse;
                var providerAccess = context.CreateObject<ProviderDefaultVisitAccess>();
                providerAccess.ProviderUid = provider;
                providerAccess.UserGroupUid = billing;
                var patientAccess = context.CreateObject<PatientDefaultVisitAccess>();
                patientAccess.PatientUid = visit.PatientUid;
                patientAccess.UserUid = nurse;
                patientAccess.UserGroupUid = doctor;
                // This default access row belongs to some other provider, and the result must not
                // include it because the call passes only the provider uid above.
                context.CreateObject<ProviderDefaultVisitAccess>().ProviderUid = Guid.NewGuid();
                // Rows in the user-and-group view supply the names and types, and the type "Group"
                // marks the billing entry as not a user.
                foreach (var (uid, name, type) in new[] { (nurse, "Nurse Ann", "User"), (billing, "Billing", "Group"), (doctor, "Dr. Cole", "User") })
                {
                    var row = context.CreateObject<ViewFindUserAndUserGroup>();
                    row.UId = uid;
                    row.Name = name;
                    row.UserGroupType = type;
                }
                context.SaveChanges();

                var reader = new ObjectContext();
                // The visit is reloaded in the reader context, and the provider uid is passed
                // separately from the visit.
                var users = scope.GetService<IVisitAccessService>()
                    .GetUserGroupUsersWithAccess(reader, new VisitFactory(reader).FindObject(visit.VisitUid), provider).ToList();

                // Four grants produce three names: the uid granted twice appears once, and the
                // list is sorted by name.
                Assert.Equal(new[] { "Billing", "Dr. Cole", "Nurse Ann" }, users.Select(u => u.Name));
                Assert.Equal(new[] { billing, doctor, nurse }, users.Select(u => u.UserId));
                // IsUser follows each row's type: false for the group and true for both users.
                Assert.Equal(new[] { false, true, true }, users.Select(u => u.IsUser));
            }
        }
    }
}
