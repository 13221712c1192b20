/*
 * Checks EDDDBUtils.IsFeatureActive against a saved product parameter whose XML lists features by
 * name with an Inactive attribute. Each call uses a fresh ObjectContext.
 */
using System.IO;
using cyviRix.FrameworkBO.EventDrivenData.Utils;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Platform
{
    [Collection("Start")]
    public class EventDrivenDataFeatureFlagTests
    {
        // The data-event product parameter lists its features: a feature marked active is on, one marked inactive is
        // off, and switching the parameter off turns every feature off.
        [Fact]
        public void AFeatureIsOnOnlyWhenListedActiveUnderAnActiveParameter()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                ListProductParameter parameter = new ListProductParameterFactory(context).CreateObject();
                parameter.ProductParameterUid = SystemGuid.EDDProductParameter;
                // The Inactive values differ in case ('False' and 'true'); the asserts show 'true'
                // is read as inactive.
                parameter.XMLValue = "<EventDrivenDataFeatures><Feature Name='VisitNotes' Inactive='False'/>" +
                    "<Feature Name='Messages' Inactive='true'/></EventDrivenDataFeatures>";
                context.SaveChanges();

                Assert.True(EDDDBUtils.IsFeatureActive(new ObjectContext(), "VisitNotes"));
                Assert.False(EDDDBUtils.IsFeatureActive(new ObjectContext(), "Messages"));

                // The same object is changed and saved again. VisitNotes is still listed active in
                // the XML, yet it now reads off.
                parameter.Inactive = true;
                context.SaveChanges();
                Assert.False(EDDDBUtils.IsFeatureActive(new ObjectContext(), "VisitNotes"));
            }
        }
    }
}
