/*
 * Builds and runs one T-SQL INSERT…SELECT that fills BatchProcessDetail with the patients matching
 * a patient-marketing filter held in an XML document of Control elements. Create reads the global
 * email opt-in product parameter and passes it to CreateQuery. CreateQuery builds an optional
 * person subquery (demographics, insurance, appointment window and contact-channel checks) and an
 * optional visit subquery (provider, dates, site, diagnosis, services), joined by AND. The
 * appointmentDateSpecifed field carries state between the two: GenerateWherePerson sets it and
 * GenerateVisitWhere reads it, so the person clause must be generated first.
 */
namespace cyviRix.FrameworkBO.BatchProcessHandlers.PatientMarketing
{
    using cyviRix.Framework.Util;
    using cyviRix.Prm.BusinessObject;
    using Neo.Core;
    using Neo.Database;
    using System;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Xml.Linq;
    using System.Xml.XPath;

    /// <summary>
    /// Turns filter XML into SQL text and runs it against the given ObjectContext; the visit-clause
    /// flag is an instance field, so overlapping calls on one instance share it.
    /// </summary>
    internal class BatchProcessDetailCreator : BatchProcessDetailCreatorBase
    {
        /// <summary>
        /// Set when the person clause got an appointment date range; lets GenerateVisitWhere apply
        /// the service-site filter even without visit dates or a provider.
        /// </summary>
        bool appointmentDateSpecifed = false;

        /// <summary>
        /// Cancellation is checked once, after the query text is built and before it is sent; a
        /// cancelled call returns Rows = 0 and a null Query. Otherwise Rows is the count that
        /// ExecuteNonQuery reports for the single command, passed with 600 as its third argument.
        /// </summary>
        public CreationResults Create(ObjectContext objectContext, XDocument xd, Guid batchProcessUid, Guid userUid, CancellationToken ct)
        {
            var result = new CreationResults { Rows = 0 };
            // Check for email global opt-in option enabled
            bool emailGlobalOptIn = IsEmailGlobalOptInEnabled(objectContext);
            // The opt-in flag only changes how email consent columns are tested inside
            // GeneratePersonFrom.
            var qry = CreateQuery(xd, batchProcessUid, userUid, emailGlobalOptIn);

            if (ct.IsCancellationRequested)
                return result;

            // Run the query
            var rows = objectContext.ExecuteNonQuery(new IDataStoreCommand[]
            {
                new DataStoreCommand(qry, null, 600),
            });

            return new CreationResults { Rows = rows, Query = qry };
        }

