using System;
using System.Collections.Specialized;
using System.IO;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.Reporting;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Reporting
{
    /// <summary>
    /// Report export (BoldReportsExportService) over reports stored in the start's data store: a missing or inactive report
    /// gives no file; an active one is loaded with its definition pointed at the service's database and handed to the
    /// report writer, whose data sets are SQL Server queries (the writer's stand-in refuses them, naming them).
    /// </summary>
    [Collection("Start")]
    public class ReportExportTests
    {
        private const string Rdl = "<Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2008/01/reportdefinition\"><DataSources><DataSource Name=\"Prm\"><ConnectionProperties><ConnectString>x</ConnectString></ConnectionProperties></DataSource></DataSources><DataSets><DataSet Name=\"Visits\"/></DataSets><ReportParameters><ReportParameter Name=\"StartDate\"><Nullable>true</Nullable></ReportParameter></ReportParameters></Report>";

        [Fact]
        public void ActiveReportGoesToTheWriterAndMissingOrInactiveReportsGiveNoFile()
        {
            using (ServerHost.Start(new StringWriter()))
            {
                var context = new ObjectContext();
                var report = new ListReportFactory(context).CreateObject();
                report.Name = "Visits by provider";
                report.Rdl = Rdl;
                var rdl = new ListReportRdlFactory(context).CreateObject();
                rdl.ReportUid = report.ReportUid;
                rdl.ReportDefinition = Rdl;
                var inactive = new ListReportFactory(context).CreateObject();
                inactive.Name = "Old";
                inactive.Inactive = true;
                context.SaveChanges();

                var service = new BoldReportsExportService(context.CreateSiblingContext(), "127.0.0.1", "cyviRix");

                Assert.Null(service.Export(Guid.NewGuid(), rdl.ReportRdlUid, new NameValueCollection(), ReportExportFormat.PDF));
                Assert.Null(service.Export(inactive.ReportUid, rdl.ReportRdlUid, new NameValueCollection(), ReportExportFormat.PDF));
                Assert.Null(service.Export(report.ReportUid, Guid.NewGuid(), new NameValueCollection(), ReportExportFormat.CSV).Data);
                var refused = Assert.Throws<NotSupportedException>(() => service.Export(report.ReportUid, rdl.ReportRdlUid, new NameValueCollection(), "csv"));
                Assert.Contains("Visits", refused.Message);
            }
        }
    }
}
