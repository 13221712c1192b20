/*
 * Starts the server and an app-service composition root on its connection, then stores three
 * master pharmacies across two clearinghouses and two zip codes. It imports twice by zip through
 * the resolved IPharmacyImportService, and the second import shows that repeated runs leave a
 * single list entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppService.Core.Models.Pharmacy;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.Interfaces.Pharmacy;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Prescribing
{
    /// <summary>
    /// The pharmacy import, resolved from the start's container: the clearinghouse's master pharmacies that
    /// match the criteria are copied into the practice's pharmacy list once; another clearinghouse's are left.
    /// </summary>
    [Collection("Start")]
    public class PharmacyListImportTests
    {
        [Fact]
        public void MatchingMasterPharmaciesOfTheClearinghouseAreListedOnce()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                // The composition root is initialized with the server's connection before any
                // service is resolved from it.
                scope.Initialize(server.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                Guid clearinghouse = Guid.NewGuid(), other = Guid.NewGuid();
                // This helper creates a master pharmacy without saving it; all three are saved
                // together.
                Func<Guid, string, string, MasterPharmacy> master = (house, name, zip) =>
                {
                    var pharmacy = new MasterPharmacyFactory(context).CreateObject();
                    pharmacy.PharmacyClearinghouseUid = house;
                    pharmacy.Name = name;
                    pharmacy.Address.Zip = zip;
                    return pharmacy;
                };
                var corner = master(clearinghouse, "Corner Drug", "30301");
                master(clearinghouse, "Uptown Rx", "30309");
                // This one has the same zip as Corner Drug but another clearinghouse, so the zip
                // filter alone would not exclude it.
                master(other, "Other House", "30301");
                context.SaveChanges();

                var import = scope.GetService<IPharmacyImportService>();
                var byZip = new PharmacyImportDto { ZipCodes = new List<string> { "30301" } };
                Assert.Equal(1, import.Import(new ObjectContext(), clearinghouse, byZip).Result);
                // The count is 1 on both runs, so it reports matching master pharmacies, while the
                // single list row shows the second run added nothing.
                Assert.Equal(1, import.Import(new ObjectContext(), clearinghouse, byZip).Result);

                var listed = Assert.Single(new ListPharmacyFactory(new ObjectContext()).FindAllObjects());
                Assert.Equal(corner.MasterPharmacyUid, listed.MasterPharmacyUid);
                Assert.Equal("Corner Drug", listed.Name);
                // The list entry takes the name and zip of its master pharmacy.
                Assert.Equal("30301", listed.Address.Zip);
            }
        }
    }
}