        /// <summary>
        /// Throws ArgumentNullException when the document or its root is missing. Resets the
        /// appointment flag first so a value left by an earlier call on this instance cannot widen
        /// the visit clause.
        /// </summary>
        public string CreateQuery(XDocument xd, Guid batchProcessUid, Guid userUid, bool emailGlobalOptIn)
        {
            if (xd == null || xd.Root == null)
                throw new ArgumentNullException("xd", "BatchProcess Parameters must contain valid Xml is required to create query.");

            this.appointmentDateSpecifed = false;

            // The TSQL to generate
            //INSERT [BatchProcessDetail](BatchProcessUid, Uid, Uid2, LastModifiedByUid, LastModifiedDate)
            //SELECT	'<BatchProcessUid>', PersonUid, NULL, '<UserUid>', GetUTCDate()
            //FROM	Patient
            //WHERE
            //PersonUid IN
            //(
            //...where clause here... 
            //)
            bool sendAsEmail = GetAttributeBoolValue(xd, "radioNotificationTypeEmailOnly");
            // Each radio counts as selected when its Value attribute is non-empty and not exactly
            // "false"; see GetAttributeBoolValue.
            bool sendAsSms = GetAttributeBoolValue(xd, "radioNotificationOnlyTextOnly");
            bool sendAsEmailAndSms = GetAttributeBoolValue(xd, "radioNotificationTypeAll");

            // Order matters: GenerateWherePerson may set appointmentDateSpecifed, which
            // GenerateWhereVisit reads.
            var personWhereClause = this.GenerateWherePerson(xd);
            var visitWhereClause = this.GenerateWhereVisit(xd);

            var qryBuilder = new StringBuilder();
            qryBuilder.AppendLine("INSERT [BatchProcessDetail](BatchProcessUid, Uid, Uid2, LastModifiedByUid, LastModifiedDate)");

            // The Guids are formatted straight into the SELECT list, so every inserted row gets
            // the same batch and user ids, Uid2 NULL and the server's UTC time.
            qryBuilder.AppendFormat("SELECT '{0}', PersonUid, NULL, '{1}', GetUTCDate()", batchProcessUid, userUid).AppendLine();
            qryBuilder.AppendLine("FROM Patient");

            // With both clauses empty, no WHERE is written and every Patient row is inserted.
            if (personWhereClause.Length > 0)
            {
                qryBuilder.AppendLine("WHERE");
                qryBuilder.AppendLine("PersonUid IN ");
                qryBuilder.AppendLine("(");
                qryBuilder.AppendLine("SELECT per.[PersonUid]");
                // Email is wanted for the email-only or all-types radio, SMS for text-only or
                // all-types; both true yields the combined channel filter.
                qryBuilder.AppendLine(this.GeneratePersonFrom(sendAsEmail || sendAsEmailAndSms, sendAsSms || sendAsEmailAndSms, emailGlobalOptIn));
                qryBuilder.AppendFormat("WHERE\r\n{0}\r\n", personWhereClause);
                qryBuilder.AppendLine(")");
            }

            // The visit subquery is attached with AND when the person subquery already opened the
            // WHERE, otherwise it opens its own.
            if (visitWhereClause.Length > 0)
            {
                if (personWhereClause.Length > 0)
                    qryBuilder.AppendLine("AND");
                else
                    qryBuilder.AppendLine("WHERE");

                qryBuilder.AppendLine("PersonUid IN ");
                qryBuilder.AppendLine("(");
                // The visit subquery returns Visit.PatientUid, compared with Patient.PersonUid, so
                // a patient matches when at least one visit meets every visit condition.
                qryBuilder.AppendLine("SELECT [v].[PatientUid]");
                qryBuilder.AppendLine("FROM [Visit] [v]");
                qryBuilder.AppendFormat("WHERE\r\n{0}\r\n", visitWhereClause);
                qryBuilder.AppendLine(")");
            }

            return qryBuilder.ToString();
        }

        /// <summary>
        /// Returns a FROM clause whose channel filter, when any, is appended after the join's ON
        /// condition with AND, so it becomes part of the INNER JOIN predicate rather than a
        /// separate WHERE.
        /// </summary>
        string GeneratePersonFrom(bool sendAsEmail, bool sendAsSms, bool emailGlobalOptIn)
        {
            var qryBuilder = new StringBuilder();

            qryBuilder.Append("FROM [Person] per INNER JOIN [Patient] pat ON per.PersonUid = pat.PersonUid");
            if (emailGlobalOptIn)
            {
                FilterByEmailAndPhoneNumberGlobalOptInEnabled(qryBuilder, sendAsEmail, sendAsSms);
            }
            else
            {
                FilterByEmailAndPhoneNumberGlobalOptInDisabled(qryBuilder, sendAsEmail, sendAsSms);
            }
            return qryBuilder.ToString();
        }

        /// <summary>
        /// With global opt-in on, an email counts when its address is present and its
        /// MessagingAllowed flag is NULL or 1; phones always need the flag set to 1 and a computed
        /// number. Both channels produce " AND ((phones) OR (emails))"; if neither channel is
        /// requested nothing is appended.
        /// </summary>
        private void FilterByEmailAndPhoneNumberGlobalOptInEnabled(StringBuilder query, bool sendAsEmail, bool sendAsSms)
        {
            if (sendAsEmail && sendAsSms)
            {
                query.Append(" AND (((per.phone1MessagingAllowed=1 and per.Computed_Phone1_PhoneNumber IS NOT NULL) OR (per.phone2MessagingAllowed=1 and per.Computed_Phone2_PhoneNumber IS NOT NULL) OR (per.phone3MessagingAllowed=1 and per.Computed_Phone3_PhoneNumber IS NOT NULL) OR (per.phone4MessagingAllowed=1 and per.Computed_Phone4_PhoneNumber IS NOT NULL))");
                query.Append(" OR (((per.email1MessagingAllowed IS NULL OR per.email1MessagingAllowed=1) and per.Email1 IS NOT NULL) OR ((per.email2MessagingAllowed IS NULL OR per.email2MessagingAllowed=1) and per.Email2 IS NOT NULL)))");
            }
            else if (!sendAsEmail && sendAsSms)
            {
                query.Append(" AND ((per.phone1MessagingAllowed=1 and per.Computed_Phone1_PhoneNumber IS NOT NULL) OR (per.phone2MessagingAllowed=1 and per.Computed_Phone2_PhoneNumber IS NOT NULL) OR (per.phone3MessagingAllowed=1 and per.Computed_Phone3_PhoneNumber IS NOT NULL) OR (per.phone4MessagingAllowed=1 and per.Computed_Phone4_PhoneNumber IS NOT NULL))");
            }
            else if (sendAsEmail && !sendAsSms)
            {
                query.Append(" AND (((per.email1MessagingAllowed IS NULL OR per.email1MessagingAllowed=1) and per.Email1 IS NOT NULL) OR ((per.email2MessagingAllowed IS NULL OR per.email2MessagingAllowed=1) and per.Email2 IS NOT NULL))");
            }
        }

