/*
 * Checks the electronic-statements switch and the active partner's name as the statements
 * repository reports them. The repository comes from an AppServerCompositionRoot scope over the
 * host's database connection. HL7 partners are created inactive, then the statements partner is
 * activated through a separate context, and the repository is asked again through new contexts.
 */
using System;
using System.IO;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Billing
{
    /// <summary>
    /// Electronic statements are on while one of the statement partners' HL7 interfaces is active (read through the
    /// start's container's statements repository); other HL7 partners and inactive ones don't count.
    /// </summary>
    [Collection("Start")]
    public class ElectronicStatementPartnerTests
    {
        [Fact]
        public void AnActiveStatementPartnerTurnsElectronicStatementsOn()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                // The scope uses the host's connection, so the repository sees the rows saved
                // through ObjectContext.
                scope.Initialize(host.RuntimeContext.DBConnection);
                var repository = scope.GetService<IElectronicStatementRepository>();
                var context = new ObjectContext();
                // An unrelated partner that is active must not count.
                Partner(context, Guid.NewGuid(), "Lab interface", false);
                // The statements partner must have this fixed uid and starts inactive.
                var statements = Partner(context, SystemGuid.EmedixElectronicStatementsHL7PartnerUid, "eMedix statements", true);
                context.SaveChanges();
                // When no partner counts, the switch is off and the name is an empty string, not
                // null.
                Assert.False(repository.IsElectronicStatementsEnabled(new ObjectContext()));
                Assert.Equal(string.Empty, repository.GetActiveElectronicStatementPartnerName(new ObjectContext()));

                var writer = new ObjectContext();
                // The partner is reactivated through its own context and saved, so the change is
                // committed before the repository reads again.
                new HL7PartnerFactory(writer).FindObject(statements.HL7PartnerUid).Inactive = false;
                writer.SaveChanges();
                Assert.True(repository.IsElectronicStatementsEnabled(new ObjectContext()));
                Assert.Equal("eMedix statements", repository.GetActiveElectronicStatementPartnerName(new ObjectContext()));
            }
        }

        /// <summary>
        /// Creates a partner with the given uid but does not save it; the caller calls SaveChanges.
        /// </summary>
        static HL7Partner Partner(ObjectContext context, Guid uid, string name, bool inactive)
        {
            var partner = new HL7PartnerFactory(context).CreateObject(uid);
            partner.Name = name;
            partner.Inactive = inactive;
            return partner;
        }
    }
}
