/*
 * Implements a batch process handler that selects patients from filter settings and then exports
 * one document per selected patient. GenerateBatchProcessDetail reads the Parameters XML, which
 * holds Control elements keyed by Name and carrying Guid, Value or date attributes. It turns each
 * filled control into an AND-joined SQL condition and inserts one BatchProcessDetail row per
 * matching PersonUid. GenerateDetailInfo later runs for each detail, using the detail Uid as the
 * patient and the chosen formatting model to produce either a CCDA document or a base64 PDF. The
 * protected helpers all append to one shared where builder through AppendWhere.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;
using Framework.Activation;
using ApplicationServer.Interfaces;
using FrameworkBO.Util.Cat1Config;
using cyviRix.Framework;
using cyviRix.Framework.Context;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Database;
using cyviRix.FrameworkBO.Interfaces;

namespace FrameworkBO.BatchProcessHandlers
{
  /// <summary>
  /// Of the interface members, only detail generation, per-detail export, the summary and the
  /// status change do work here; the completion and delete hooks are empty.
  /// </summary>
  public class GenerateCCDA : IGenerateBatchProcessDetailHandlers
  {
    /// <summary>
    /// Creates a generic summary document for the batch process
    /// </summary>
    /// <param name="batchProcess">The batch process</param>
    public void GenerateSummaryInfo(BatchProcess batchProcess)
    {
      // get the view to populate some fields
      var vbp = batchProcess.Context.GetObjectFromTable<ViewBatchProcess>(batchProcess.BatchProcessUid, ObjectContext.LoadRules.Minimal);

      var summaryXml = new XDocument();
      var summaryElement = new XElement("summary");
      summaryXml.Add(summaryElement);

      summaryElement.SetAttributeValue("Status", vbp.Status);
      summaryElement.SetAttributeValue("RunMode", vbp.RunMode);
      // The *Null totals can be null, and XElement.SetAttributeValue with a null value removes the
      // attribute, so a missing total produces no attribute rather than an empty one.
      summaryElement.SetAttributeValue("TotalGeneratedItems", vbp.TotalGeneratedItemsNull);
      summaryElement.SetAttributeValue("TotalCompletedItems", vbp.TotalCompletedItemsNull);
      summaryElement.SetAttributeValue("TotalErrors", vbp.TotalErrorItemsNull);
      summaryElement.SetAttributeValue("TotalDetailItems", vbp.TotalDetailItemsNull);
      summaryElement.SetAttributeValue("CreatedDateTime", vbp.CreatedDateTime);
      summaryElement.SetAttributeValue("Name", vbp.Name);
      summaryElement.SetAttributeValue("Archive", vbp.Archive);
      summaryElement.SetAttributeValue("BatchProcessType", vbp.BatchProcessType);
      summaryElement.SetAttributeValue("BatchProcessUid", vbp.BatchProcessUid);

      // The whole parameter document's root is nested under summary, so the stored summary keeps
      // the filter choices that produced the details. Malformed Parameters text makes
      // XDocument.Parse throw here.
      if (!String.IsNullOrEmpty(batchProcess.Parameters))
      {
        // attach the Parameters XML to the summary document
        summaryElement.Add(XDocument.Parse(batchProcess.Parameters).Root);
      }

      // save off the result
      batchProcess.SummaryXml = summaryElement.ToString();
    }

    /// <summary>
    /// Creates the detail information for a particular detail item
    /// </summary>
    /// <param name="batchProcessDetail">The batch process detail</param>
    public bool GenerateDetailInfo(BatchProcessDetail batchProcessDetail)
    {
      //// parse the batch process parameters
      var xd = XDocument.Parse(batchProcessDetail.BatchProcess.Parameters);
      // select the form selection element
      var formControlElement = xd.Root.XPathSelectElement("./Control[@Name='findFormattingModel']");
      // if we found the element, get the value for it
      var guid = (formControlElement == null) ? null : (string)formControlElement.Attribute("Guid");
      // A missing findFormattingModel control and a control with no Guid attribute both end here,
      // so every detail of such a batch fails the same way.
      if (String.IsNullOrEmpty(guid))
      {
        throw new ArgumentException("The formatting model must be specified");
      }

      // lookup the form being used
      var formattingModel = batchProcessDetail.Context.GetObjectFromTable<ViewFindFormattingModelCDA>(guid, ObjectContext.LoadRules.Minimal);
      // A Guid that matches no formatting model row yields null and is reported with the Guid it
      // looked for.
      if (formattingModel == null)
      {
        throw new ArgumentException("The formatting model could not be found " + guid);
      }

      // CDA-section models go through the Cat1 creator and yield XML; any other model is rendered
      // to PDF by the template interpreter.
      if (formattingModel.IsCDASection)
      {
        // PatientUid takes the detail Uid because GenerateBatchProcessDetail inserts each selected
        // PersonUid into the Uid column. VisitUid is empty, so the document is not tied to a
        // single visit.
        var args = new Cat1DocumentCreationArguments(SystemGuid.ListRuleMeasureCcdaCcdDocumentTypeUid, "Export for " + batchProcessDetail.BatchProcess.Name, true, true)
        {
          CdaSectionUid = formattingModel.PKUid,
          PatientUid = batchProcessDetail.Uid,
          VisitUid = Guid.Empty,
        };

        //// generate the CDA document
        const string CAT1_NONTEXTUAL_DOCUMENT = "PQRSUtil.Cat1.Cat1DocumentCreator, PQRSUtil";
        // The creator is obtained through TypeResolver from the assembly-qualified type name at
        // run time; the cast throws if the resolved object does not implement
        // ICat1DocumentCreator.
        var cat1Instance = (ICat1DocumentCreator)TypeResolver.CreateInstance(CAT1_NONTEXTUAL_DOCUMENT);
        var doc = cat1Instance.GenerateCat1Document(batchProcessDetail.Context, args, String.Empty);
        // Generator errors are recorded on the detail rather than thrown, and DetailXml is left
        // unset in that case.
        if (!String.IsNullOrEmpty(doc.Errors))
        {
          batchProcessDetail.Error = doc.Errors;
        }
        else
        {
          batchProcessDetail.DetailXml = doc.Document;
        }
      }
      else
      {
        var formattingModelHandler = new ServerTemplateInterpreter();

        // The interpreter takes a DBContext built from the current data store's server and
        // database names, not the object context itself.
        var dbContext = new DBContext(batchProcessDetail.Context.DbDataStore.DatabaseServer, batchProcessDetail.Context.DbDataStore.Database);
        var reportString = formattingModelHandler.IntreptToPDF(dbContext, batchProcessDetail.Uid, formattingModel.PKUid);

        // The PDF bytes are base64-encoded before wrapping, and base64 text never contains "]]>",
        // so the CDATA section cannot close early. For example, the bytes {1,2,3} are stored as
        // <pdf><![CDATA[AQID]]></pdf>.
        batchProcessDetail.DetailXml = String.Format("<pdf><![CDATA[{0}]]></pdf>", Convert.ToBase64String(reportString));
      }


      // True is returned on every path that does not throw, including the case where doc.Errors
      // was recorded.
      return true;
    }

    /// <summary>
    /// Creates all of the batch process detail records based on the specified batch process. This
    /// includes creating all of the individual detail records in the system
    /// </summary>
    /// <param name="batchProcess">The batch process</param>
    /// <param name="userUid">The currently logged in user uid</param>
    /// <param name="ct">The cancellation token</param>
    public void GenerateBatchProcessDetail(BatchProcess batchProcess, Guid userUid, System.Threading.CancellationToken ct)
    {
      // parse the actual parameters out
      var xd = String.IsNullOrEmpty(batchProcess.Parameters) ? new XDocument() : XDocument.Parse(batchProcess.Parameters);

      // sqlCommand holds the base patient query and whereClause collects the filters. AppendWhere
      // joins them with AND, so a patient must pass every filter that is set.
      var sqlCommand = new StringBuilder();
      var whereClause = new StringBuilder();

      sqlCommand.AppendLine("SELECT per.[PersonUid]");
      sqlCommand.AppendLine("FROM [Person] per INNER JOIN [Patient] pat ON per.PersonUid = pat.PersonUid");

      // A condition is added only when the control has a Guid. A ';'-separated Guid list becomes
      // an IN list, and a single Guid becomes an equality test.
      this.GenerateFindWhere(xd, "findGender", whereClause, "per.[GenderUid] {0}");
      this.GenerateFindWhere(xd, "findPrimaryProvider", whereClause, "pat.[ProviderUid] {0}");

      //// Patient Name range filter
      var controlElement = xd.Root.XPathSelectElement("./Control[@Name='textPatientNameFrom']");
      var stringValue = (controlElement == null) ? null : (string)controlElement.Attribute("Value");
      if (!String.IsNullOrEmpty(stringValue))
      {
        // Single quotes are doubled before the name goes into the SQL literal. The From and To
        // names give an inclusive LastName range, and either end may be set alone.
        this.AppendWhere(whereClause, "per.[LastName] >= '{0}'", stringValue.Replace("'", "''"));
      }

      controlElement = xd.Root.XPathSelectElement("./Control[@Name='textPatientNameTo']");
      stringValue = (controlElement == null) ? null : (string)controlElement.Attribute("Value");
      if (!String.IsNullOrEmpty(stringValue))
      {
        this.AppendWhere(whereClause, "per.[LastName] <= '{0}'", stringValue.Replace("'", "''"));
      }
      //// End Patient Name Range filter

      //// Age range filter
      var generatedWhere = this.GenerateAgeWhere(xd);
      if (!String.IsNullOrEmpty(generatedWhere))
      {
        // The age clause is passed with no values, so AppendWhere appends it as it is, without
        // format processing.
        this.AppendWhere(whereClause, generatedWhere);
      }
      //// End Age range filter

      //// Include Inactive
      if (!this.GetCheckbox(xd, "checkIncludeInactivePatients", false))
      {
        // Each Include checkbox defaults to false when absent. By default, inactive, deceased and
        // test patients are therefore excluded, and only an explicit true drops the exclusion.
        this.AppendWhere(whereClause, "pat.[Inactive] = 0");
      }
      //// Inactive End

      //// Include Deceased
      if (!this.GetCheckbox(xd, "checkIncludeDeceasedPatients", false))
      {
        this.AppendWhere(whereClause, "per.DeathDate IS NULL");
      }
      //// Deceased End

      //// Include Test
      if (!this.GetCheckbox(xd, "checkIncludeTestPatients", false))
      {
        // Test patients are removed through a NOT IN subquery on their RelPatientStatus rows for
        // the test-patient status.
        this.AppendWhere(whereClause, "pat.[PersonUid] NOT IN (SELECT [PatientUid] FROM [RelPatientStatus] WHERE PatientStatusUid = '{0}')", SystemGuid.PatientStatus_TestPatient);
      }
      //// Test End

      this.GenerateFindWhere(xd, "findInsurancePlan", whereClause, "pat.[PersonUid] IN (SELECT [PersonUid] FROM dbo.ViewPersonInsurance(GETUTCDATE(), NULL) WHERE [InsurancePlanUid] {0})");
      // Both insurance filters judge coverage as of the current UTC time through
      // dbo.ViewPersonInsurance(GETUTCDATE(), NULL).
      this.GenerateFindWhere(xd, "findInsurancePayer", whereClause, "pat.[PersonUid] IN (SELECT [PersonUid] FROM dbo.ViewPersonInsurance(GETUTCDATE(), NULL) WHERE [InsuranceCarrierUid] {0})");

      //// Visit Filters
      this.GenerateVisitWhere(xd, whereClause);

      // Adds the diagnosis filter only when findDiagnosis carries a Code09 or Code10 value.
      this.GeneratePatientDxWhere(xd, whereClause);

      // findSO matches procedures not yet performed (IsPerformed=0) and findSP matches performed
      // ones (IsPerformed=1), across any visit of the patient.
      this.GenerateFindWhere(xd, "findSO", whereClause, "pat.[PersonUid] IN (SELECT v.[PatientUid] FROM Visit v INNER JOIN VisitProcedure vp ON v.VisitUid = vp.VisitUid WHERE vp.IsPerformed=0 AND vp.ProcedureUid {0})");
      this.GenerateFindWhere(xd, "findSP", whereClause, "pat.[PersonUid] IN (SELECT v.[PatientUid] FROM Visit v INNER JOIN VisitProcedure vp ON v.VisitUid = vp.VisitUid WHERE vp.IsPerformed=1 AND vp.ProcedureUid {0})");

      //// End Visit Filter

      var sql = new StringBuilder();
      // All detail rows are inserted in one set-based statement. Each selected PersonUid becomes a
      // detail Uid under this batch, stamped with the user and the current UTC time.
      sql.AppendLine("INSERT [BatchProcessDetail](BatchProcessUid, Uid, LastModifiedByUid, LastModifiedDate)");
      sql.AppendFormat("SELECT '{0}', PersonUid, '{1}', GetUTCDate()", batchProcess.BatchProcessUid, userUid).AppendLine();
      sql.AppendLine("FROM Patient");
      sql.AppendLine("WHERE PersonUid IN (");
      // With no filters, the subquery is only the Person/Patient join, so every patient gets a
      // detail row.
      if (whereClause.Length == 0)
      {
        sql.AppendFormat("{0}", sqlCommand);
      }
      else
      {
        // Example: with a gender filter and the inactive exclusion, the subquery reads "SELECT
        // per.[PersonUid]", then the FROM line, then "WHERE", then "per.[GenderUid]  = 'g'", then
        // "AND pat.[Inactive] = 0".
        sql.AppendFormat("{0}\r\nWHERE\r\n{1}", sqlCommand, whereClause);
      }

      sql.AppendLine(")");

      //// Query database
      if (ct.IsCancellationRequested)
      {
        // Cancellation is checked once, after the SQL is built. Returning here inserts no details,
        // and the token is not passed on to the insert itself.
        return;
      }


      batchProcess.Context.ExecuteNonQuery(new DataStoreCommand(sql.ToString(), null, 600));
    }

    /// <summary>
    /// Called after the batch process details have been generated for the batch process
    /// </summary>
    /// <param name="batchProcess">The batch process</param>
    public void CompletedDetailGeneration(BatchProcess batchProcess)
    {
    }

    /// <summary>
    /// If purging or regenerating this call will give the specific batch process type an opportunity to
    /// do additional work. This is called both on preview and live mode runs.
    /// </summary>
    /// <param name="batchProcess">The batch process</param>
    public void DeleteBatchProcessTypeSpecificData(BatchProcess batchProcess)
    {
      //// no extra work needs to be done
    }

    /// <summary>
    /// Sets the correct status for the batch process after the details have been generated (and
    /// before any error checking occurs).
    /// </summary>
    /// <param name="batchProcess">The batch process</param>
    public void SetStatusAfterDetailGeneration(BatchProcess batchProcess)
    {
      // Status becomes Completed whatever the detail counts are.
      batchProcess.Status = BatchProcessBase.Statuss.Completed;
    }

    /// <summary>
    /// Turns a Guid text into a SQL comparison fragment. For example, "a" gives " = 'a'", and "a;b"
    /// gives " IN ('a', 'b')", with quotes doubled in each item.
    /// </summary>
    protected string GenerateFindWhere(string s)
    {
      var options = s.Split(';');
      // An empty input also splits into one empty item and gives " = ''", but callers pass only
      // non-empty text.
      if (options.Length == 1)
      {
        return String.Format(" = '{0}'", options[0].Replace("'", "''"));
      }

      var sb = new StringBuilder();
      foreach (var o in options)
      {
        if (sb.Length > 0)
        {
          sb.Append(", ");
        }

        sb.AppendFormat("'{0}'", o.Replace("'", "''"));
      }

      return String.Format(" IN ({0})", sb.ToString());
    }

    /// <summary>
    /// The condition must contain a {0} placeholder, which receives the " = ..." or " IN (...)"
    /// fragment from the string overload.
    /// </summary>
    protected void GenerateFindWhere(XDocument xd, string controlName, StringBuilder where, string condition)
    {
      var element = xd.Root.XPathSelectElement("./Control[@Name='" + controlName + "']");
      var guid = (element == null) ? null : (string)element.Attribute("Guid");
      if (!String.IsNullOrEmpty(guid))
      {
        this.AppendWhere(where, condition, this.GenerateFindWhere(guid));
      }
    }

    /// <summary>
    /// Returns null when neither age text is set; otherwise it returns a Birthdate condition. It
    /// throws when an age is given without a parsable findTimeType Guid.
    /// </summary>
    protected string GenerateAgeWhere(XDocument xd)
    {
      // date text fields
      var element = xd.Root.XPathSelectElement("./Control[@Name='textAgeFrom']");
      var fromText = (element == null) ? null : (string)element.Attribute("Value");

      element = xd.Root.XPathSelectElement("./Control[@Name='textAgeTo']");
      var toText = (element == null) ? null : (string)element.Attribute("Value");

      if (String.IsNullOrEmpty(fromText) && String.IsNullOrEmpty(toText))
      {
        return null;
      }

      element = xd.Root.XPathSelectElement("./Control[@Name='findTimeType']");
      var guid = (element == null) ? null : (string)element.Attribute("Guid");

      Guid timeTypeUid;
      if (!Guid.TryParse(guid, out timeTypeUid))
      {
        throw new ArgumentException("The TimeTypeUid must be specified");
      }

      // Either conversion may yield no date. In that case only the other bound is used, and null
      // is returned when neither converts.
      var fromDate = PrmDateTimeUtil.GetDateFromToday(fromText, timeTypeUid);
      var toDate = PrmDateTimeUtil.GetDateFromToday(toText, timeTypeUid);
      if (fromDate.HasValue && toDate.HasValue)
      {
        // The date from the To age is the inclusive lower Birthdate bound, and the date from the
        // From age is the exclusive upper bound.
        return String.Format("[per].[Birthdate] >= '{0}' AND [per].[Birthdate] < '{1}'", toDate.Value.ToShortDateString(), fromDate.Value.ToShortDateString());
      }

      if (fromDate.HasValue)
      {
        return String.Format("[per].[Birthdate] < '{0}'", fromDate.Value.ToShortDateString());
      }

      if (toDate.HasValue)
      {
        return String.Format("[per].[Birthdate] >= '{0}'", toDate.Value.ToShortDateString());
      }

      return null;
    }

    /// <summary>
    /// Gathers the visit date span, provider and service site filters into one Visit subquery, so
    /// all of them must match on the same visit. Nothing is added when none is set.
    /// </summary>
    protected void GenerateVisitWhere(XDocument xd, StringBuilder where)
    {
      DateTime? firstDate = null;
      DateTime? lastDate = null;
      var element = xd.Root.XPathSelectElement("./Control[@Name='visitTimespan']");
      var firstText = (element == null) ? null : (string)element.Attribute("StartDate");
      var lastText = (element == null) ? null : (string)element.Attribute("EndDate");
      if (!String.IsNullOrEmpty(firstText))
      {
        DateTime temp;
        // Date text that DateTime.TryParse rejects aborts the whole detail generation with an
        // ArgumentException.
        if (!DateTime.TryParse(firstText, out temp))
        {
          throw new ArgumentException("Invalid start date " + firstText);
        }

        firstDate = temp;
      }

      if (!String.IsNullOrEmpty(lastText))
      {
        DateTime temp;
        if (!DateTime.TryParse(lastText, out temp))
        {
          throw new ArgumentException("Invalid end date " + lastText);
        }

        lastDate = temp;
      }

      element = xd.Root.XPathSelectElement("./Control[@Name='findProvider']");
      var providerUid = (element == null) ? null : (string)element.Attribute("Guid");
      // radioRendering is read as a checkbox: true filters on RenderingProviderUid, and absent or
      // false filters on ProviderUid.
      var useRenderingProvider = this.GetCheckbox(xd, "radioRendering", false);

      // get the facility UIDs
      element = xd.Root.XPathSelectElement("./Control[@Name='findServiceSite']");
      var facilityUids = (element == null) ? null : (string)element.Attribute("Guid");
      // if we aren't filtering on visits then return
      if (!firstDate.HasValue && !lastDate.HasValue && String.IsNullOrEmpty(providerUid) && String.IsNullOrEmpty(facilityUids))
      {
        return;
      }

      // create the overall visit where clause
      var visitWhere = new StringBuilder();

      // add the provider conditions
      if (!String.IsNullOrEmpty(providerUid))
      {
        this.AppendWhere(visitWhere, useRenderingProvider ? "RenderingProviderUid {0}" : "ProviderUid {0}", this.GenerateFindWhere(providerUid));
      }

      // add the timespan conditions
      if (firstDate.HasValue)
      {
        // Both VisitDate bounds are inclusive. The nullable date is formatted through its default
        // string form inside the quotes.
        this.AppendWhere(visitWhere, "VisitDate >= '{0}'", firstDate);
      }

      if (lastDate.HasValue)
      {
        this.AppendWhere(visitWhere, "VisitDate <= '{0}'", lastDate);
      }

      if (!String.IsNullOrEmpty(facilityUids))
      {
        this.AppendWhere(visitWhere, "ServiceSiteUid {0}", this.GenerateFindWhere(facilityUids));
      }

      // add the where condition for the patients referenced in this visit
      this.AppendWhere(where, "pat.[PersonUid] IN (SELECT [PatientUid] FROM Visit WHERE {0})", visitWhere);
    }

    protected void GeneratePatientDxWhere(XDocument xd, StringBuilder where)
    {
      // get the diagnosis codes
      var element = xd.Root.XPathSelectElement("./Control[@Name='findDiagnosis']");
      var icd9 = (element == null) ? null : (string)element.Attribute("Code09");
      var icd10 = (element == null) ? null : (string)element.Attribute("Code10");

      // if there are no diagnosis codes to search on, just return
      if (String.IsNullOrEmpty(icd9) && String.IsNullOrEmpty(icd10))
      {
        return;
      }

      // When both codes are given, a visit diagnosis matching either one qualifies (OR); it does
      // not need to match both.
      if (!String.IsNullOrEmpty(icd9) && !String.IsNullOrEmpty(icd10))
      {
        this.AppendWhere(where, "pat.[PersonUid] IN (SELECT v.[PatientUid] FROM Visit v INNER JOIN VisitDiagnosis vd ON v.VisitUid = vd.VisitUid WHERE vd.Code = '{0}' OR vd.Code10 = '{1}')", icd9.Replace("'", "''"), icd10.Replace("'", "''"));
      }
      else if (!String.IsNullOrEmpty(icd9))
      {
        this.AppendWhere(where, "pat.[PersonUid] IN (SELECT v.[PatientUid] FROM Visit v INNER JOIN VisitDiagnosis vd ON v.VisitUid = vd.VisitUid WHERE vd.Code = '{0}')", icd9.Replace("'", "''"));
      }
      else
      {
        this.AppendWhere(where, "pat.[PersonUid] IN (SELECT v.[PatientUid] FROM Visit v INNER JOIN VisitDiagnosis vd ON v.VisitUid = vd.VisitUid WHERE vd.Code10 = '{0}')", icd10.Replace("'", "''"));
      }
    }

    /// <summary>
    /// Returns defaultValue when the control or its Value is missing or empty. bool.TryParse
    /// accepts "true" or "false" in any letter case, and any other non-empty text throws.
    /// </summary>
    protected bool GetCheckbox(XDocument xd, string controlName, bool defaultValue)
    {
      var element = xd.Root.XPathSelectElement("./Control[@Name='" + controlName + "']");
      var stringValue = (element == null) ? null : (string)element.Attribute("Value");
      if (String.IsNullOrEmpty(stringValue))
      {
        return defaultValue;
      }

      // the value should be a valid boolean
      bool value;
      if (!bool.TryParse(stringValue, out value))
      {
        throw new ArgumentException("Could not read the value for " + controlName + " it was " + stringValue);
      }

      return value;
    }

    /// <summary>
    /// Example: on an empty builder, AppendWhere(w, "a = '{0}'", 5) writes "a = '5'". A later call
    /// with "b = 1" then adds "AND b = 1" on its own line. With no values the condition is appended
    /// literally, so braces in it are not treated as placeholders.
    /// </summary>
    protected void AppendWhere(StringBuilder where, string condition, params object[] values)
    {
      if (where.Length > 0)
      {
        where.Append("AND ");
      }

      if (values == null || values.Length == 0)
      {
        where.AppendLine(condition);
      }
      else
      {
        where.AppendFormat(condition, values).AppendLine();
      }
    }
  }
}