        /// <summary>
        /// Same shape as the opt-in-enabled variant, but an email needs its MessagingAllowed flag
        /// explicitly 1; a NULL flag excludes that address. Phones are tested identically in both
        /// variants.
        /// </summary>
        private void FilterByEmailAndPhoneNumberGlobalOptInDisabled(StringBuilder query, bool sendAsEmail, bool sendAsSms)
        {
            if (sendAsEmail && sendAsSms)
            {
                query.Append(" AND (((per.phone1MessagingAllowed=1 and per.Computed_Phone1_PhoneNumber IS NOT NULL) OR (per.phone2MessagingAllowed=1 and per.Computed_Phone2_PhoneNumber IS NOT NULL) OR (per.phone3MessagingAllowed=1 and per.Computed_Phone3_PhoneNumber IS NOT NULL) OR (per.phone4MessagingAllowed=1 and per.Computed_Phone4_PhoneNumber IS NOT NULL))");
                query.Append(" OR ((per.email1MessagingAllowed=1 and per.Email1 IS NOT NULL) OR (per.email2MessagingAllowed=1 and per.Email2 IS NOT NULL)))");
            }
            else if (!sendAsEmail && sendAsSms)
            {
                query.Append(" AND ((per.phone1MessagingAllowed=1 and per.Computed_Phone1_PhoneNumber IS NOT NULL) OR (per.phone2MessagingAllowed=1 and per.Computed_Phone2_PhoneNumber IS NOT NULL) OR (per.phone3MessagingAllowed=1 and per.Computed_Phone3_PhoneNumber IS NOT NULL) OR (per.phone4MessagingAllowed=1 and per.Computed_Phone4_PhoneNumber IS NOT NULL))");
            }
            else if (sendAsEmail && !sendAsSms)
            {
                query.Append(" AND ((per.email1MessagingAllowed=1 and per.Email1 IS NOT NULL) OR (per.email2MessagingAllowed=1 and per.Email2 IS NOT NULL))");
            }
        }

