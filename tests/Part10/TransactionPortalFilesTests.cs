using System.IO;
using System.Linq;
using System.Text;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Services.Financials.Interfaces;
using cyviRix.FrameworkBO.Services.Financials.Models;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Stubs.TransactionPortal;
using Xunit;

namespace FrameworkBO.Tests.Part10
{
    /// <summary>
    /// The clearinghouse's files from the transaction portal (its stand-in at the client endpoint of the tests' App.config),
    /// through the downloaded-files service resolved from the start's container.
    /// </summary>
    [Collection("Start")]
    public class TransactionPortalFilesTests
    {
        [Fact]
        public void ClearinghouseFilesAreDownloadedStoredAndArchivedAtThePortal()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var portal = new TransactionPortalStandIn("http://127.0.0.1:47651/TransactionPortal"))
            {
                portal.OpenMailbox("DSN7", "practice", "secret");
                var remittance = portal.AddFile("DSN7", "Ftp835_A", "era-0510.835", "ISA*00*remittance~");
                var context = new ObjectContext();
                var clearinghouse = new ListClaimClearingHouseFactory(context).CreateObject();
                foreach (var (name, value) in new[] { ("FTPSubmissionMode", "P"), ("FTPUserName", "practice"), ("FTPPassword", "secret"), ("FTPServer", "DSN7") })
                {
                    var setting = new PlugInSettingsFactory(context).CreateObject();
                    setting.ClaimClearingHouseUid = clearinghouse.ClaimClearingHouseUid;
                    setting.Name = name;
                    setting.Value = value;
                }
                context.SaveChanges();

                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(server.RuntimeContext.DBConnection);
                    scope.GetService<IEmedixdownloadedFilesService>().RetrieveNonParsed(new EmedixTransactionPortalConnectionMode
                    {
                        Type = EmedixTransactionPortalConnectionModeTypeEnum.ClaimClearingHouse,
                        Uid = clearinghouse.ClaimClearingHouseUid
                    });
                }

                var stored = new downloadedFilesFactory(new ObjectContext()).Find("name = {0}", "era-0510.835").Single();
                Assert.Equal("ISA*00*remittance~", Encoding.UTF8.GetString(stored.fileImage));
                Assert.Equal("Ftp835_A", stored.type);
                Assert.True(remittance.Archived);
            }
        }
    }
}
