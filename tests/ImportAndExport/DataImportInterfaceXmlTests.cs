using System;
using System.IO;
using System.Xml.Linq;
using cyviRix.Framework.Exceptions;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.ImportAndExport
{
    [Collection("Start")]
    public class DataImportInterfaceXmlTests
    {
        // An interface import of lookup rows (InterfaceImportXml): an element named after a table the caller allows
        // updates the row its key attribute names; a table the caller didn't allow is refused and nothing is saved.
        [Fact]
        public void AnAllowedTablesRowIsUpdatedAndAnotherTableRefused()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                ListMessageUrgency urgency = new ListMessageUrgencyFactory(context).CreateObject();
                urgency.Name = "Routine";
                context.SaveChanges();

                var work = new ObjectContext();
                using (var import = new InterfaceImportXml(work))
                {
                    import.SetLimitedEntityMaps(typeof(ListMessageUrgency));
                    import.Import(XDocument.Parse("<ListMessageUrgency MessageUrgencyUid='" + urgency.MessageUrgencyUid + "' Name='Urgent' DisplayOrder='2'/>"));
                    Assert.Throws<DeveloperException>(() => import.Import(XDocument.Parse("<ListPharmacy Name='Corner Drug'/>")));
                }
                work.SaveChanges();

                var after = new ObjectContext();
                ListMessageUrgency updated = new ListMessageUrgencyFactory(after).FindObject(urgency.MessageUrgencyUid);
                Assert.Equal("Urgent", updated.Name);
                Assert.Equal(2, updated.DisplayOrder);
                Assert.Empty(new ListPharmacyFactory(after).FindAllObjects());
            }
        }
    }
}