        /// <summary>
        /// Throws ArgumentException when the groupPatientWith control is absent. The returned text
        /// is the body of the person subquery's WHERE, built through AppendWhere into the where
        /// builder.
        /// </summary>
        string GenerateWherePerson(XDocument xd)
        {
            var where = new StringBuilder();
            var from = new StringBuilder();

            var xe = xd.Root.XPathSelectElement("./Control[@Name='groupPatientWith']");
            if (xe == null)
                throw new ArgumentException("BatchProcess Parameters missing groupPatientWith content.");

            from.AppendLine("SELECT per.[PersonUid]");
            from.AppendLine("FROM [Person] per INNER JOIN [Patient] pat ON per.PersonUid = pat.PersonUid");

            this.GenerateFindWhere(xd, "findGender", where, "per.[GenderUid] {0}");
            this.GenerateFindWhere(xd, "findPracticeProvider", where, "pat.[ProviderUid] {0}");

            this.GenerateWhere(xd, "textPatientNameFrom", where, "per.[LastName] >= '{0}'");
            // The "zzz" suffix keeps last names that begin with the To text inside the range: with
            // To = "Smi", "Smith" compares below "Smizzz" and is kept.
            this.GenerateWhere(xd, "textPatientNameTo", where, "per.[LastName] <= '{0}zzz'");

            var ageWhere = this.GenerateAgeWhere(xd);
            if (!string.IsNullOrEmpty(ageWhere))
                this.AppendWhere(where, ageWhere);

            // These three conditions are always added, excluding inactive patients, patients with
            // a death date and those carrying the test-patient status.
            this.AppendWhere(where, "pat.[Inactive] = 0");
            this.AppendWhere(where, "per.DeathDate IS NULL");
            this.AppendWhere(where, "pat.[PersonUid] NOT IN (SELECT [PatientUid] FROM [RelPatientStatus] WHERE PatientStatusUid = '{0}')", SystemGuid.PatientStatus_TestPatient);

            this.GenerateFindWhere(xd, "findInsurancePlan", where, "pat.[PersonUid] IN (SELECT [PersonUid] FROM dbo.ViewPersonInsurance(GETUTCDATE(), NULL) WHERE [InsurancePlanUid] {0})");
            this.GenerateFindWhere(xd, "findInsurancePayer", where, "pat.[PersonUid] IN (SELECT [PersonUid] FROM dbo.ViewPersonInsurance(GETUTCDATE(), NULL) WHERE [InsuranceCarrierUid] {0})");

            xe = xd.Root.XPathSelectElement("./Control[@Name='appointmentTimespan']");
            var startDate = this.GetStartDate(xe);
            var endDate = this.GetEndDate(xe);

            // The radio defaults to true, so without it the window selects patients who had an
            // appointment in it; false selects patients with none.
            var hasBeenApptDates = this.GetCheckbox(xd, "radioHasHadAppointmentDate", true);
            // A window is only applied when both dates parse; a lone start or end date is ignored.
            // The end is exclusive because GetEndDate already moved it one day forward.
            if (startDate.HasValue && endDate.HasValue)
            {
                if (hasBeenApptDates)
                    this.AppendWhere(where, "pat.[PersonUid] IN     (SELECT DISTINCT [va].PatientUid FROM ViewAppointment [va] WHERE [va].[StartDateTime] >= '{0}' AND [va].[StartDateTime] < '{1}')", startDate, endDate);
                else
                    this.AppendWhere(where, "pat.[PersonUid] NOT IN (SELECT DISTINCT [va].PatientUid FROM ViewAppointment [va] WHERE [va].[StartDateTime] >= '{0}' AND [va].[StartDateTime] < '{1}')", startDate, endDate);
                this.appointmentDateSpecifed = true; // indicate later we want to apply ordering clinic to visit query
            }

            return where.ToString();
        }

        /// <summary>
        /// Returns the body of the visit subquery's WHERE. Both service radios default to true
        /// (IN); false turns the matching find into NOT IN, so visits without that procedure
        /// qualify.
        /// </summary>
        string GenerateWhereVisit(XDocument xd)
        {
            var where = new StringBuilder();
            var hasPerformedVisitProc = this.GetCheckbox(xd, "radioHasServicePerformed", true);
            var hasOrderedVisitProc = this.GetCheckbox(xd, "radioHasServiceOrdered", true);

            this.GenerateVisitWhere(xd, where);
            this.GeneratePatientDxWhere(xd, where);
            
            if (hasPerformedVisitProc)
                this.GenerateFindWhere(xd, "findServicePerformed", where, "[v].[VisitUid] IN (SELECT DISTINCT [vp].[VisitUid] FROM VisitProcedure vp WHERE vp.IsPerformed=1 AND vp.ProcedureUid {0})");
            else
                this.GenerateFindWhere(xd, "findServicePerformed", where, "[v].[VisitUid] NOT IN (SELECT DISTINCT [vp].[VisitUid] FROM VisitProcedure vp WHERE vp.IsPerformed=1 AND vp.ProcedureUid {0})");

            if (hasOrderedVisitProc)
                this.GenerateFindWhere(xd, "findServiceOrdered", where, "[v].[VisitUid] IN (SELECT DISTINCT [vp].[VisitUid] FROM VisitProcedure vp WHERE vp.IsPerformed=0 AND vp.ProcedureUid {0})");
            else
                this.GenerateFindWhere(xd, "findServiceOrdered", where, "[v].[VisitUid] NOT IN (SELECT DISTINCT [vp].[VisitUid] FROM VisitProcedure vp WHERE vp.IsPerformed=0 AND vp.ProcedureUid {0})");

            return where.ToString();
        }

