using System.IO;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Services.NCPDP;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Prescribing
{
    /// <summary>
    /// Free-text directions parsed into the parts of a structured sig through the start's container; two steps joined by
    /// "then" keep the second as end text; text that no pattern reads gives nothing.
    /// </summary>
    [Collection("Start")]
    public class ParseDirectionsTests
    {
        [Fact]
        public void DirectionsAreSplitIntoActionDoseRouteFrequencyAndReason()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var parser = scope.GetService<IRxParseDirectionService>();

                var sig = parser.InstructionPrnRouteFromParser(new ObjectContext(), "Take  1 tablet by mouth every 6 hours as needed for pain");
                Assert.Equal("Take", sig.Action);
                Assert.Equal("1", sig.DosageQuantity);
                Assert.Equal("tablet", sig.DosageUnit);
                Assert.Equal("by mouth", sig.Route);
                Assert.Equal("every 6 hours", sig.Frequency);
                Assert.True(sig.NormalizedIsPrn);
                Assert.Equal("for pain", sig.PRNReason);

                var twoSteps = parser.InstructionPrnRouteFromParser(new ObjectContext(), "Take 2 tablets by mouth once daily, then take 1 tablet by mouth once daily");
                Assert.Contains("then", twoSteps.EndText);
                Assert.Null(parser.InstructionPrnRouteFromParser(new ObjectContext(), "ask the pharmacist"));
            }
        }
    }
}
