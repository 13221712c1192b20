/*
 * Checks the XML that InterfaceExport produces. A format element names a table, gives the output
 * element's name in tablealias, and maps each output attribute to a source column inside a columns
 * element. ExportUsingStringQualifier queries the database with a string qualifier and returns the
 * XML as a string. Export instead takes objects already in memory, either one object or an
 * ArrayList. With its last argument true, ExportUsingStringQualifier returns an error document
 * with Code -2 for two matches and -3 for none.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using cyviRix.FrameworkBO;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.ImportAndExport
{
    /// <summary>
    /// Tests in the same xUnit "Start" collection don't run in parallel with one another.
    /// </summary>
    [Collection("Start")]
    public class InterfaceExportFormatTests
    {
        // The rows a qualifier picks are written in the format's shape (its root name, its output column names);
        // no match, or more than one where one is expected, gives an error document.
        [Fact]
        public void TheQualifiedRowsAreWrittenInTheFormatsShapeOrAnErrorDocument()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var factory = new ListAppointmentStatusFactory(context);
                foreach (var name in new[] { "Arrived", "Booked" })
                {
                    ListAppointmentStatus status = factory.CreateObject();
                    status.Name = name;
                    // DisplayOrder is the name's length, so "Arrived" gets 7 and "Booked" gets 6,
                    // and both pass "DisplayOrder > 0".
                    status.DisplayOrder = name.Length;
                }
                context.SaveChanges();
                var db = server.RuntimeContext.DBConnection;
                string format = "<statuses rootname='Statuses'><ListAppointmentStatus all='false' tablealias='Status'>" +
                    "<columns Label='Name' Order='DisplayOrder' /></ListAppointmentStatus></statuses>";

                XElement all = XElement.Parse(new InterfaceExport().ExportUsingStringQualifier(db, format, "ListAppointmentStatus", "DisplayOrder > 0", false));
                Assert.Equal("Statuses", all.Name.LocalName);
                // The Label and Order pairs are sorted before comparing because the test doesn't
                // fix the row order.
                Assert.Equal(new[] { "Arrived|7", "Booked|6" }, all.Elements("Status")
                    .Select(e => (string)e.Attribute("Label") + "|" + (string)e.Attribute("Order")).OrderBy(s => s).ToArray());
                // Each row's element carries only the two mapped attributes and nothing else.
                Assert.Equal(2, all.Elements("Status").Single(e => (string)e.Attribute("Label") == "Booked").Attributes().Count());

                // The same two matching rows with the last argument true give an error document
                // instead of rows.
                XElement tooMany = XElement.Parse(new InterfaceExport().ExportUsingStringQualifier(db, format, "ListAppointmentStatus", "DisplayOrder > 0", true));
                Assert.Equal("-2", (string)tooMany.Attribute("Code"));
                // No row is named "Gone", so this qualifier matches nothing.
                XElement none = XElement.Parse(new InterfaceExport().ExportUsingStringQualifier(db, format, "ListAppointmentStatus", "Name = 'Gone'", true));
                Assert.Equal("-3", (string)none.Attribute("Code"));
            }
        }

        // A format element given straight to Export, with no format looked up first, is written under the given root.
        [Fact]
        public void AFormatElementGivenDirectlyIsWrittenUnderTheRootName()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                // The status is never saved; Export works on the object in memory.
                ListAppointmentStatus status = new ListAppointmentStatusFactory(new ObjectContext()).CreateObject();
                status.Name = "Arrived";
                var format = new XmlDocument();
                format.LoadXml("<ListAppointmentStatus all='false' tablealias='Status'><columns Label='Name' /></ListAppointmentStatus>");

                // Both the single-object overload, with its two trailing nulls, and the list
                // overload must give the same document.
                XmlDocument one = new InterfaceExport().Export("Statuses", format.DocumentElement, status, null, null);
                XmlDocument list = new InterfaceExport().Export("Statuses", format.DocumentElement, new ArrayList { status });

                // The element takes its name from tablealias, and its Label attribute comes from
                // the Name column.
                Assert.Equal("<Statuses><Status Label=\"Arrived\" /></Statuses>", one.DocumentElement.OuterXml);
                Assert.Equal("<Statuses><Status Label=\"Arrived\" /></Statuses>", list.DocumentElement.OuterXml);
            }
        }

        // With no format and nothing to export, the document is the default format's empty root.
        [Fact]
        public void AnEmptyListWithNoFormatGivesTheEmptyDefaultRoot()
        {
            // This test starts no server. A null format with an empty list gives the empty "bo"
            // root.
            XmlDocument empty = new InterfaceExport().Export(null, new ArrayList());

            Assert.Equal("<bo />", empty.DocumentElement.OuterXml);
        }
    }
}
