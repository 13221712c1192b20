/*
 * Renders a stored list report to a byte array in PDF, Word, Excel or CSV using a BoldReports
 * ReportWriter. The constructor registers the product license, routes writer errors to the reports
 * logger and builds the format tables. Export by format name maps the name to ReportExportFormat,
 * and Export by enum loads the ListReport. For an active report, GenerateReport fetches the RDL,
 * points its data sources at the configured server and catalog, loads it, builds the parameters
 * and saves the output. All calls on one service share a single writer, and building the
 * parameters writes into the caller's filter collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Xml;
using BoldReports.Web;
using BoldReports.Writer;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util.Reporting;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Database;

namespace cyviRix.FrameworkBO.Services.Reporting {
  public class BoldReportsExportService : IBoldReportsExportService {
    /// <summary>
    /// Both tables are filled in the constructor with the same four formats. GenerateReport indexes
    /// them directly, so a format missing here throws KeyNotFoundException.
    /// </summary>
    private IDictionary<ReportExportFormat, WriterFormat> formatDefinitions;
    private IDictionary<ReportExportFormat, string> fileTypeDefinitions;
    private ReportsUtility reportsUtil;
    private ObjectContext _context;
    private string _catalog;
    private string _server;
    private const string CSV_Format = "csv";
    private const string WORD_Format = "word";
    private const string EXCEL_Format = "excel";
    private const string PDF_Format = "pdf";
    private const string LOGPREAMBLE = "Scheduled Reports";
    /// <summary>
    /// Created once per service; the report, parameters and Excel options set on it remain in place
    /// for later exports on the same instance.
    /// </summary>
    private ReportWriter _reportWriter;

    public BoldReportsExportService(ObjectContext context, string server, string catalog) {
      _context = context;
      this._server = server;
      this._catalog = catalog;
      reportsUtil = new ReportsUtility();
      _reportWriter = new ReportWriter();
      this._reportWriter.ReportErrorOccurred += new ReportErrorOccurredEventHandler(this.ReportWriter_ReportErrorOccurred);
      // _context must be set before this call because the license lookup reads it.
      RegisterLicense();
      BuildFormatLookUp();
    }

    /// <summary>
    /// Returns null when the report is missing or inactive, after logging the reason. An active
    /// report whose RDL record is not found yields an empty ReportFileDetail instead.
    /// </summary>
    public ReportFileDetail Export(Guid reportId, Guid rdlId, NameValueCollection filterValues, ReportExportFormat exportFormat) {
      ReportFileDetail reportFile = null;
      ListReport report = new ListReportFactory(_context).FindObject(reportId);
      if (report != null && !report.Inactive) {
        reportFile = GenerateReport(_context, report, rdlId, filterValues, exportFormat);

      } else {
        if (report!=null && report.Inactive) reportsUtil.Logger(LOGPREAMBLE + " - Unable to generate report: " + report.Name + ". Reason: Inactive", false, false, true);
        if (report==null) reportsUtil.Logger(string.Format("{0} - Unable to generate report: {1}. Reason: Report not found", LOGPREAMBLE, reportId), false, false, true);

      }

      return reportFile;
    }

    /// <summary>
    /// Builds a flat XML document with one child element per key, named after that key, under a
    /// parameters root; each key must therefore be a valid XML element name. Values of keys
    /// containing "Date" are parsed with DateTime.Parse, converted to UTC and written as a
    /// culture-formatted short date and time. A null date value adds no element, and unparsable
    /// date text throws.
    /// </summary>
    private static string ParametersToXml(NameValueCollection parameters) {
      string requestXml = "";

      XmlDocument parameterXml = new XmlDocument();
      var x = parameterXml.CreateElement("parameters");

      parameterXml.AppendChild(x);

      foreach (var key in parameters.AllKeys) {
        XmlNode paramNode = parameterXml.CreateElement(key);
        if (key.Contains("Date")) {
          if (parameters[key] == null)
            continue;
          DateTime t = DateTime.Parse(parameters[key]);
          DateTime tx = t.ToUniversalTime();
          paramNode.InnerText = tx.ToShortDateString() + ' ' + tx.ToShortTimeString();
        } else {
          paramNode.InnerText = parameters[key];
        }
        parameterXml.DocumentElement.AppendChild(paramNode);
      }
      requestXml = parameterXml.OuterXml;
      return requestXml;
    }

    /// <summary>
    /// Wraps the parameter XML, as escaped text in a contents element, into a request with an
    /// action and a fresh RequestId. When a client runtime context exists, the action is
    /// SearchAuditCompressed and the call goes through the sync task manager to
    /// NorsaviaUtil.CallNorsaviaSyncForReporting. Otherwise, the action is SearchAuditAsync and an
    /// INorsaviaUtil instance is called with the PRM database. The returned Guid comes from that
    /// call, not from the RequestId element.
    /// </summary>
    private Guid GetNorsaviaReportData(NameValueCollection parameters, string transmissionType) {
      String parameterXml = ParametersToXml(parameters);
      XmlDocument norsaViaRequest = new XmlDocument();
      XmlElement requestElement = norsaViaRequest.CreateElement("request");
      norsaViaRequest.AppendChild(requestElement);
      XmlElement actionElement = norsaViaRequest.CreateElement("action");
      actionElement.InnerText = Framework.Context.ClientRuntimeContext.CurrentRuntimeContext != null ? "SearchAuditCompressed" : "SearchAuditAsync";
      requestElement.AppendChild(actionElement);

      XmlElement requestIdElement = norsaViaRequest.CreateElement("RequestId");
      requestIdElement.InnerText = Guid.NewGuid().ToString();
      requestElement.AppendChild(requestIdElement);

      XmlElement contentsElement = norsaViaRequest.CreateElement("contents");
      contentsElement.InnerText = parameterXml;
      requestElement.AppendChild(contentsElement);

      Guid requestId;

      if (Framework.Context.ClientRuntimeContext.CurrentRuntimeContext != null) {
        requestId = Framework.Service.SyncTaskManagerClient.StartSyncTaskWithMethod<Guid>(Framework.Context.PRMServerContext.Current, "cyviRix.FrameworkBO.Util.NorsaviaUtil",
          "CallNorsaviaSyncForReporting", new object[] { transmissionType, norsaViaRequest.OuterXml, 5 });
      } else {
        var norsaviaUtil = global::Framework.Activation.TypeResolver.CreateInstance<Framework.Interfaces.INorsaviaUtil>("cyviRix.FrameworkBO.Util.NorsaviaUtil");
        requestId = norsaviaUtil.CallNorsaviaSyncForReportingInterface(Framework.Context.PRMServerContext.Current.PrmDatabase, transmissionType, norsaViaRequest.OuterXml);
      }

      return requestId;

    }

    /// <summary>
    /// Runs the reportsGetCustomerNumber command as a scalar; any non-string result, including null
    /// or DBNull, becomes an empty string.
    /// </summary>
    private string GetCustomerNumber(Framework.Interfaces.IReportDefinitionProvider reportDefinitionProvider) {
      DbObjectContextCommand cmd = new DbObjectContextCommand("reportsGetCustomerNumber");
      var result = reportDefinitionProvider.Context.DbDataStore.ExecuteScalar(cmd);

      if (result is string) {
        return (string)result;

      }
      return "";
    }

    /// <summary>
    /// Sets CustomerNumber and ReportInstanceUid once per query info, so a report with several
    /// queries keeps one value under each key.
    /// </summary>
    private void HandleReportInstance(Framework.Interfaces.IReportDefinitionProvider reportDefinitionProvider, NameValueCollection parameters) {
      // The indexer overwrites both keys on every pass, so after the loop they hold the values
      // from the last query info. For NorsaVia, each pass still sends its own request, and
      // CustomerNumber is set first so it is part of that request's parameters.
      foreach (var queryInfo in reportDefinitionProvider.ReportQueryInfos) {

        if (reportDefinitionProvider.Modifier == Framework.Interfaces.DataQueryModifier.NorsaVia) {
          parameters["CustomerNumber"] = GetCustomerNumber(reportDefinitionProvider);
          Guid norsaviaRequestId = GetNorsaviaReportData(parameters, queryInfo.ResultSetName);
          parameters["ReportInstanceUid"] = norsaviaRequestId.ToString();
        } else if (reportDefinitionProvider.Modifier == Framework.Interfaces.DataQueryModifier.AQS) {
          parameters["CustomerNumber"] = GetCustomerNumber(reportDefinitionProvider);
          parameters["ReportInstanceUid"] = Guid.NewGuid().ToString();
        }
      }
    }

    /// <summary>
    /// When the RDL record is missing, the returned detail has no data or name. The format is
    /// looked up before any writer work, so an unknown format throws first.
    /// </summary>
    private ReportFileDetail GenerateReport(ObjectContext context, ListReport reportObj, Guid rdlId, NameValueCollection filterValues, ReportExportFormat exportFormat) {
      ReportFileDetail reportFile = new ReportFileDetail();
      ListReportRdl rdlObj = GetRdl(context, rdlId);
      if (rdlObj != null) {
        WriterFormat fileFormat = formatDefinitions[exportFormat];
        _reportWriter.ReportProcessingMode = ProcessingMode.Remote;
        MemoryStream reportDefinition = GetReportReportDefinition(context, rdlId);
        _reportWriter.LoadReport(reportDefinition);
        // The report must be loaded before SetParameters is called, and the file options must be
        // set before Save.
        _reportWriter.SetParameters(GetReportParameters(reportObj, filterValues));

        MemoryStream stream = new MemoryStream();
        SetFileOptions(fileFormat);
        _reportWriter.Save(stream, fileFormat);
        reportFile.Data = stream.ToArray();
        reportFile.ReportName = reportObj.Name;
        // Extension holds the lowercase format name, such as "excel" or "word", not a dotted file
        // extension.
        reportFile.Extension = fileTypeDefinitions[exportFormat];

      }
      return reportFile;
    }

    /// <summary>
    /// Only Excel sets options, forcing the Excel 97-2003 save type; other formats leave in place
    /// any ExcelOptions that an earlier Excel export set on the shared writer.
    /// </summary>
    private void SetFileOptions(WriterFormat fileFormat) {
      if (fileFormat == WriterFormat.Excel) {
        _reportWriter.ExcelOptions = new ExcelOptions();
        _reportWriter.ExcelOptions.ExcelSaveType = ExcelVersion.Excel97to2003;
      }
    }

    private void ReportWriter_ReportErrorOccurred(object sender, ReportErrorOccurredEventArgs e) {
      reportsUtil.Logger(string.Format("{0} - Exception:{1} ErrorCode:{2} Detail:{3}", LOGPREAMBLE, e.Exception, e.ErrorCode, e.ErrorDetail), false, false, true);
    }

    /// <summary>
    /// Mutates filterValues: HandleReportInstance may add CustomerNumber and ReportInstanceUid, and
    /// the loop below may add report parameters. The parameter list is read from reportObj.Rdl, not
    /// from the ListReportRdl selected by rdlId.
    /// </summary>
    private List<ReportParameter> GetReportParameters(ListReport reportObj, NameValueCollection filterValues) {

      HandleReportInstance(reportObj, filterValues);
      XmlDocument reportDefinition = new XmlDocument();
      reportDefinition.LoadXml(reportObj.Rdl);

      // Get parameters from report definition
      string nodePath = "//*[local-name()='ReportParameters']/*[local-name()='ReportParameter']";

      // local-name() matches the elements regardless of the RDL namespace.
      XmlNodeList parameterNodes = reportDefinition.SelectNodes(nodePath);

      foreach (XmlElement itemparam in parameterNodes) {

        // Get Nullable and Allow blank attributes
        bool.TryParse(itemparam.SelectSingleNode("*[local-name()='Nullable']")?.InnerText, out bool isNullable);
        // A missing Nullable or AllowBlank element, or text that is not a boolean, leaves the flag
        // false.
        bool.TryParse(itemparam.SelectSingleNode("*[local-name()='AllowBlank']")?.InnerText, out bool allowBlank);

        // Get parameter name from attribute
        string parameterName = itemparam.Attributes["Name"].Value;

        // An empty or missing value becomes null if Nullable, else empty if AllowBlank, else stays
        // as it was. The indexer adds any key that is absent from filterValues.
        if (string.IsNullOrEmpty(filterValues[parameterName])) {
          if (isNullable) {
            filterValues[parameterName] = null;
          } else if (allowBlank) {
            filterValues[parameterName] = string.Empty;
          }
        }
      }

      var parameterList = new List<ReportParameter>();
      // Enumerating a NameValueCollection yields its keys, and each key becomes one parameter with
      // at most one value. For example, Region set to East gives a one-item list holding East with
      // Nullable false, while a null or empty value gives Values null with Nullable true.
      foreach (var key in filterValues) {
        var parameter = new ReportParameter() {
          Name = key.ToString(),
          Values = string.IsNullOrEmpty(filterValues[key.ToString()]) ? null : new List<string>() { filterValues[key.ToString()] },
          Nullable = string.IsNullOrEmpty(filterValues[key.ToString()])
        };
        parameterList.Add(parameter);
      }
      return parameterList;
    }

    /// <summary>
    /// Same mapping as the final loop of the other overload, without the RDL defaults or the
    /// instance keys.
    /// </summary>
    private List<ReportParameter> GetReportParameters(NameValueCollection filterValues) {
      var parameterList = new List<ReportParameter>();
      foreach (var key in filterValues) {
        var parameter = new ReportParameter() {
          Name = key.ToString(),
          Values = string.IsNullOrEmpty(filterValues[key.ToString()]) ? null : new List<string>() { filterValues[key.ToString()] },
          Nullable = string.IsNullOrEmpty(filterValues[key.ToString()])
        };
        parameterList.Add(parameter);
      }

      return parameterList;
    }

    /// <summary>
    /// Returns null when the record is missing or its definition is empty. Every data source's
    /// connection string is replaced, so with server SQL01 and catalog Prm each one becomes "Data
    /// Source=SQL01;Initial Catalog=Prm;Integrated Security=true", which connects with the
    /// process's Windows identity.
    /// </summary>
    private MemoryStream GetReportReportDefinition(ObjectContext context, Guid rdlId) {
      var rdl = new ListReportRdlFactory(context).FindObject(rdlId);
      if (rdl != null && !string.IsNullOrEmpty(rdl.ReportDefinition)) {
        MemoryStream ms = new MemoryStream();
        MemoryStream rdlMemory = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(rdl.ReportDefinition.ToString()));

        BoldReports.RDL.DOM.ReportSerializer rdlSerializer = new BoldReports.RDL.DOM.ReportSerializer();
        BoldReports.RDL.DOM.ReportDefinition reportDef = rdlSerializer.GetReportDefinition(rdlMemory);

        string sourceString = "Data Source=" + _server + ";Initial Catalog=" + _catalog + ";Integrated Security=true";
        foreach (var ds in reportDef.DataSources) {
          ds.ConnectionProperties.ConnectString = sourceString;
        }

        rdlSerializer.SaveReportDefinition(ms, reportDef);
        // Rewinds the stream so the writer reads the saved definition from the start.
        ms.Position = 0;
        return ms;
      }
      return null;
    }

    /// <summary>
    /// The null checks make repeated calls harmless; each table maps the same four formats.
    /// </summary>
    private void BuildFormatLookUp() {
      if (formatDefinitions == null) {
        formatDefinitions = new Dictionary<ReportExportFormat, WriterFormat>();
        formatDefinitions.Add(ReportExportFormat.PDF, WriterFormat.PDF);
        formatDefinitions.Add(ReportExportFormat.WORD, WriterFormat.Word);
        formatDefinitions.Add(ReportExportFormat.EXCEL, WriterFormat.Excel);
        formatDefinitions.Add(ReportExportFormat.CSV, WriterFormat.CSV);
      }

      if (fileTypeDefinitions == null) {
        fileTypeDefinitions = new Dictionary<ReportExportFormat, string>();
        fileTypeDefinitions.Add(ReportExportFormat.PDF, PDF_Format);
        fileTypeDefinitions.Add(ReportExportFormat.WORD, WORD_Format);
        fileTypeDefinitions.Add(ReportExportFormat.EXCEL, EXCEL_Format);
        fileTypeDefinitions.Add(ReportExportFormat.CSV, CSV_Format);

      }
    }

    private ListReportRdl GetRdl(ObjectContext context, Guid rdlId) {
      ListReportRdl rdlObj = new ListReportRdlFactory(context).FindObject(rdlId);
      return rdlObj;
    }

    /// <summary>
    /// Registers the string value of the product parameter keyed by SystemGuid.BoldReportsToken
    /// with the Bold licensing provider. If that parameter is not found, nothing is registered.
    /// </summary>
    private void RegisterLicense() {
      var productParameterFactory = new ListProductParameterFactory(_context);
      var prodParm = productParameterFactory.FindObject(SystemGuid.BoldReportsToken);
      if (prodParm != null) {

        Bold.Licensing.BoldLicenseProvider.RegisterLicense(prodParm.StringValue, false, "https://websiteapiv2.boldbi.com/");
      }
    }

    /// <summary>
    /// Matches the name case-insensitively through ToLower, and an unrecognised name such as "xlsx"
    /// falls back to PDF. A null or empty name skips the export and returns an empty
    /// ReportFileDetail rather than null.
    /// </summary>
    public ReportFileDetail Export(Guid reportId, Guid rdlId, NameValueCollection filterValues, string exportFormat) {
      ReportFileDetail reportFile = new ReportFileDetail();
      ReportExportFormat format = ReportExportFormat.PDF;
      if (!string.IsNullOrEmpty(exportFormat)) {
        switch (exportFormat.ToLower()) {
          case CSV_Format:
            format = ReportExportFormat.CSV;
            break;
          case EXCEL_Format:
            format = ReportExportFormat.EXCEL;
            break;
          case PDF_Format:
            format = ReportExportFormat.PDF;
            break;
          case WORD_Format:
            format = ReportExportFormat.WORD;
            break;
          default:
            break;
        }
        reportFile = Export(reportId, rdlId, filterValues, format);
      }
      return reportFile;
    }
  }
}
