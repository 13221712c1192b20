/*
 * Round-trips a list report and its folder through the find-control import/export service in the
 * generic format. The test saves a folder and a report in one context and exports the report by
 * uid under a newly made find-table uid. It checks that the folder element comes before the report
 * element, deletes both rows, and imports the same document. A fresh context must then find the
 * report under its old uid, with its name, folder name and definition restored.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Resources
{
    /// <summary>
    /// A find control's item exported in the generic format (the embedded GenericExport.xml): a report goes out after its
    /// folder, and the import puts both back and answers the report.
    /// </summary>
    [Collection("Start")]
    public class FindControlGenericExportResourceTests
    {
        [Fact]
        public void AReportGoesOutWithItsFolderAndDefinitionAndComesBackWhole()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                var folder = new ListReportFolderFactory(context).CreateObject();
                folder.Name = "Quality";
                var report = new ListReportFactory(context).CreateObject();
                report.Name = "Diabetes control";
                report.ReportFolderUid = folder.ReportFolderUid;
                report.Rdl = "<Report />";
                context.SaveChanges();
                Guid reportUid = report.ReportUid;
                // The same uid is passed to both Export and Import.
                Guid findTableUid = Guid.NewGuid();

                var service = server.Container.GetInstance<IFindControlImportExportService>();
                // The generic format must be the one chosen for ListReport before the export is
                // read as generic XML.
                Assert.True(service.ShouldUseGenericExportFormat("ListReport"));
                string xml = service.Export(new ObjectContext(), "ListReport", reportUid, findTableUid, true, true);

                var document = new XmlDocument();
                document.LoadXml(xml);
                // The whole sequence of root children is compared, so there must be exactly these
                // two elements, folder first.
                Assert.Equal(new[] { "ListReportFolder", "ListReport" }, document.DocumentElement.ChildNodes.Cast<XmlElement>().Select(e => e.Name));

                // Both rows are deleted and the deletion saved, so the later lookup can only
                // succeed if the import recreated them.
                report.Delete();
                folder.Delete();
                context.SaveChanges();
                // Import returns the uid of the report it brought back, which must equal the
                // exported one.
                Assert.Equal(reportUid, service.Import(new ObjectContext(), findTableUid, document));

                // A new context reads what the import committed rather than anything held by the
                // earlier contexts.
                var reloaded = new ObjectContext();
                ListReport imported = new ListReportFactory(reloaded).FindObject(reportUid);
                Assert.Equal("Diabetes control", imported.Name);
                Assert.Equal("Quality", imported.ReportFolder.Name);
                Assert.Equal("<Report />", imported.Rdl);
            }
        }
    }
}
