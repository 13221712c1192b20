/*
 * Seeds three master pharmacies, two in one clearinghouse and one in another, with one of the
 * first two already in the practice list under its own name. It then runs ImportPharmacy over all
 * three ids for the first clearinghouse.
 */
using System;
using System.IO;
using System.Linq;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Prescribing
{
    /// <summary>
    /// Being in the "Start" collection, it does not run in parallel with the other tests there,
    /// which also start a server host.
    /// </summary>
    [Collection("Start")]
    public class PharmacyImportTests
    {
        [Fact]
        public void ChosenDirectoryPharmaciesOfTheClearinghouseJoinThePharmacyListOnce()
        {
            using (ServerHost server = ServerHost.Start(new StringWriter()))
            {
                Guid surescripts = Guid.NewGuid(), other = Guid.NewGuid();
                using (var oc = new ObjectContext())
                {
                    foreach (var row in new[] { Tuple.Create("1234567", "Main Street Pharmacy", surescripts), Tuple.Create("7654321", "Corner Drug", surescripts), Tuple.Create("1111111", "Elsewhere Rx", other) })
                    {
                        MasterPharmacy master = new MasterPharmacyFactory(oc).CreateObject();
                        master.PharmacyID = row.Item1;
                        master.Name = row.Item2;
                        master.PharmacyClearinghouseUid = row.Item3;
                        // Only this master already has a ListPharmacy, under a different name, to
                        // show the import neither duplicates nor renames it.
                        if (row.Item1 == "1234567")
                        {
                            ListPharmacy listed = new ListPharmacyFactory(oc).CreateObject();
                            listed.MasterPharmacyUid = master.MasterPharmacyUid;
                            listed.Name = "Main St (listed)";
                        }
                    }
                    oc.SaveChanges();
                }

                // Of the three ids, two belong to the given clearinghouse, so 2 are counted; the
                // other clearinghouse's id is passed too and must be skipped.
                int found = new ImportPharmacy().Start(server.RuntimeContext.DBConnection, surescripts, null, null, null, new[] { "1234567", "7654321", "1111111" }, 0);

                Assert.Equal(2, found);
                using (var oc = new ObjectContext())
                {
                    var listed = new ListPharmacyFactory(oc).FindAllObjects().Select(p => p.Name).OrderBy(n => n).ToArray();
                    // In sorted order, the newly listed entry takes the master's name, the
                    // existing entry keeps its listed name, and no third entry appears.
                    Assert.Equal(new[] { "Corner Drug", "Main St (listed)" }, listed);
                }
            }
        }
    }
}
