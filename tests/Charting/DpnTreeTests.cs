/*
 * Builds a female patient, a visit, a visit procedure and a DPN group linked to that procedure's
 * list entry, then checks the tree that GetDPNs returns and the checkout warning for the same
 * visit. The node lambda adds each node to the group for either gender, either as a root (level 0,
 * not a leaf) or as a leaf under a parent (level 1). Later lines override GenderUid or Hide on
 * single nodes. Everything is saved once before the services read it through fresh contexts, and
 * the checkout part then writes the note's XML through another context.
 */
using System;
using System.IO;
using System.Linq;
using AppService.Core.Models.FND.DST;
using AppService.Core.Models.Security;
using cyviRix.Framework.Context;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Charting
{
    /// <summary>
    /// A visit procedure's dynamic procedure note (DPN) tree through the container's IFndVisitProcedureService: the
    /// procedure's linked group lists its nodes nested by level, without hidden nodes and nodes for the other gender;
    /// the checkout warning (IFndVisitCheckoutService) names the group while a required node is unanswered.
    /// </summary>
    [Collection("Start")]
    public class DpnTreeTests
    {
        [Fact]
        public void DpnTreeNestsTheVisibleNodesAndCheckoutWarnsOfAnUnansweredRequiredNode()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var oc = new ObjectContext();
                // Only the female Guid is set on the person, so the node given the male Guid is
                // expected to be dropped and the node given the female Guid kept.
                Guid female = Guid.NewGuid(), male = Guid.NewGuid();
                Person person = new PersonFactory(oc).CreateObject();
                person.GenderUid = female;
                Patient patient = new PatientFactory(oc).CreateObject();
                patient.PersonUid = person.PersonUid;
                Visit visit = new VisitFactory(oc).CreateObject();
                visit.PatientUid = patient.PatientUid;
                visit.VisitDate = new DateTime(2026, 6, 1);
                ListProcedure injection = new ListProcedureFactory(oc).CreateObject();
                injection.Code = "20610";
                VisitProcedure procedure = new VisitProcedureFactory(oc).CreateObject();
                procedure.VisitUid = visit.VisitUid;
                procedure.ProcedureUid = injection.ProcedureUid;
                procedure.Description = "Joint injection";
                ListDpnGroup group = oc.CreateObject<ListDpnGroup>();
                group.Name = "Injection note";
                // MaxNodeLevel 1 matches the deepest NodeLevel that the node lambda assigns.
                group.MaxNodeLevel = 1;
                // The link joins the group to the list procedure, not to the visit procedure, and
                // GetDPNs receives both uids.
                RelProcedureDpn link = new RelProcedureDpnFactory(oc).CreateObject();
                link.ProcedureUid = injection.ProcedureUid;
                link.DpnGroupUid = group.DpnGroupUid;
                Func<string, int, RelDpnGroupDpnNode, RelDpnGroupDpnNode> node = (name, order, parent) =>
                {
                    RelDpnGroupDpnNode rel = oc.CreateObject<RelDpnGroupDpnNode>();
                    rel.DpnGroupUid = group.DpnGroupUid;
                    rel.GenderUid = Guid.Empty; // for either gender
                    rel.DpnNodeUid = new ListDpnNodeFactory(oc).CreateObject().DpnNodeUid;
                    rel.EffectiveName = name;
                    rel.EffectiveDisplayOrder = order;
                    rel.NodeLevel = parent == null ? 0 : 1;
                    rel.IsNodeLeaf = parent != null;
                    rel.ParentRelDpnGroupDpnNodeUid = parent == null ? Guid.Empty : parent.RelDpnGroupDpnNodeUid;
                    return rel;
                };
                // Site is the only required node. Its children are added with display orders that
                // differ from their insertion order, so the expected order Left knee, Right knee
                // shows they are sorted by EffectiveDisplayOrder.
                RelDpnGroupDpnNode site = node("Site", 1, null);
                site.EffectiveRequiredFlag = true;
                node("Right knee", 2, site);
                node("Left knee", 1, site);
                // Hip is hidden and Prostate is set to the male Guid, so the expected children are
                // Left knee (1), Right knee (2) and Ovary (5).
                node("Hip", 3, site).Hide = true;
                node("Prostate", 4, site).GenderUid = male;
                node("Ovary", 5, site).GenderUid = female;
                node("Dose", 2, null);
                oc.SaveChanges();

                // Single() requires exactly one DPN group to come back for this procedure.
                DPNDto tree = scope.GetService<IFndVisitProcedureService>().GetDPNs(new ObjectContext(),
                    new OrderServiceDetailDto { Pk = procedure.VisitProcedureUid, ProcedureUid = injection.ProcedureUid },
                    null, Guid.NewGuid(), TokenType.User).Single();

                Assert.Equal("Injection note", tree.Name);
                // The roots keep their own order, Site (1) then Dose (2). The names are expected
                // on DpnNode.Name, although they are set here through EffectiveName.
                Assert.Equal(new[] { "Site", "Dose" }, tree.RelDpnGroupDpnNodeList.Select(n => n.DpnNode.Name));
                Assert.Equal(new[] { "Left knee", "Right knee", "Ovary" },
                    tree.RelDpnGroupDpnNodeList[0].RelDpnGroupDpnNodeChildList.Select(n => n.DpnNode.Name));

                var work = new ObjectContext();
                VisitProcedure noted = work.GetObject<VisitProcedure>(procedure.VisitProcedureUid);
                noted.DpnGroupUid = group.DpnGroupUid;
                // The note XML names the required Site node but gives it no answer. The expected
                // warning therefore names the group and the procedure's Description, and it ends
                // with a trailing space.
                noted.DpnXml = "<Dpn><Node RelDpnGroupDpnNodeUid=\"" + site.RelDpnGroupDpnNodeUid + "\" Name=\"Site\"/></Dpn>";
                work.SaveChanges();
                var checkout = scope.GetService<IFndVisitCheckoutService>();
                Assert.Equal("Required fields incomplete in DPN Injection note for procedure Joint injection. ",
                    checkout.DpnRequiredCompleteWarning(work.GetObject<Visit>(visit.VisitUid), TokenType.User));
            }
        }
    }
}
