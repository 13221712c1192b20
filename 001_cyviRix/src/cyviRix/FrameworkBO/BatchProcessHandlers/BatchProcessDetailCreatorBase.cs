/*
 * Builds the body of a WHERE clause from an XML document of named Control elements. Each lookup
 * takes the first Control child of the root whose Name matches and reads its Guid or Value
 * attribute. When that value is non-empty, the lookup adds a condition through AppendWhere.
 * Conditions go into one StringBuilder owned by the caller, joined with AND, one per line, so a
 * clause is built by calling these methods in turn on the same builder.
 */
using System.Xml.Linq;
using System.Xml.XPath;
using Neo.Core;
using System.Text;

namespace cyviRix.FrameworkBO.BatchProcessHandlers
{
    internal abstract class BatchProcessDetailCreatorBase
    {
        /// <summary>
        /// Turns a semicolon-separated list into a comparison suffix and doubles any single quotes.
        /// For example, "a" gives " = 'a'" and "a;b" gives " IN ('a', 'b')". An empty string splits
        /// into one empty item and gives " = ''".
        /// </summary>
        protected string GenerateFindWhere(string s)
        {
            var guids = s.Split(';');
            if (guids.Length == 1)
                return string.Format(" = '{0}'", guids[0].Replace("'", "''"));
            else
            {
                var gvs = new StringBuilder();
                foreach (var guid in guids)
                {
                    if (gvs.Length > 0)
                        gvs.Append(", ");
                    gvs.AppendFormat("'{0}'", guid.Replace("'", "''"));
                }
                return string.Format(" IN ({0})", gvs.ToString());
            }
        }

        /// <summary>
        /// The suffix becomes format argument {0}, so the condition must contain {0}, for example
        /// "Field{0}".
        /// </summary>
        protected void GenerateFindWhere(XDocument xd, string controlName, StringBuilder where, string condition)
        {
            var element = xd.Root.XPathSelectElement("./Control[@Name='" + controlName + "']");
            var guid = element == null ? null : (string)element.Attribute("Guid");
            if (!string.IsNullOrEmpty(guid))
                AppendWhere(where, condition, GenerateFindWhere(guid));
        }
        
        protected void GenerateWhere(XDocument xd, string controlName, StringBuilder where, string condition)
        {
            var element = xd.Root.XPathSelectElement("./Control[@Name='" + controlName + "']");
            var value = element == null ? null : (string)element.Attribute("Value");
            if (!string.IsNullOrEmpty(value))
                AppendWhere(where, condition, value.Replace("'", "''"));
        }

        /// <summary>
        /// A missing control or an empty Value returns defaultValue. Any other text must parse as a
        /// bool, ignoring case, or an ArgumentException is thrown.
        /// </summary>
        protected bool GetCheckbox(XDocument xd, string controlName, bool defaultValue)
        {
            var element = xd.Root.XPathSelectElement("./Control[@Name='" + controlName + "']");
            var value = element == null ? null : (string)element.Attribute("Value");
            if (string.IsNullOrEmpty(value))
                return defaultValue;
            bool result;
            if (!bool.TryParse(value, out result))
                throw new System.ArgumentException("Could not read the value for " + controlName + " it was " + value);
            return result;
        }
        
        /// <summary>
        /// With no values the condition is appended as it is, so any braces in it are not read as
        /// format placeholders.
        /// </summary>
        protected void AppendWhere(StringBuilder where, string condition, params object[] values)
        {
            if (where.Length > 0)
                where.Append("AND ");
            if (values == null || values.Length == 0)
            {
                where.AppendLine(condition);
                return;
            }
            where.AppendFormat(condition, values).AppendLine();
        }
    }
}
