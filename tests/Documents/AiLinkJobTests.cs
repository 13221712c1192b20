using System.IO;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.AiDocumentLinking.Models;
using FrameworkBO.Server.Interfaces.AiDocumentLinking;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Documents
{
    /// <summary>
    /// The AI-link job for unlinked documents, resolved from the start's container: without the AI document linking
    /// asset in the customer licence the run stops at its licence check (no licence that enables it is made here).
    /// </summary>
    [Collection("Start")]
    public class AiLinkJobTests
    {
        [Fact]
        public void AiLinkJobStopsWithoutTheLicensedAsset()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                var licence = new ListProductParameterFactory(context).CreateObject();
                licence.ParameterName = "RegistrationCustomerLicense";
                licence.XMLValue = "<License></License>";
                context.SaveChanges();

                scope.GetService<IAidlDocumentLinkingJobRunner>().Run();

                Assert.True(AidlDocumentStats.Stats.NotLicensed);
            }
        }
    }
}
