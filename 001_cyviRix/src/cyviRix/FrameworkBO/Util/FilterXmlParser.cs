using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using Neo.Core.Qualifiers;

namespace cyviRix.FrameworkBO.Util
{
    /// <summary>
    /// Reads saved filter criteria: sibling &lt;Control Name="..."/&gt; elements as the filter screens store
    /// them (find controls carry the chosen keys as Guid="a;b", check boxes and radio buttons Value="true",
    /// date ranges StartDate and EndDate, panels their controls as children), and turns them into
    /// qualifier conditions.
    /// </summary>
    public class FilterXmlParser
    {
        public FilterXmlParser(string filterCriteria)
        {
            XmlFilterCriteria = new XmlDocument();
            // The controls are stored without a root, so they are wrapped in one.
            XmlFilterCriteria.LoadXml("<Controls>" + (filterCriteria ?? string.Empty) + "</Controls>");
        }

        public XmlDocument XmlFilterCriteria { get; }

        /// <summary>The control of that name anywhere in the criteria, or null.</summary>
        public XmlElement GetControl(string name)
        {
            return XmlFilterCriteria.SelectNodes("//Control").Cast<XmlElement>().FirstOrDefault(c => c.GetAttribute("Name") == name);
        }

        /// <summary>Whether the check box or radio button of that name is checked; false when it is absent.</summary>
        public bool GetCheckbox(string name)
        {
            return string.Equals(GetControl(name)?.GetAttribute("Value"), "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The row limit the criteria set (a control whose name ends in "MaxRows"), 0 for none.</summary>
        public int GetMaxRows()
        {
            var control = XmlFilterCriteria.SelectNodes("//Control").Cast<XmlElement>()
                .FirstOrDefault(c => c.GetAttribute("Name").EndsWith("MaxRows", StringComparison.OrdinalIgnoreCase));
            int maxRows;
            return control != null && int.TryParse(control.GetAttribute("Value"), out maxRows) ? maxRows : 0;
        }

        /// <summary>The keys chosen in the find control of that name; empty when none.</summary>
        public Guid[] GetFindGuids(string findControlName)
        {
            var keys = GetControl(findControlName)?.GetAttribute("Guid") ?? string.Empty;
            return keys.Split(';').Select(k => { Guid g; return Guid.TryParse(k.Trim(), out g) ? g : Guid.Empty; })
                .Where(g => g != Guid.Empty).ToArray();
        }

        /// <summary>Adds "column is one of the chosen keys" when the find control has any.</summary>
        public void GenerateFindQualifier(DynamicQualifier dq, string column, string findControlName)
        {
            var keys = GetFindGuids(findControlName);
            if (keys.Length == 1)
            {
                dq.AppendCondition(column, keys[0]);
            }
            else if (keys.Length > 1)
            {
                dq.AppendInCondition(column, keys);
            }
        }

        /// <summary>
        /// As GenerateFindQualifier, but when the panel's "me" radio button (a child whose name ends in "Me")
        /// is checked the column must be the current user instead.
        /// </summary>
        public void GenerateFindQualifierWithMe(DynamicQualifier dq, string column, string panelName, string findControlName, Guid currentUserUid)
        {
            var panel = GetControl(panelName);
            var me = panel?.SelectNodes(".//Control").Cast<XmlElement>()
                .FirstOrDefault(c => c.GetAttribute("Name").EndsWith("Me", StringComparison.Ordinal));
            if (me != null && string.Equals(me.GetAttribute("Value"), "true", StringComparison.OrdinalIgnoreCase))
            {
                dq.AppendCondition(column, currentUserUid);
            }
            else
            {
                GenerateFindQualifier(dq, column, findControlName);
            }
        }

        /// <summary>Adds the date range of the time span control: column on or after StartDate and before the day after EndDate.</summary>
        public void GenerateTimespanQualifier(DynamicQualifier dq, string timespanControlName, string column)
        {
            var control = GetControl(timespanControlName);
            if (control == null)
            {
                return;
            }
            DateTime date;
            if (DateTime.TryParse(control.GetAttribute("StartDate"), CultureInfo.CurrentCulture, DateTimeStyles.None, out date) && date != DateTime.MinValue)
            {
                dq.AppendCondition(column, DynamicQualifier.ComparisonType.GreaterThanOrEqual, date.Date);
            }
            if (DateTime.TryParse(control.GetAttribute("EndDate"), CultureInfo.CurrentCulture, DateTimeStyles.None, out date) && date != DateTime.MaxValue && date != DateTime.MinValue)
            {
                dq.AppendCondition(column, DynamicQualifier.ComparisonType.LessThan, date.Date.AddDays(1));
            }
        }
    }
}
