/*
 * Exports a list report to an Excel workbook through COM automation. Start opens an optional
 * template file or a new workbook and gets a DataSet, either from the caller or from GetData,
 * which runs the report's stored procedure with the request parameters. AddDataToWorksheets then
 * writes one sheet per table, using WriteWorksheet and falling back to WriteWorkSheetRow. A
 * protected Parameters sheet records the parameters, the timing and the procedure name. For a
 * scheduled job the workbook is saved to a temp file and returned as bytes; otherwise Excel is
 * left open for the user.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Office.Interop.Excel;
using Range = Microsoft.Office.Interop.Excel.Range;
using System.Runtime.InteropServices;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Util;
using cyviRix.Framework.Reporting;
using Neo.Core;

namespace cyviRix.FrameworkBO
{
    public class ExcelReport : IDisposable
    {
        /// <summary>
        /// Shared class logger; most debug and error output is guarded by its level checks.
        /// </summary>
        protected static readonly log4net.ILog logger = Logging.MyClassLogger;
        /// <summary>
        /// Stored by Initialize.
        /// </summary>
        protected IReportDefinitionProvider reportDefinitionProvider = null;

        /// <summary>
        /// Context used by GetData for the timeout lookup and the data store, so it must be set
        /// through the constructor or Initialize before Start is called without a DataSet.
        /// </summary>
        protected ObjectContext parentContext;
        public void Initialize(ObjectContext context, IReportDefinitionProvider reportDefinitionProvider)
        {
            parentContext = context;
            this.reportDefinitionProvider = reportDefinitionProvider;
        }

        public void Initialize(ObjectContext context)
        {
            Initialize(context, null);
        }

        public ExcelReport()
        {
        }

        public ExcelReport(ObjectContext context)
        {
            parentContext = context;
        }

        /// <summary>
        /// Returns the saved workbook bytes when job is true, and null in interactive mode or when
        /// Excel cannot be started interactively. A supplied pDataSet skips GetData and the
        /// database call.
        /// </summary>
        public byte[] Start(Form parent, ListReport report, NameValueCollection parameters, IActiveReportHandler activeReportHandler = null, bool job = false, DataSet pDataSet = null)
        {

            string ExcelFile = string.Empty;
            // ExcelFile is removed from the collection so it is not sent to the stored procedure
            // or listed on the Parameters sheet.
            if (parameters["ExcelFile"] != null)
            {
                ExcelFile = parameters["ExcelFile"];
                parameters.Remove("ExcelFile");
            }

            Microsoft.Office.Interop.Excel.Application excel = null;
            Microsoft.Office.Interop.Excel.Workbook workbook = null;
            try
            {
                // Creates a COM instance from a fixed class id and casts it to the Excel
                // Application interface; a failure here is recognised by message text in the catch
                // block.
                excel = (Microsoft.Office.Interop.Excel.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
                if (!string.IsNullOrEmpty(ExcelFile))
                {
                    excel.Workbooks.Open(ExcelFile,
                        Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                        Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                        Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                }
                // With no template file, or one that failed to open without throwing, a blank
                // workbook is added; otherwise the first open workbook is used.
                if (excel.Workbooks.Count == 0)
                {
                    workbook = excel.Workbooks.Add(Type.Missing);
                }
                else
                {
                    workbook = excel.Workbooks[1];
                }

                Worksheet currentWorksheet = GetSheetByName(workbook, "Sheet 1");

                if (currentWorksheet == null)
                {
                    currentWorksheet = (Worksheet)workbook.Sheets[1];

                    // Truncates names longer than 30 characters to their first 30; for example, a
                    // 35-character name keeps characters 0 to 29.
                    if (report.Name.Length > 30)
                        report.Name = report.Name.Remove(30, report.Name.Length - 30);

                    currentWorksheet.Name = report.Name;
                }
                currentWorksheet.Rows.Clear();
                int count = 1;
                // Captured before the data is fetched, so the Parameters sheet shows a span that
                // includes the query time.
                DateTime executeStart = DateTime.Now;

                // PreProcessParameters runs before GetData, so any changes it makes to the
                // collection reach the stored procedure and the Parameters sheet.
                if (activeReportHandler != null)
                {
                    activeReportHandler.Init(report.ReportUid);
                    activeReportHandler.PreProcessParameters(parameters);
                }

                if (pDataSet != null)
                {
                    count = AddDataToWorksheets(pDataSet, workbook, report);
                }
                else
                {
                    using (var dsData = GetData(report, parameters))
                    {
                        count = AddDataToWorksheets(dsData, workbook, report);
                    }
                }

                // AddDataToWorksheets returns the number of tables plus one, so Sheets[count - 1]
                // is the last data sheet; for three tables count is 4 and Parameters goes after
                // Sheets[3].
                currentWorksheet = (Worksheet)workbook.Sheets.Add(Type.Missing, (Worksheet)workbook.Sheets[count - 1], 1, Type.Missing);
                currentWorksheet.Name = "Parameters";
                currentWorksheet.Rows.Clear();

                // Three extra rows hold the start time, end time and procedure. Keys ending in Uid
                // are skipped but still counted, so for 4 parameters with one Uid key the array
                // has 7 rows, rows 0 to 2 hold parameters, rows 3 to 5 the extras, and row 6 stays
                // empty.
                object[,] currentParameters = new object[parameters.Count + 3, 2];
                int tempCount = 0;

                for (int i = 0; i < parameters.Count; i++)
                {
                    string key = parameters.GetKey(i);
                    // A null key is kept; only keys ending in Uid, in any case, are left out.
                    if (key == null || !key.EndsWith("Uid", StringComparison.OrdinalIgnoreCase))
                    {
                        currentParameters[tempCount, 0] = key;
                        currentParameters[tempCount, 1] = parameters.Get(i);
                        tempCount++;
                    }
                }

                currentParameters[tempCount, 0] = "Execution Start Time";
                currentParameters[tempCount, 1] = executeStart;
                currentParameters[tempCount + 1, 0] = "Execution End Time";
                currentParameters[tempCount + 1, 1] = DateTime.Now;
                currentParameters[tempCount + 2, 0] = "Stored Procedure";
                // Always read from the ReportRdlIndex entry, even when GetData chose a different
                // definition by ReportFormat.
                currentParameters[tempCount + 2, 1] = report.ListReportRdlReport[report.ReportRdlIndex].ReportDefinition;

                Range start = currentWorksheet.Cells[1, 1];
                // The range spans every array row, including the empty trailing rows left by
                // skipped Uid keys.
                Range end = currentWorksheet.Cells[currentParameters.GetLength(0), 2];
                Range parametersRange = currentWorksheet.Range[start, end];
                parametersRange.Value = currentParameters;

                parametersRange.EntireColumn.AutoFit();

                // Protects the Parameters sheet with a fixed password so the recorded values
                // cannot be edited in Excel.
                currentWorksheet.Protect("<worksheet-password>", Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                // Refreshes any data connections or pivot tables a template may contain, now that
                // the data sheets are filled.
                workbook.RefreshAll();
                // Activates the first sheet so the workbook opens on data rather than on
                // Parameters.
                workbook.Sheets[1].Select();

				byte[] fileData = null;
                if (job)
                {
					// Suppresses Excel prompts so the save and close below cannot block an
					// unattended job.
					excel.DisplayAlerts = false;
					// Random file name in the current directory; the file is read back after Excel
					// has quit.
					string tempRandomFile = Path.Combine(EnvironmentLib.GetCurrentDirectory(), Path.GetRandomFileName());
                    if (logger.IsDebugEnabled)
                    {
						logger.Debug($"{Environment.UserDomainName}\\{Environment.UserName} on {Environment.MachineName}");
						logger.Debug($"tempFileName {tempRandomFile}");
						logger.Debug($"Creating Scheduled Excel Report: {report.Name} to temp file: {tempRandomFile}");
                    }

					object misValue = System.Reflection.Missing.Value;
					workbook.SaveCopyAs(tempRandomFile);
					// Closes the workbook, passing the temp path as the file name; the copy on
					// disk was already written by SaveCopyAs.
					workbook.Close(Type.Missing, tempRandomFile, Type.Missing);
					workbook = null;

					// Excel is quit before the file is read, so Excel has released the saved copy.
					excel.Application.Quit();
					excel.Quit();
					excel = null;

					if (logger.IsDebugEnabled)
                    {
                        logger.Debug($"Quitting excel");
                    }

                    fileData = File.ReadAllBytes(tempRandomFile);
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug($"excel filedata size: {fileData.Length}");
                    }
                }
                else
                {
                    // Hands the open workbook to the user, and Excel stays running after this
                    // method returns.
                    excel.Visible = true;
                    excel.UserControl = true;

                    // Only interactive runs are audited here.
                    PrmLocalReportPrinter.Audit(report, parameters, "generated", "Excel");
                }

                if (activeReportHandler != null)
                {
                    activeReportHandler.Run(report.Context, parent);
                }

                if (logger.IsDebugEnabled)
                {
                    logger.Debug($"Returning FileData for report: {report.Name}");
                }

                return fileData;
            }
            catch (System.Exception ex)
            {
                if (ex.Message.StartsWith("Retrieving the COM class factory for component with CLSID"))
                {
                    if (!job)
                    {
                        MessageBox.Show(parent, "Microsoft Excel is not installed or could not be started", "Excel Automation Error", MessageBoxButtons.OK);
                        return null;
                    }
                    if (logger.IsErrorEnabled)
                        Logging.LogException(logger, $"EXCEL VERSION: {GetExcelVersion()} {$"Exception in creating Scheduled Excel Report: {report.Name}"}", ex);
                }
                else
                    if (logger.IsErrorEnabled)
                        Logging.LogException(logger, $"EXCEL VERSION: {GetExcelVersion()} {$"Exception in creating Scheduled Excel Report: {report?.Name}"}", ex);

                if (workbook != null)
                {
                    workbook = null;
                }

                if (excel != null)
                {
                    excel.Application.Quit();
                    // A second Quit may fail after the first, so its exception is ignored so that
                    // the original exception can still be rethrown.
                    try
                    {
                        excel.Quit();
                    }
                    catch (System.Exception)
                    {
                        //Ignore
                    }
                    excel = null;
                }

                throw;
            }
        }

        /// <summary>
        /// Writes the table in one bulk assignment: row 1 holds column names and each data row i
        /// goes to sheet row i + 2. For 3 rows and 2 columns the returned range is A1:B4.
        /// </summary>
        protected Microsoft.Office.Interop.Excel.Range WriteWorksheet(System.Data.DataTable table, Worksheet sheet)
        {

            sheet.Rows.Clear();

            int rowCount = table.Rows.Count;
            int columnCount = table.Columns.Count;

            object[,] dataArray = new object[rowCount + 1, columnCount];
            Microsoft.Office.Interop.Excel.Range startRange, endRange, resultRange;

            //Write headings
            for (int j = 0; j < columnCount; j++)
                dataArray[0, j] = table.Columns[j].ColumnName;

            //Write data
            DateTime parsedDate;
            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < columnCount; j++)
                {
                    // Guids are written as text because the raw value is not passed through as a
                    // cell value here.
                    if (table.Rows[i][j] is Guid)
                    {
                        dataArray[i + 1, j] = table.Rows[i][j].ToString();
                    }
                    else if (table.Rows[i][j] is System.DateTime)
                    {
                        parsedDate = (DateTime)table.Rows[i][j];
                        // Dates before 1 January 1900 fall below the range of Excel's date serial
                        // numbers, so they are written as text: midnight values as a short date,
                        // others with their time.
                        if (parsedDate < new DateTime(1900, 1, 1))
                        {
                            if (parsedDate.Date == parsedDate)
                                dataArray[i + 1, j] = parsedDate.ToShortDateString();
                            else
                                dataArray[i + 1, j] = parsedDate.ToString();
                        }
                        else
                        {
                            dataArray[i + 1, j] = table.Rows[i][j];
                        }
                    }
                    else
                    {
                        dataArray[i + 1, j] = table.Rows[i][j];
                    }
                }
            }
            startRange = sheet.Cells[1, 1];
            endRange = sheet.Cells[rowCount + 1, columnCount];
            resultRange = sheet.Range[startRange, endRange];

            resultRange.Value = dataArray;

            return resultRange;
        }

        /// <summary>
        /// Fallback writer: the header goes in as one row array, then every value is written as a
        /// string cell by cell, so numbers and dates after 1900 become text. The returned range
        /// matches WriteWorksheet's.
        /// </summary>
        protected Microsoft.Office.Interop.Excel.Range WriteWorkSheetRow(System.Data.DataTable table, Worksheet sheet)
        {
            sheet.Rows.Clear();

            int rowCount = table.Rows.Count;
            int columnCount = table.Columns.Count;

            object[] dataArray = new object[columnCount];

            Microsoft.Office.Interop.Excel.Range startRange, endRange, resultRange;

            //Write headings
            for (int j = 0; j < columnCount; j++)
                dataArray[j] = table.Columns[j].ColumnName;

            startRange = sheet.Cells[1, 1];
            endRange = sheet.Cells[1, columnCount];
            resultRange = sheet.Range[startRange, endRange];

            resultRange.Value = dataArray;

            //Write data
            DateTime parsedDate;
            for (int i = 0; i < rowCount; i++)
            {
                dataArray = new object[columnCount];
                for (int j = 0; j < columnCount; j++)
                {
                    string strValue;
                    if (table.Rows[i][j] is Guid)
                    {
                        strValue = table.Rows[i][j].ToString();
                    }
                    else if (table.Rows[i][j] is System.DateTime)
                    {
                        parsedDate = (DateTime)table.Rows[i][j];
                        if (parsedDate < new DateTime(1900, 1, 1))
                        {
                            if (parsedDate.Date == parsedDate)
                                strValue = parsedDate.ToShortDateString();
                            else
                                strValue = parsedDate.ToString();
                        }
                        else
                        {
                            strValue = table.Rows[i][j]?.ToString();
                        }
                    }
                    else
                    {
                        strValue = table.Rows[i][j]?.ToString();
                    }
                    // A cell that Excel rejects receives the exception message instead, so one bad
                    // value does not stop the sheet.
                    try
                    {
                        sheet.Cells[i + 2, j + 1] = strValue;
                    }
                    catch (Exception ex)
                    {
                        sheet.Cells[i + 2, j + 1] = ex.Message;
                    }
                }
            }
            startRange = sheet.Cells[1, 1];
            endRange = sheet.Cells[rowCount + 1, columnCount];
            resultRange = sheet.Range[startRange, endRange];
            return resultRange;
        }

        /// <summary>
        /// Reads the default value of the Excel.Application CurVer key under HKEY_CLASSES_ROOT for
        /// error logs; returns a fixed text if the key is missing or the read fails.
        /// </summary>
        protected string GetExcelVersion()
        {
            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.ClassesRoot;
            Microsoft.Win32.RegistryKey excelkey = null;

            excelkey = rk.OpenSubKey("Excel.Application\\CurVer");

            if (excelkey != null)
            {
                try
                {
                    return (string)excelkey.GetValue("".ToUpper());
                }
                catch (System.Exception ex)
                {
                    if (logger.IsErrorEnabled)
                        Logging.LogException(logger, "Error getting excel version: ", ex);
                }
            }

            return "error getting excel version";
        }

        /// <summary>
        /// Picks the report definition, reads an optional timeout override, and calls the stored
        /// procedure with arguments laid out as name, value, name, value.
        /// </summary>
        protected DataSet GetData(ListReport report, NameValueCollection parameters)
        {
            string reportFormat = parameters["ReportFormat"];

            // Without ReportFormat the ReportRdlIndex entry is used; with it, the first entry
            // whose format matches ignoring case, or null if none does.
            var reportDefintion = reportFormat == null
                ? report.ListReportRdlReport[report.ReportRdlIndex].ReportDefinition
                : report.ListReportRdlReport.FirstOrDefault(x => string.Equals(x.ReportFormat, reportFormat, StringComparison.OrdinalIgnoreCase))?.ReportDefinition;

            if (reportDefintion == null)
            {
                logger.Error(string.Format("GetData() : Stored procedure not found for report {0}", report.Name));
                throw new ApplicationException($"GetData() : Stored procedure not found for report {report.Name}");
            }

            // Default timeout of 400, replaced by the IntegerValue of an active
            // ExcelReportQueryTimeout product parameter when that value is set.
            int queryTimeout = 400;

            if (logger.IsDebugEnabled)
                logger.Debug($"GetData() for report: {report.Name} using storedprocedure {reportDefintion}");

            FetchSpecification fs = new FetchSpecification(typeof(ListProductParameter));
            fs.Qualifier = Qualifier.Format("ParameterName={0} AND Inactive={1}", "ExcelReportQueryTimeout", false);
            fs.FetchLimit = 1;

            ListProductParameter productParameter = parentContext.GetObject<ListProductParameter>(fs);
            if (productParameter != null)
            {
                if (productParameter.IntegerValueNull.HasValue)
                    queryTimeout = productParameter.IntegerValue;
            }


            var xmlDefinition = string.IsNullOrEmpty(report.ReportParameters) ? null : System.Xml.Linq.XElement.Parse(report.ReportParameters);
            var list = new System.Collections.Generic.List<object>();
            // Parameter names and order come from the child elements of the ReportParameters XML,
            // unless the product parameter's BoolValue is set to false, in which case every
            // collection key is sent in collection order.
            if (xmlDefinition != null && xmlDefinition.HasElements &&
                (productParameter == null || !productParameter.BoolValueNull.HasValue || productParameter.BoolValue))
            {
                foreach (var element in xmlDefinition.Elements())
                {
                    list.Add(element.Name.LocalName);
                    // Empty strings are sent as null; keys that are absent from the collection are
                    // also null. For XML elements From and To with From=5 and To empty, the list
                    // is From, 5, To, null.
                    if (parameters[element.Name.LocalName] != null && string.IsNullOrEmpty(parameters[element.Name.LocalName]))
                    {
                        list.Add(null);
                        continue;
                    }

                    list.Add(parameters[element.Name.LocalName]);
                }
            }
            else
            {
                // This branch also sends keys such as ReportFormat, which the XML branch would
                // drop unless listed.
                foreach (var key in parameters.Keys)
                {
                    list.Add(key);
                    if (parameters[(string)key] != null && string.IsNullOrEmpty(parameters[(string)key]))
                    {
                        list.Add(null);
                        continue;
                    }

                    list.Add(parameters[(string)key]);
                }
            }

            return parentContext.DbDataStore.FetchDataSet(reportDefintion, queryTimeout, list.ToArray());
        }

        /// <summary>
        /// Writes column names across row 1 and autofits each column as it goes.
        /// </summary>
        protected void SetColumnHeaders(System.Data.DataTable table, Worksheet sheet)
        {
            for (int i = 0; i < table.Columns.Count; i++)
            {
                sheet.Cells[1, i + 1] = table.Columns[i].ColumnName;
                sheet.Cells[1, i + 1].EntireColumn.AutoFit();
            }
        }

        /// <summary>
        /// Sheets is 1-based, hence i + 1; returns the first sheet whose name matches exactly, or
        /// null.
        /// </summary>
        protected Worksheet GetSheetByName(Workbook workbook, string name)
        {
            for (int i = 0; i < workbook.Sheets.Count; i++)
            {
                Worksheet sheet = (Worksheet)workbook.Sheets[i + 1];
                if (sheet.Name == name)
                    return sheet;
            }
            return null;
        }

        /// <summary>
        /// Writes each table to its own sheet named with the report name plus a 1-based index, and
        /// returns the table count plus one for Start to place the Parameters sheet.
        /// </summary>
        private int AddDataToWorksheets(DataSet dataSet, Microsoft.Office.Interop.Excel.Workbook workbook, ListReport report)
        {
            int count = 1;

            // An empty DataSet is an error, so Start's catch block logs it and closes Excel.
            if (dataSet.Tables.Count == 0)
            {
                if (logger.IsDebugEnabled)
                    logger.Debug($"There were no rows returned by the query");
                throw new ApplicationException("There were no rows returned by the query");
            }

            foreach (System.Data.DataTable table in dataSet.Tables)
            {
                Microsoft.Office.Interop.Excel.Worksheet currentWorksheet;
                // The first table reuses an existing sheet with its target name, or else renames
                // sheet 1; every later table gets a new sheet after the previous one.
                if (count == 1)
                {
                    currentWorksheet = GetSheetByName(workbook, report.Name + count.ToString());

                    if (currentWorksheet == null)
                    {
                        currentWorksheet = (Microsoft.Office.Interop.Excel.Worksheet)workbook.Sheets[count];
                        currentWorksheet.Name = report.Name + count.ToString();
                    }
                }
                else
                {
                    currentWorksheet = (Microsoft.Office.Interop.Excel.Worksheet)workbook.Sheets.Add(Type.Missing,
                        (Microsoft.Office.Interop.Excel.Worksheet)workbook.Sheets[count - 1], 1, Type.Missing);
                    currentWorksheet.Name = report.Name + count.ToString();
                }

                Microsoft.Office.Interop.Excel.Range range;
                try
                {
                    // The bulk write can throw on values that Excel rejects, and then the
                    // cell-by-cell writer rewrites the whole sheet.
                    range = WriteWorksheet(table, currentWorksheet);
                }
                catch (Exception)
                {
                    //Fall back to writing the values cell by cell
                    range = WriteWorkSheetRow(table, currentWorksheet);
                }

                // Adds filter buttons over the written range with header row 1, then autofits and
                // bolds the headings.
                range.AutoFilter(1, Type.Missing, Microsoft.Office.Interop.Excel.XlAutoFilterOperator.xlFilterValues, Type.Missing, true);
                range.EntireColumn.AutoFit();
                currentWorksheet.Rows[1].Font.Bold = true;

                count++;
            }
            return count;
        }

        public void Dispose()
        {
        }

    }
}