        /// <summary>
        /// Returns null when neither age box has a value, which GenerateWherePerson treats as no
        /// age filter. Both bounds are turned into dates with GetDateFromToday using the timeType
        /// Guid parsed from the fixed constant.
        /// </summary>
        string GenerateAgeWhere(XDocument xd)
        {
            var xe = xd.Root.XPathSelectElement("./Control[@Name='textAgeFrom']");
            var beg = xe == null ? null : (string)xe.Attribute("Value");

            xe = xd.Root.XPathSelectElement("./Control[@Name='textAgeTo']");
            var end = xe == null ? null : (string)xe.Attribute("Value");

            // no values to convert to date
            if (string.IsNullOrEmpty(beg) && string.IsNullOrEmpty(end))
                return null;

            xe = xd.Root.XPathSelectElement("./Control[@Name='findTimeType']");

            Guid timeType;
            const string years = "BB862250-D3FA-49F2-B031-81D67F66F266";
            if (!Guid.TryParse(years, out timeType))
                throw new ArgumentException("The TimeTypeUid must be specified");

            var from = beg.GetDateFromToday(timeType);
            var to = end.GetDateFromToday(timeType);

            // Whichever date is later becomes the inclusive upper Birthdate bound and the earlier
            // one, moved back one year, the exclusive lower bound. Example: from later than to
            // gives Birthdate > (to minus one year) AND Birthdate <= from, the same text as when
            // the two boxes are swapped.
            if (from != null && to != null)
            {
                if (from >= to)
                {
                    to = to.Value.AddYears(-1);
                    // ToShortDateString uses the current culture, so the literal written into the
                    // SQL follows the server's date format.
                    return string.Format("[per].[Birthdate] > '{0}' AND [per].[Birthdate] <= '{1}'", to.Value.ToShortDateString(), from.Value.ToShortDateString());
                }
                else
                {
                    from = from.Value.AddYears(-1);
                    return string.Format("[per].[Birthdate] > '{0}' AND [per].[Birthdate] <= '{1}'", from.Value.ToShortDateString(), to.Value.ToShortDateString());
                }
            }
            else if (to != null)
            {
                to = to.Value.AddYears(-1);
                return string.Format("[per].[Birthdate] > '{0}'", to.Value.ToShortDateString());
            }
            else if (from != null)
                return string.Format("[per].[Birthdate] <= '{0}'", from.Value.ToShortDateString());

            return null;
        }

        /// <summary>
        /// Appends visit conditions: provider, visit date window, then service site. The provider
        /// column is RenderingProviderUid when radioRendering is true (default false), otherwise
        /// ProviderUid.
        /// </summary>
        void GenerateVisitWhere(XDocument xd, StringBuilder where)
        {
            var xeDate = xd.Root.XPathSelectElement("./Control[@Name='visitTimespan']");
            var startDate = this.GetStartDate(xeDate);
            var endDate = this.GetEndDate(xeDate);

            var xeProvider = xd.Root.XPathSelectElement("./Control[@Name='findProvider']");
            var providerUid = xeProvider == null ? null : (string)xeProvider.Attribute("Guid");

            var isRendering = this.GetCheckbox(xd, "radioRendering", false);
            if (!string.IsNullOrEmpty(providerUid))
                this.AppendWhere(where, isRendering ? "[v].[RenderingProviderUid] {0}" : "[v].[ProviderUid] {0}",
                    this.GenerateFindWhere(providerUid));

            var hasBeenVisitDates = this.GetCheckbox(xd, "radioHasHadVisitDate", true);
            // As with appointments, the date window needs both dates; radioHasHadVisitDate
            // (default true) picks IN or NOT IN.
            if (startDate.HasValue && endDate.HasValue)
            {
                if (hasBeenVisitDates)
                    this.AppendWhere(where, "[v].[VisitUid] IN     (SELECT DISTINCT [v].VisitUid  FROM Visit [v] WHERE [v].[VisitDate] >= '{0}' AND [v].[VisitDate] < '{1}')", startDate, endDate);
                else
                    this.AppendWhere(where, "[v].[VisitUid] NOT IN (SELECT DISTINCT [v].VisitUid  FROM Visit [v] WHERE [v].[VisitDate] >= '{0}' AND [v].[VisitDate] < '{1}')", startDate, endDate);
            }

            // don't search for Clinic if no visit date range, provider or appointment date range is specified
            if (startDate == null && endDate == null && string.IsNullOrEmpty(providerUid) && appointmentDateSpecifed == false)
                return;

            var xeSite = xd.Root.XPathSelectElement("./Control[@Name='findServiceSite']");
            var siteUid = xeSite == null ? null : (string)xeSite.Attribute("Guid");

            if (!string.IsNullOrEmpty(siteUid))
                this.AppendWhere(where, "[v].[ServiceSiteUid] {0}", this.GenerateFindWhere(siteUid));
        }

