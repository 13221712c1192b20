/*
 * Updates a provider's in-network plans through INetworksService from an AppServerCompositionRoot
 * scope over the host's database. The service writes into the ObjectContext it is given, which the
 * caller saves. The test then reads both ways: a provider's plans queried with "ViewProvider", and
 * a plan's providers queried with "ViewInsurancePlan".
 */
using System;
using System.IO;
using System.Linq;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.Interfaces.Networks;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Billing
{
    /// <summary>
    /// A provider's in-network insurance plans, through the networks service of the start's container: an update keeps
    /// the plans still chosen, drops the others and adds the new ones, for that provider only.
    /// </summary>
    [Collection("Start")]
    public class ProviderNetworksTests
    {
        [Fact]
        public void ProviderNetworkUpdateKeepsDropsAndAddsPlans()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                Guid provider = Guid.NewGuid(), other = Guid.NewGuid(), kept = Guid.NewGuid(), dropped = Guid.NewGuid(), added = Guid.NewGuid();
                var context = new ObjectContext();
                // The provider starts with kept and dropped; the other provider also has dropped,
                // which must survive.
                foreach (var (who, plan) in new[] { (provider, kept), (provider, dropped), (other, dropped) })
                {
                    var relation = new RelInsurancePlanProviderInNetworkStatusFactory(context).CreateObject();
                    relation.ProviderUid = who;
                    relation.InsurancePlanUid = plan;
                }
                context.SaveChanges();
                var networks = scope.GetService<INetworksService>();

                var update = new ObjectContext();
                // The update leaves kept in place, removes dropped and adds added, all for this
                // provider only.
                Assert.True(networks.UpdateNetworksRelations("ViewProvider", update, provider, new[] { kept, added }).IsSuccess);
                // The change is saved only here, so the reads below see it.
                update.SaveChanges();

                // The result is sorted, since only membership is being checked.
                var plans = networks.GetNetworksRelationsList("ViewProvider", new ObjectContext(), provider).Result.OrderBy(g => g).ToList();
                Assert.Equal(new[] { kept, added }.OrderBy(g => g), plans);
                // Only the other provider is still linked to dropped.
                Assert.Equal(new[] { other }, networks.GetNetworksRelationsList("ViewInsurancePlan", new ObjectContext(), dropped).Result);
            }
        }
    }
}
