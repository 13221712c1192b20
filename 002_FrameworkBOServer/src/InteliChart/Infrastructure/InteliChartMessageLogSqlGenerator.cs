using Ardalis.GuardClauses;
using cyviRix.FrameworkBO.InteliChart;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace FrameworkBO.Server.InteliChart.Infrastructure
{
    /// <summary>
    /// Builds raw SQL text for IcMessageLog queries from IcMessageLogSelectionCriteria. String
    /// values are escaped by doubling single quotes. Free-text keywords are moved into DECLARE
    /// variables.
    /// </summary>
    public static class InteliChartMessageLogSqlGenerator
    {
        /// <summary>
        /// Common date time format, used when comparing for date ranges.
        /// Uses Military time format, stored in database as GMT.
        /// </summary>
        public const string DateTimeFormat = "yyyy-MMM-dd HH:mm:ss";

        private static readonly string[] SelectItems = new string[] {
            "IcMessageLogUid",
            "SuccessfullyTransmitted",
            "SentDateTime",
            "RawSend",
            "RawReturn",
            "MessageName",
            "CallsLeftPerMinute",
            "DiagnosticMessage",
            "RepliedDateTime",
            "HttpStatusCode",
            "MessageCategory"
        };

        /// <summary>
        /// These are the columns that are wrapped in the practice-local time conversion when a
        /// time-zone adjustment is requested.
        /// </summary>
        private static readonly string[] SelectItemsInTimeZoneAdj = new string[] {
            "SentDateTime",
            "RepliedDateTime"
        };

        /// <summary>Returns the SelectItems, that is just the column names.</summary>
        /// <returns>The list of column names, the SELECT portion, in SQL.</returns>
        public static string[] GetSelectItemsList()
        {
            // Returns a copy, so callers cannot change the shared static arrays.
            return (string[])SelectItems.Clone();
        }

        /// <summary>Returns the SelectItemsInTimeZonAdj, that is just the column names.</summary>
        /// <returns>The list of column names, the SELECT portion, in SQL.</returns>
        public static string[] GetSelectItemsInTimeZoneAdjList()
        {
            return (string[])SelectItemsInTimeZoneAdj.Clone();
        }

        /// <summary>
        /// Generates the SELECT portion for the IcMessageLog table.
        /// </summary>
        /// <returns>The SELECT portion of the SQL command, SELECT + Columns, suitable for a Select All style query.</returns>
        public static string GetSelectItems(
            int InTimeZoneAdj = 0)
        {
            string prefix = "    ";
            string joiner = "," + Environment.NewLine + prefix;
            string result = prefix + String.Join(joiner, SelectItems);
            if (InTimeZoneAdj != 0)
            {
                foreach (string timeFieldName in SelectItemsInTimeZoneAdj)
                {
                    // This is a plain text replace over the whole column list. Any column whose
                    // name contained one of these names would also be rewritten. The AS alias
                    // keeps the column name the same, so readers of the result still find it by
                    // name.
                    result = result.Replace(timeFieldName,
                        "dbo.Date_UTCToLocal_Practice(" + timeFieldName + ") AS " + timeFieldName
                    ); ;
                }
            }
            return result;
        }

        /// <summary>
        /// Generates the SQL required for the Select with the correct limit on the result set.
        /// </summary>
        /// <param name="LmitedResultSet">The limits on the result set. If zero, no limit.</param>
        /// <param name="InTimeZoneAdj"></param>
        /// <returns></returns>
        public static string SelectFromSql(int LmitedResultSet,
            int InTimeZoneAdj = 0)
        {
            string result =
                ($@"Select {(LmitedResultSet > 0 ? $"Top {LmitedResultSet}" : "")}
{GetSelectItems(InTimeZoneAdj)}
  From IcMessageLog WITH(NOLOCK)");
            return result;
        }

        /// <summary>
        /// Generates the SQL required for the Select with the correct limit on the result set, 
        /// including the additional WHERE clause if necessary.
        /// </summary>
        /// <param name="declare">Any ADO.NET DECLARE statements.</param>
        /// <param name="where">The WHERE to use if any, else null.</param>
        /// <param name="LmitedResultSet">The limits on the result set. If zero, no limit.</param>
        /// <param name="InTimeZoneAdj"></param>
        /// <param name="descending">True, return the results from newest to oldest, else oldest to newest.</param>
        /// <returns></returns>
        public static string SelectFromSql(string declare, string where, int LmitedResultSet,
            int     InTimeZoneAdj = 0,
            bool    descending = false)
        {
            // With a limit of zero or less, no TOP is emitted. For example, 50 gives "Select Top
            // 50".
            string select1 = $@"Select {(LmitedResultSet > 0 ? $"Top {LmitedResultSet}" : "")}
";
            string select2 = GetSelectItems(InTimeZoneAdj) + Environment.NewLine;
            string from = "From IcMessageLog WITH(NOLOCK)";
            string tempResultSet = select1 + select2 + from + where;
            // The order by goes on the inner query here. Without a time-zone adjustment, that is
            // the whole statement.
            if (InTimeZoneAdj == 0)
            {
                tempResultSet += descending ? " order by SentDateTime Desc" : " order by SentDateTime Asc";
                return declare + tempResultSet;
            }
            else
            {
                // With a time-zone adjustment, the converted columns become a CTE. The WHERE
                // clause, TOP and order by are applied to the converted columns, so the date
                // filters compare against local times, not stored times.
                string resultSet =
($@"With TempResultSet As (
Select
{select2}{from})

");
                select1 += @"    *
";
                from = "From TempResultSet WITH(NOLOCK)";
                return declare + resultSet + select1 + from + where
                    + (descending ? " order by SentDateTime Desc" : " order by SentDateTime Asc");
            }
        }

        /// <summary>
        /// Consumes the IcMessageLogSelectionCriteria to create the SELECT statement to
        /// return all query all IcRawMessageLog instances.
        /// </summary>
        /// <param name="criteria">IcMessageLogSelectionCriteria the specifies the selection criteria.</param>
        /// <returns>The SQL to run that will return the result set (from SelectFromSql(...)).</returns>
        public static string GenerateSqlSelect(IcMessageLogSelectionCriteria criteria)
        {
            // Called for its DECLARE output as well. That list is non-null only when keyword
            // filters exist. The statements are joined by newlines and end with a semicolon, so
            // the CTE's WITH starts a new statement.
            var Where = GetWhereClause(criteria, out List<string> DelcareStatements);

            return SelectFromSql(
                DelcareStatements == null ? string.Empty :
                    string.Join(Environment.NewLine, DelcareStatements) + ";" + Environment.NewLine + Environment.NewLine,
                Where, criteria.ResultSetLimit, criteria.InTimeZoneAdj, criteria.Descending);
        }

        /// <summary>
        /// Generates the WHERE clause, specifically for Transmission Status.
        /// If null is passed, or the TransmissionStatus is Either, 
        /// returns a null, since both are selected.
        /// </summary>
        /// <param name="criteria"> IcMessageLogSelectionCriteria the specifies the selection criteria.</param>
        /// <returns>
        /// Returns a SQL WHERE clause that would select one or the other (Successfully Transmitted, or Not Successfully Transmitted)
        /// for SuccessfullyTransmitted in IcMessageLog, or null.
        /// </returns>
        public static string GetTransmissionStatusWhereClause(
            IcMessageLogSelectionCriteria criteria)
        {
            // Either, or no criteria, adds no filter, so both transmitted states are returned.
            if (criteria == null ||
                criteria.TransmissionStatus == TransmissionStatusEnum.Either)
                return null;
            var StatusEqualTo = (criteria.TransmissionStatus == TransmissionStatusEnum.SuccessfullyTransmitted) ? "1" : "0";
            return $"(SuccessfullyTransmitted = {StatusEqualTo})";
        }

        /// <summary>
        /// Return the Where clause for DiagnosticMessage appropriate for criteria sent in.
        /// </summary>
        /// <param name="parameter">The key word / string to look for.</param>
        /// <param name="DelcareStatements">The DECLARE statements, to nvar the key words so single quotes are easier to manager.</param>
        /// <param name="index">The 0-based index of the key words in string paramenter-based key word array.</param>
        /// <returns>The WHERE clause for DiagnosticMessage Like.</returns>
        public static string GetDiagnosticMessageSubWhereClause(string parameter, List<string> DelcareStatements, int index)
        {
            // The variable length is taken from the raw parameter plus 2 for the two % signs. The
            // doubled quotes do not count, because SQL reads them back as single characters. For
            // example, "o'k" becomes varchar(5) holding %o'k%. The variable names @DM0, @DM1 and
            // so on come from the index, so each index must be unique within one statement.
            var MaskedParameterWithAdjustedQuotes = parameter.Replace("'", "''");
            var keyWord = parameter.Length + 2;
            DelcareStatements.Add($"DECLARE @DM{index} varchar({keyWord}) = cast('%{MaskedParameterWithAdjustedQuotes}%' as varchar({keyWord}))");
            return $"DiagnosticMessage like @DM{index}";
        }

        /// <summary>
        /// Generates the WHERE clause, specifically for Diagnostic Messages that containes one of the search strings.
        /// If null is passed, or the DiagnosticMessageKeyWords is not set
        /// (null, or a zero-length array), returns a null.
        /// </summary>
        /// <param name="criteria"> IcMessageLogSelectionCriteria the specifies the selection criteria.</param>
        /// <param name="DelcareStatements">The ADO.NET DECLARE statements to set the key words as nvar values.</param>
        /// <returns>
        /// Returns a SQL WHERE clause that would select one or more of the list of key words (Diagnotic contains key_word1 or
        /// the Diagnotic contains key_word2 or ...),
        /// for DiagnosticMessage in IcMessageLog, or null.
        /// </returns>
        public static string GetDiagnosticMessageWhereClause(
            IcMessageLogSelectionCriteria criteria, out List<string> DelcareStatements)
        {
            // The list is null unless at least one keyword is given. GenerateSqlSelect relies on
            // this to decide whether to emit DECLAREs.
            DelcareStatements = null;
            if (criteria == null ||
                criteria.DiagnosticMessageKeyWords == null ||
                criteria.DiagnosticMessageKeyWords.Length == 0)
                return null;
            DelcareStatements = new List<string>();
            StringBuilder sb = new StringBuilder("(");
            // The keywords are ORed together in parentheses. For example, two keywords give
            // (DiagnosticMessage like @DM0 OR DiagnosticMessage like @DM1).
            for (int tmp = criteria.DiagnosticMessageKeyWords.Length, index = 0;
                index < tmp; index++)
            {
                if (index > 0)
                    sb.Append(" OR ");
                string result = GetDiagnosticMessageSubWhereClause(criteria.DiagnosticMessageKeyWords[index], DelcareStatements, index);
                sb.Append(result);
            }
            sb.Append(")");
            return sb.ToString();
        }

        /// <summary>
        /// Generates the WHERE clause, specifically for the messages that have one of the sent in message names associated with it.
        /// If null is passed, or MessageNames is not set (null or a zero-length array), returns a null.
        /// </summary>
        /// <param name="criteria"> IcMessageLogSelectionCriteria the specifies the selection criteria.</param>
        /// <returns>
        /// Returns a SQL WHERE clause that would select one or more of the list of MessageNames,
        /// for MessageNames in IcMessageLog, or null.
        /// </returns>
        public static string GetMessageNamesWhereClause(
            IcMessageLogSelectionCriteria criteria)
        {
            // The first name opens the parenthesis and the rest are ORed. The array length is
            // checked above, so the first MoveNext always succeeds. A null entry becomes an empty
            // string match.
            if (criteria == null || criteria.MessageNames == null || criteria.MessageNames.Length == 0)
                return null;
            StringBuilder sb = new StringBuilder();
            var list = criteria.MessageNames;
            var en = list.GetEnumerator();
            en.MoveNext();
            sb.Append($"(MessageName = '{en.Current?.ToString().Replace("'", "''")}'");
            while (en.MoveNext())
            {
                sb.Append($" OR MessageName = '{en.Current?.ToString().Replace("'", "''")}'");
            }
            sb.Append(")");
            return sb.ToString();
        }

        /// <summary>
        /// Generates the WHERE clause, specifically  for the Minimum SentDateTime value.
        /// If null is passed, or the SentMinimumDateTime is not set, returns a null.
        /// </summary>
        /// <param name="criteria"> IcMessageLogSelectionCriteria the specifies the selection criteria.</param>
        /// <returns>
        /// Returns a SQL WHERE clause that would set the minimum SentDateTime value, or null.
        /// </returns>
        public static string GetMinimumSentDateTimeWhereClause(
            IcMessageLogSelectionCriteria criteria)
        {
            if (criteria == null ||
                !criteria.SentMinimumDateTime.HasValue)
                return null;
            // The date is formatted with a month name ("MMM") in the invariant culture, and SQL
            // Server must be able to parse that text as a date. No time-zone conversion is done
            // here.
            string dt = ((DateTime)criteria.SentMinimumDateTime).ToString(DateTimeFormat, CultureInfo.InvariantCulture);
            return $"(SentDateTime >= '{dt}')";
        }

        /// <summary>
        /// Generates the WHERE clause, specifically  for the Maximum SentDateTime value.
        /// If null is passed, or the SentMaximumDateTime is not set, returns a null.
        /// </summary>
        /// <param name="criteria"> IcMessageLogSelectionCriteria the specifies the selection criteria.</param>
        /// <returns>
        /// Returns a SQL WHERE clause that would set the maximum SentDateTime value, or null.
        /// </returns>
        public static string GetMaximumSentDateTimeWhereClause(
            IcMessageLogSelectionCriteria criteria)
        {
            if (criteria == null ||
                !criteria.SentMaximumDateTime.HasValue)
                return null;
            string dt = ((DateTime)criteria.SentMaximumDateTime).ToString(DateTimeFormat, CultureInfo.InvariantCulture);
            return $"(SentDateTime <= '{dt}')";
        }

        /// <summary>
        /// Joins the string containing the WHERE clause with the StringBuilder containing the WHERE phrase.
        /// Uses the AND between clauses. Example, used with the IcMessageLogSelectionCriteria:
        /// <code>
        /// <pre>
        ///     bool AddedOne = false;
        ///     StringBuilder sb = new StringBuilder(Environment.NewLine + "  Where ");
        ///     AddedOne = JoinWithAnds(sb, GetTransmissionStatusWhereClause(criteria), AddedOne);
        ///     AddedOne = JoinWithAnds(sb, GetMessageNamesWhereClause(criteria), AddedOne);
        ///     AddedOne = JoinWithAnds(sb, GetMinimumSentDateTimeWhereClause(criteria), AddedOne);
        ///     AddedOne = JoinWithAnds(sb, GetMaximumSentDateTimeWhereClause(criteria), AddedOne);
        /// </pre>
        /// </code>
        /// </summary>
        /// <param name="where">StringBuilder where the clause (generated by the incoming subWhere string) will be placed.</param>
        /// <param name="subWhere">Generated by the GetXXXWhereClause methods, which take the IcMessageLogSelectionCriteria used for the where.</param>
        /// <param name="HasFirstClause">Call once with the HasFirstClause set to false, and pass the results into the next call.</param>
        /// <returns></returns>
        public static bool JoinWithAnds(StringBuilder where, string subWhere, bool HasFirstClause)
        {
            // Blank clauses are skipped, and the flag is passed through unchanged. AND is added
            // only between clauses, never before the first.
            if (string.IsNullOrWhiteSpace(subWhere))
                return HasFirstClause;
            if (HasFirstClause)
                where.Append(Environment.NewLine + "    AND ");
            else
                HasFirstClause = true;
            where.Append(subWhere);
            return HasFirstClause;
        }

        /// <summary>
        /// Generates the WHERE clause needed for the SQL Select statement in IcMessageLog filtering,
        /// based upon the IcMessageLogSelectionCriteria.
        /// </summary>
        /// <param name="criteria"> IcMessageLogSelectionCriteria the specifies the selection criteria.</param>
        /// <param name="DelcareStatements">The ADO.NET DECLARE statements to set the key words as nvar values.</param>
        /// <returns>The WHERE clause for IcMessageLog table fields.</returns>
        public static string GetWhereClause(
            IcMessageLogSelectionCriteria criteria, out List<string> DelcareStatements)
        {
            // Returns null when nothing was added, so the caller never emits a bare "Where".
            DelcareStatements = null;
            if (criteria == null)
                return null;
            bool AddedOne = false;
            StringBuilder sb = new StringBuilder(Environment.NewLine + "  Where ");
            AddedOne = JoinWithAnds(sb, GetTransmissionStatusWhereClause(criteria), AddedOne);
            AddedOne = JoinWithAnds(sb, GetMessageNamesWhereClause(criteria), AddedOne);
            AddedOne = JoinWithAnds(sb, GetMinimumSentDateTimeWhereClause(criteria), AddedOne);
            AddedOne = JoinWithAnds(sb, GetMaximumSentDateTimeWhereClause(criteria), AddedOne);
            // This must stay the last call that sets the out list. The keyword DECLAREs come only
            // from here.
            AddedOne = JoinWithAnds(sb, GetDiagnosticMessageWhereClause(criteria, out DelcareStatements), AddedOne);
            if (!AddedOne)
                return null;
            return sb.ToString();
        }
    }
}
