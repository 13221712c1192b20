/*
 * Round-trips a business object through ImportExport. A ListAppointmentStatus row is exported to
 * an XML string under a screen name and root uid. The row is then deleted, and the same XML is
 * imported under a different screen name and under the original one. Export and import both work
 * on the server's DBContext, while the status row is made and checked through ObjectContexts.
 */
using System;
using System.IO;
using cyviRix.Framework.Context;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.ImportAndExport
{
    [Collection("Start")]
    public class ImportExportBusinessObjectXmlTests
    {
        // A business object exported to XML under a screen's root comes back through an import at the same root
        // (its columns restored in the store); an import at another root is refused.
        [Fact]
        public void AnExportedObjectImportsBackAtItsRootAndIsRefusedElsewhere()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                // Export and Import take the server's connection as a DBContext, so it is cast
                // here.
                var dbContext = (DBContext)server.RuntimeContext.DBConnection;
                Guid rootUid = Guid.NewGuid();
                var context = new ObjectContext();
                ListAppointmentStatus status = new ListAppointmentStatusFactory(context).CreateObject();
                status.Name = "Arrived";
                status.DisplayOrder = 3;
                context.SaveChanges();
                Guid statusUid = status.AppointmentStatusUid;

                // The export names the screen "AppointmentStatuses" and the root uid, and the
                // import must match both. The export result is cast to a string of XML.
                var xml = (string)new ImportExport().Export(dbContext, "ListAppointmentStatus", statusUid, "AppointmentStatuses", rootUid, true);
                // The row is deleted before the import, so the import must bring it back rather
                // than find it already there.
                status.Delete();
                context.SaveChanges();
                Assert.Null(new ObjectContext().GetObject<ListAppointmentStatus>(statusUid));

                // The screen name differs from the one used in the export, so the import throws
                // ImportExportException.
                Assert.Throws<ImportExportException>(() => new ImportExport().Import(dbContext, "Rooms", rootUid, xml));
                // Import returns the uid of the object it restored, which is the original status
                // uid.
                Assert.Equal(statusUid, new ImportExport().Import(dbContext, "AppointmentStatuses", rootUid, xml));

                // The restored row keeps its name and display order from the export.
                ListAppointmentStatus imported = new ObjectContext().GetObject<ListAppointmentStatus>(statusUid);
                Assert.Equal("Arrived", imported.Name);
                Assert.Equal(3, imported.DisplayOrder);
            }
        }
    }
}
