using System.Linq;

namespace cyviRix.FrameworkBO.Util.IMODiagnosisSearch
{
    /// <summary>
    /// Builds the filter expressions of a terminology search: a title filter, an ICD code filter and
    /// their conjunction. An empty part is left out.
    /// </summary>
    public static class FilterExpressionHelper
    {
        public static string FilterByTitle(string title)
        {
            return string.IsNullOrEmpty(title) ? string.Empty : Term("title", title);
        }

        /// <summary>Matches either code; a code that is not given is left out.</summary>
        public static string FilterByIcd(string code10, string code9)
        {
            var terms = new[] { string.IsNullOrEmpty(code10) ? null : Term("icd10", code10), string.IsNullOrEmpty(code9) ? null : Term("icd9", code9) };
            return Join(" OR ", terms.Where(t => t != null).ToArray());
        }

        public static string ExpressionAnd(string left, string right)
        {
            return Join(" AND ", new[] { left, right }.Where(t => !string.IsNullOrEmpty(t)).ToArray());
        }

        private static string Term(string field, string value)
        {
            return field + ":\"" + value.Replace("\"", "\\\"") + "\"";
        }

        private static string Join(string op, string[] parts)
        {
            return parts.Length < 2 ? string.Concat(parts) : string.Join(op, parts.Select(p => "(" + p + ")"));
        }
    }
}
