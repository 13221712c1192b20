using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.Framework.Util
{
    /// <summary>
    /// The dates of a timespan description (ListTimespan.DataXml, or a report's date range): absolute StartDate and
    /// EndDate, or From and To counted back from today in TimeType units (Days, Weeks, Months, Years), each given as
    /// an attribute or child element anywhere in the description. A bound that isn't given stays null (open end).
    /// </summary>
    public class TimespanCalculator
    {
        public TimespanCalculator(string dataXml)
        {
            if (string.IsNullOrWhiteSpace(dataXml))
            {
                return;
            }
            XElement root = XDocument.Parse(dataXml).Root;
            ListTimeType.TimeType unit;
            if (!Enum.TryParse(Read(root, "TimeType"), true, out unit))
            {
                unit = ListTimeType.TimeType.Days;
            }
            StartDate = Date(Read(root, "StartDate")) ?? Relative(Read(root, "From"), unit);
            EndDate = Date(Read(root, "EndDate")) ?? Relative(Read(root, "To"), unit);
        }

        public DateTime? StartDate { get; private set; }

        public DateTime? EndDate { get; private set; }

        private static string Read(XElement root, string name)
        {
            XElement holder = root.DescendantsAndSelf().FirstOrDefault(e => e.Attribute(name) != null || e.Name.LocalName == name);
            return holder == null ? null : (string)holder.Attribute(name) ?? holder.Value;
        }

        private static DateTime? Date(string text)
        {
            DateTime date;
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : (DateTime?)null;
        }

        private static DateTime? Relative(string text, ListTimeType.TimeType unit)
        {
            int count;
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out count) ? PrmDateTimeUtil.Back(DateTime.Today, count, unit) : null;
        }
    }
}
