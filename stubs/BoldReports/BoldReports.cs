// Stand-in for Bold Reports (BoldReports.Writer, BoldReports.Web, BoldReports.RDL.DOM) and Bold.Licensing. The
// report definition (RDL, XML) is read and written for real: its data sources can be read and repointed. Running
// a report fetches its datasets from SQL Server, which isn't here: ReportWriter.Save raises ReportErrorOccurred and
// throws NotSupportedException naming the call. The licence registration is taken and has no other effect.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Bold.Licensing
{
    public static class BoldLicenseProvider
    {
        public static void RegisterLicense(string licenseKey, bool isOfflineValidation, string validationUrl) { }
    }
}

namespace BoldReports.RDL.DOM
{
    public class ConnectionProperties
    {
        internal XElement Element { get; set; }
        private XName Name(string local) => Element.Name.Namespace + local;
        public string DataProvider { get { return (string)Element.Element(Name("DataProvider")); } set { Element.SetElementValue(Name("DataProvider"), value); } }
        public string ConnectString { get { return (string)Element.Element(Name("ConnectString")); } set { Element.SetElementValue(Name("ConnectString"), value); } }
    }

    public class DataSource
    {
        public string Name { get; internal set; }
        public ConnectionProperties ConnectionProperties { get; internal set; }
    }

    /// <summary>A report definition over its RDL document.</summary>
    public class ReportDefinition
    {
        internal XDocument Document { get; set; }
        public List<DataSource> DataSources { get; internal set; } = new List<DataSource>();
        public List<string> DataSets => Document.Root.Descendants(Document.Root.Name.Namespace + "DataSet").Select(d => (string)d.Attribute("Name")).ToList();
        public List<string> ReportParameters => Document.Root.Descendants(Document.Root.Name.Namespace + "ReportParameter").Select(d => (string)d.Attribute("Name")).ToList();
    }

    public class ReportSerializer
    {
        public ReportDefinition GetReportDefinition(Stream stream)
        {
            XDocument doc = XDocument.Load(stream);
            XNamespace ns = doc.Root.Name.Namespace;
            var definition = new ReportDefinition { Document = doc };
            foreach (XElement source in doc.Root.Descendants(ns + "DataSource"))
            {
                XElement properties = source.Element(ns + "ConnectionProperties");
                if (properties == null) source.Add(properties = new XElement(ns + "ConnectionProperties"));
                definition.DataSources.Add(new DataSource { Name = (string)source.Attribute("Name"), ConnectionProperties = new ConnectionProperties { Element = properties } });
            }
            return definition;
        }

        public void SaveReportDefinition(Stream stream, ReportDefinition definition) { definition.Document.Save(stream); }
    }
}

namespace BoldReports.Web
{
    public enum ProcessingMode { Local, Remote }
    public enum ExcelVersion { Excel97to2003, Excel2007, Excel2010, Excel2013, Excel2016 }

    public class ExcelOptions
    {
        public ExcelVersion ExcelSaveType { get; set; } = ExcelVersion.Excel2016;
    }

    public class ReportParameter
    {
        public string Name { get; set; }
        public List<string> Values { get; set; } = new List<string>();
        public bool Nullable { get; set; }
        public string Prompt { get; set; }
    }

    public class ReportErrorOccurredEventArgs : EventArgs
    {
        public Exception Exception { get; internal set; }
        public string ErrorCode { get; internal set; }
        public string ErrorDetail { get; internal set; }
    }

    public delegate void ReportErrorOccurredEventHandler(object sender, ReportErrorOccurredEventArgs e);
}

namespace BoldReports.Writer
{
    using BoldReports.RDL.DOM;
    using BoldReports.Web;

    public enum WriterFormat { PDF, Word, Excel, HTML, PPT, CSV, XML }

    public class ReportWriter
    {
        private ReportDefinition report;
        private List<ReportParameter> parameters = new List<ReportParameter>();

        public event ReportErrorOccurredEventHandler ReportErrorOccurred;
        public ProcessingMode ReportProcessingMode { get; set; }
        public ExcelOptions ExcelOptions { get; set; }

        public void LoadReport(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            report = new ReportSerializer().GetReportDefinition(stream);
        }

        /// <summary>
        /// The list is kept but nothing reads it, whereas the Bold Reports writer applies these
        /// parameters to the report when it processes it.
        /// </summary>
        public void SetParameters(List<ReportParameter> parameters) { this.parameters = parameters ?? new List<ReportParameter>(); }

        /// <summary>
        /// The stream and the format are never used, so nothing is written in any format, whereas
        /// the Bold Reports writer renders the loaded report into the stream in the requested
        /// format.
        /// </summary>
        public void Save(Stream stream, WriterFormat format)
        {
            var error = new NotSupportedException("BoldReports ReportWriter.Save: the report's data sets (" + string.Join(", ", report?.DataSets ?? new List<string>()) + ") are queries on SQL Server, which the stand-in can't run.");
            ReportErrorOccurred?.Invoke(this, new ReportErrorOccurredEventArgs { Exception = error, ErrorCode = "NotSupported", ErrorDetail = error.Message });
            throw error;
        }
    }
}