        /// <summary>
        /// Returns without adding anything when the diagnosis range text is empty. Single quotes
        /// are doubled so the text stays one SQL string literal; the range is tested against both
        /// the Code and Code10 columns and either match qualifies the visit.
        /// </summary>
        void GeneratePatientDxWhere(XDocument xd, StringBuilder where)
        {
            var xe = xd.Root.XPathSelectElement("./Control[@Name='textDiagnosisRange']");
            var value = xe == null ? null : (string)xe.Attribute("Value");

            var hasDiagnosis = this.GetCheckbox(xd, "radioHasDiagnosis", true);

            if (string.IsNullOrEmpty(value))
                return;

            value = value.Replace("'", "''");

            if (hasDiagnosis)
                this.AppendWhere(where, "[v].[VisitUid] IN (SELECT DISTINCT [vd].VisitUid  FROM VisitDiagnosis [vd] WHERE (dbo.IsDiagnosisCodeInRange('{0}', vd.Code)=1 OR dbo.IsDiagnosisCodeInRange('{0}', vd.Code10)=1))", value);
            else
                this.AppendWhere(where, "[v].[VisitUid] NOT IN (SELECT DISTINCT [vd].VisitUid  FROM VisitDiagnosis [vd] WHERE (dbo.IsDiagnosisCodeInRange('{0}', vd.Code)=1 OR dbo.IsDiagnosisCodeInRange('{0}', vd.Code10)=1))", value);

        }

        /// <summary>
        /// Missing element, attribute or empty text give null; text that DateTime.TryParse rejects
        /// throws ArgumentException. A parsed value is converted with ToUniversalTime, which treats
        /// an unspecified-kind value as local time.
        /// </summary>
        DateTime? GetStartDate(XElement xe)
        {
            var startDate = xe == null ? null : (string)xe.Attribute("StartDate");

            DateTime? start = null;
            if (!string.IsNullOrEmpty(startDate))
            {
                DateTime date;
                if (!DateTime.TryParse(startDate, out date))
                    throw new ArgumentException("Invalid start date " + startDate);

                start = date;
            }
            return start.HasValue ? start.Value.ToUniversalTime() : start;
        }

        /// <summary>
        /// Parses like GetStartDate, then adds one day before converting to UTC, so callers compare
        /// with &lt; and keep the whole chosen end day: an EndDate of day D becomes midnight
        /// starting D+1.
        /// </summary>
        DateTime? GetEndDate(XElement xe)
        {
            var endDate = xe == null ? null : (string)xe.Attribute("EndDate");

            DateTime? end = null;
            if (!string.IsNullOrEmpty(endDate))
            {
                DateTime date;
                if (!DateTime.TryParse(endDate, out date))
                    throw new ArgumentException("Invalid end date " + endDate);

                end = date;
            }

            if (end != null)
            {
                var end2 = end.Value;
                // Add one day to the end date so the range covers the whole end day
                end2 = end2.AddDays(1);
                return end2.ToUniversalTime();
            }

            return end;
        }

        /// <summary>
        /// Compares case-sensitively, so only the exact text "false" (or no value) is false;
        /// "False" or "0" read as true.
        /// </summary>
        bool GetAttributeBoolValue(XDocument xd, string controlName)
        {
            var xe = xd.Root.XPathSelectElement($"./Control[@Name='{controlName}']");
            var value = xe == null ? null : (string)xe.Attribute("Value");
            return !string.IsNullOrEmpty(value) && !value.Equals("false");
        }

        /// <summary>
        /// A missing product parameter is treated as opt-in disabled.
        /// </summary>
        private bool IsEmailGlobalOptInEnabled(ObjectContext objectContext)
        {
            var factory = new ListProductParameterFactory(objectContext);
            var emailGlobalOptIn = factory.FindObject(SystemGuid.ProductParmeterPatientMarketingEmailGlobalOptIn);

            if (emailGlobalOptIn == null)
                return false;

            return emailGlobalOptIn.BoolValue;
        }

        /// <summary>
        /// Rows holds the count reported by ExecuteNonQuery and Query the SQL that was run; both
        /// keep their defaults when Create returns early on cancellation.
        /// </summary>
        public class CreationResults
        {
            public int Rows { get; set; }
            public string Query { get; set; }
        }
    }
}
