/*
 * Tests ImportExportUtil.ImportObjectContext. It reads each child of an export document as an
 * object of the entity its element names, keyed by its uid attribute, into the context it is
 * given. Nothing is stored until the caller saves that context. Every check reads through a fresh
 * ObjectContext, so the results come from the store. The other tests leave the import's cache out
 * of the checks.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Util;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.ImportAndExport
{
    /// <summary>
    /// Data import: an exported document's objects come into an object context in document order; an object already
    /// there is overwritten, one whose required parent is neither in the store nor imported before it is dropped, and
    /// default data is marked as not user-defined.
    /// </summary>
    [Collection("Start")]
    public class ObjectContextImportTests
    {
        /// <summary>
        /// The document holds one update, one new child with its parent, one orphan and one default
        /// row.
        /// </summary>
        [Fact]
        public void ImportedObjectsOverwriteTheirStoredCopyAndOnesWithoutTheirParentAreDropped()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                Guid master = Guid.NewGuid(), listed = Guid.NewGuid(), orphan = Guid.NewGuid(), network = Guid.NewGuid();
                var stored = new ObjectContext();
                // The master row is stored under the old name first, so the import must overwrite
                // it rather than insert it.
                new MasterPharmacyFactory(stored).CreateObject(master).Name = "Old name";
                stored.SaveChanges();
                var document = new XmlDocument();
                // MasterPharmacy comes before ListPharmacy in document order. The listed
                // pharmacy's parent is therefore imported before it.
                document.LoadXml("<Export>"
                    + "<MasterPharmacy uid='" + master + "' Name='Corner Drug' PharmacyID='1234567'/>"
                    + "<ListPharmacy uid='" + listed + "' MasterPharmacyUid='" + master + "' Name='Corner Drug (listed)'/>"
                    + "<ListPharmacy uid='" + orphan + "' MasterPharmacyUid='" + Guid.NewGuid() + "' Name='Orphan'/>"
                    + "<ListPharmacyClearinghouse uid='" + network + "' Name='Network' UserDefined='1'/>"
                    + "</Export>");

                var context = new ObjectContext();
                // The call still returns true even though one row is dropped. With true as the
                // third argument, the default data flag is applied below.
                Assert.True(new ImportExportUtil().ImportObjectContext(document, context, true));
                context.SaveChanges();

                var read = new ObjectContext();
                Assert.Equal(("Corner Drug", "1234567"), (read.GetObject<MasterPharmacy>(master).Name, read.GetObject<MasterPharmacy>(master).PharmacyID));
                // Only the listed pharmacy comes back, which shows the orphan never reached the
                // store.
                Assert.Equal(new[] { "Corner Drug (listed)" }, new ListPharmacyFactory(read).FindAllObjects().Select(p => p.Name));
                Assert.Equal(master, read.GetObject<ListPharmacy>(listed).MasterPharmacyUid);
                // The document says UserDefined='1', but the row reads back as 0 after an import
                // with true.
                Assert.Equal(0, read.GetObject<ListPharmacyClearinghouse>(network).UserDefined);
            }
        }

        /// <summary>
        /// A dropped row must leave its stored copy untouched, not delete it or half-update it.
        /// </summary>
        [Fact]
        public void AStoredObjectStaysAsItWasWhenItsImportedCopyLacksItsParent()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                Guid master = Guid.NewGuid(), listed = Guid.NewGuid();
                var stored = new ObjectContext();
                new MasterPharmacyFactory(stored).CreateObject(master).Name = "Corner Drug";
                ListPharmacy pharmacy = new ListPharmacyFactory(stored).CreateObject(listed);
                pharmacy.MasterPharmacyUid = master;
                pharmacy.Name = "Corner Drug (listed)";
                stored.SaveChanges();
                var document = new XmlDocument();
                // The imported copy names a parent that does not exist and a new name.
                document.LoadXml("<Export><ListPharmacy uid='" + listed + "' MasterPharmacyUid='" + Guid.NewGuid() + "' Name='Moved'/></Export>");

                var context = new ObjectContext();
                // The third argument is false here, and the result is still true although the row
                // is rejected.
                Assert.True(new ImportExportUtil().ImportObjectContext(document, context, false));
                context.SaveChanges();

                ListPharmacy kept = new ObjectContext().GetObject<ListPharmacy>(listed);
                // Both the parent and the name keep their stored values.
                Assert.Equal((master, "Corner Drug (listed)"), (kept.MasterPharmacyUid, kept.Name));
            }
        }

        [Fact]
        public void ABinaryColumnExportedAsHexImportsAsItsBytes()
        {
            using (ServerHost.Start(TextWriter.Null))
            {
                Guid note = Guid.NewGuid();
                var document = new XmlDocument();
                // ByteArrayToString gives the text form of the bytes that the importer reads back
                // into a binary column.
                document.LoadXml("<Export><ListGraphicNote uid='" + note + "' AttachmentContent='" + ImportExportUtil.ByteArrayToString(new byte[] { 0x0A, 0xFF }) + "'/></Export>");

                var context = new ObjectContext();
                Assert.True(new ImportExportUtil().ImportObjectContext(document, context, false));
                context.SaveChanges();

                // The bytes come back in the same order, which shows the round trip through the
                // store keeps them exactly.
                Assert.Equal(new byte[] { 0x0A, 0xFF }, new ObjectContext().GetObject<ListGraphicNote>(note).AttachmentContent);
            }
        }
    }
}
