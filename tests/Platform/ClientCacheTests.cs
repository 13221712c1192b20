/*
 * Saves three messages, two for one patient and one for another. It then asks ClientCacheManager
 * for the Message rows under that patient's filter. The result is a serialised data set whose
 * Message table must hold exactly the patient's two headers.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using ApplicationServer.Interfaces;
using cyviRix.Framework.Context;
using cyviRix.Framework.NeoWrapper;
using cyviRix.FrameworkBO.Replication;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Platform
{
    [Collection("Start")]
    public class ClientCacheTests
    {
        // Isolated replication of a cached table: the client cache hands over the rows of the table that belong to the
        // filter (here one patient's messages), read from the store, and none of another patient's.
        [Fact]
        public void FilterRowsOfACachedTable()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                Guid patient = Guid.NewGuid(), other = Guid.NewGuid();
                Message first = new MessageFactory(context).CreateObject();
                first.PersonUid = patient;
                first.Header = "Lab results";
                Message second = new MessageFactory(context).CreateObject();
                second.PersonUid = patient;
                second.Header = "Refill";
                Message foreign = new MessageFactory(context).CreateObject();
                foreign.PersonUid = other;
                context.SaveChanges();

                IPrmDataSetSerializer rows;
                using (var cache = new ClientCacheManager())
                {
                    // The cache table entry filters Message on PersonUid as a Patient filter, and
                    // the patient's uid is passed as the filter value.
                    rows = cache.GetFilterRows(new DBContext("127.0.0.1", "cyviRix"), "CLIENT-1",
                        new ICacheTable[] { new ClientCacheManager.CacheTable("Message", -1, "PersonUid", "Patient", true) }, patient);
                }

                DataTable messages = rows.LoadIntoNewDataSet().Tables["Message"];
                // Headers are sorted before the comparison so that row order does not matter. A
                // third row, the other patient's message, would make the sequences differ.
                Assert.Equal(new[] { "Lab results", "Refill" }, messages.Rows.Cast<DataRow>().Select(r => (string)r["Header"]).OrderBy(h => h));
            }
        }
    }
}
