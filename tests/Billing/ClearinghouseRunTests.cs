using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using cyviRix.FrameworkBO.Services.Financials.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.Financials.Clearinghouse.eMedix;
using Neo.Core;
using Stubs.TransactionPortal;
using Xunit;

namespace FrameworkBO.Tests.Billing
{
    /// <summary>
    /// A clearinghouse run of the transaction portal (EmedixProcessor through the product's proxy, which resolves it
    /// from its own composition root), against the portal's stand-in at the client endpoint of the tests' App.config:
    /// the 999 acknowledgements are stored, handed to the report parser the transmitter passes in and archived, and
    /// the claim responses set their superbills' status and report rows and are archived, and the files no parser reads
    /// (an 835 remittance) are stored as they are and archived.
    /// </summary>
    [Collection("Start")]
    public class ClearinghouseRunTests
    {
        [Fact]
        public void ClearinghouseRunParsesAcknowledgementsAndAppliesClaimResponses()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var portal = new TransactionPortalStandIn("http://127.0.0.1:47651/TransactionPortal"))
            {
                // The mailbox name and login match the FTPServer, FTPUserName and FTPPassword
                // plug-in settings saved below.
                portal.OpenMailbox("DSN9", "practice", "secret");
                // The file type given here is what the stored downloadedFiles row carries and what
                // the lookups below search by.
                var ack = portal.AddFile("DSN9", "FtpResponseAck999", "ack-0601.999", "ISA*00*ack~");
                var remittance = portal.AddFile("DSN9", "Ftp835_A", "era-0510.835", "ISA*00*remittance~");
                // Responses are matched to superbills by external id: SB-100 to the accepted
                // response and SB-200 to the rejected one.
                var accepted = portal.AddResponse("DSN9", "SB-100", "ACCEPTED", "Claim accepted");
                var rejected = portal.AddResponse("DSN9", "SB-200", "REJECTED", "Invalid subscriber id");
                var context = new ObjectContext();
                var clearinghouse = new ListClaimClearingHouseFactory(context).CreateObject();
                // Each setting is a separate PlugInSettings row tied to the clearinghouse by its
                // uid.
                foreach (var (name, value) in new[] { ("FTPSubmissionMode", "P"), ("FTPUserName", "practice"), ("FTPPassword", "secret"), ("FTPServer", "DSN9") })
                {
                    var setting = new PlugInSettingsFactory(context).CreateObject();
                    setting.ClaimClearingHouseUid = clearinghouse.ClaimClearingHouseUid;
                    setting.Name = name;
                    setting.Value = value;
                }
                // The status rows are created under the fixed system uids so the statuses the run
                // assigns point at existing rows.
                foreach (var (uid, name) in new[] { (SystemGuid.ListSuperbillStatus_Ready_to_Submit, "Ready to Submit"), (SystemGuid.ListSuperbillStatus_Succeeded, "Succeeded"), (SystemGuid.ListSuperbillStatus_Rejected, "Rejected") })
                    new ListSuperbillStatusFactory(context).CreateObject(uid).Name = name;
                foreach (var externalId in new[] { "SB-100", "SB-200" })
                {
                    var superbill = new SuperbillFactory(context).CreateObject();
                    superbill.ExternalID = externalId;
                    superbill.SuperbillStatusUid = SystemGuid.ListSuperbillStatus_Ready_to_Submit;
                }
                context.SaveChanges();

                var parser = new RecordingReportParser();
                // The first argument is null. The recording parser is passed in the transmitter's
                // place.
                EmedixProcessorProxy.GetInstance(server.RuntimeContext.DBConnection).Process(null, clearinghouse.ClaimClearingHouseUid, parser);

                var check = new ObjectContext();
                var stored = new downloadedFilesFactory(check).Find("type = {0}", "FtpResponseAck999").Cast<downloadedFiles>().Single();
                // The stored bytes decode as UTF-8 to exactly the file content the portal held.
                Assert.Equal("ISA*00*ack~", Encoding.UTF8.GetString(stored.fileImage));
                // The parser received the stored row's name and uid, so the acknowledgement was
                // stored before it was parsed.
                Assert.Equal((stored.name, stored.downloadedFileUid), parser.Parsed.Single());
                Assert.True(ack.Archived);
                var era = new downloadedFilesFactory(check).Find("name = {0}", "era-0510.835").Cast<downloadedFiles>().Single();
                // The remittance is kept with its content and portal type. The parser list holds
                // only one entry, so this file was never parsed.
                Assert.Equal(("ISA*00*remittance~", "Ftp835_A"), (Encoding.UTF8.GetString(era.fileImage), era.type));
                Assert.True(remittance.Archived);
                var superbills = new SuperbillFactory(check);
                Assert.Equal(SystemGuid.ListSuperbillStatus_Succeeded, superbills.FindFirst("ExternalID = {0}", "SB-100").SuperbillStatusUid);
                var rejectedClaim = superbills.FindFirst("ExternalID = {0}", "SB-200");
                Assert.Equal(SystemGuid.ListSuperbillStatus_Rejected, rejectedClaim.SuperbillStatusUid);
                // Only the rejected superbill is looked up for a report row. Single means exactly
                // one row was written for it.
                var row = new eReportRowsFactory(check).Find("superbillUid = {0}", rejectedClaim.SuperbillUid).Cast<eReportRows>().Single();
                Assert.Equal("E", row.errorFlag);
                Assert.Contains("Invalid subscriber id", row.errorDescription);
                Assert.True(accepted.Archived);
                Assert.True(rejected.Archived);
            }
        }

        /// <summary>The transmitter's report parser, which the transmitter program hands in: it records each file.</summary>
        class RecordingReportParser : IPracticeInsightReportParser
        {
            /// <summary>
            /// Holds the file name and inserted uid of each call, in call order.
            /// </summary>
            public readonly List<(string, Guid)> Parsed = new List<(string, Guid)>();

            /// <summary>
            /// Ignores the clearinghouse uid and the context, and returns the file name it was
            /// given.
            /// </summary>
            public string ParseReportFile(string fileName, Guid ClaimClearinghouseUid, Guid insertedGuid, ObjectContext rptOC)
            {
                Parsed.Add((fileName, insertedGuid));
                return fileName;
            }
        }
    }
}
