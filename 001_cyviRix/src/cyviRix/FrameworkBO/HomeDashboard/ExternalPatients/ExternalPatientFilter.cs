using System;
using System.Linq;
using System.Xml;
using Neo.Core.Qualifiers;

namespace cyviRix.FrameworkBO.HomeDashboard.ExternalPatients
{
    /// <summary>
    /// A saved external-patient (hospital round) list filter: its criteria are the filter screen's Control
    /// elements; the service sites and external types chosen narrow the active rounds, and LimitTo caps the rows.
    /// </summary>
    public static class ExternalPatientFilter
    {
        public const string ServiceSiteControl = "findServiceSite";
        public const string ExternalTypeControl = "findExternalType";
        public const string LimitToControl = "LimitTo";

        /// <summary>
        /// The qualifier over ViewHospitalRound for the criteria; <paramref name="limitTo"/> is the row limit, 0 when
        /// the criteria set none.
        /// </summary>
        public static DynamicQualifier GetDynamicQualiferForExternalPatientFilter(string criteria, out int limitTo)
        {
            limitTo = 0;
            var qualifier = new DynamicQualifier();
            qualifier.AppendCondition("Inactive", false);
            if (string.IsNullOrEmpty(criteria))
            {
                return qualifier;
            }

            var document = new XmlDocument();
            document.LoadXml("<Controls>" + criteria + "</Controls>");
            AppendUids(qualifier, document, ServiceSiteControl, "ServiceSiteUid");
            AppendUids(qualifier, document, ExternalTypeControl, "ExternalTypeUid");
            var limit = document.SelectSingleNode("//Control[@Name='" + LimitToControl + "']/@Value");
            if (limit != null)
            {
                int.TryParse(limit.Value, out limitTo);
            }
            return qualifier;
        }

        static void AppendUids(DynamicQualifier qualifier, XmlDocument document, string controlName, string column)
        {
            var value = document.SelectSingleNode("//Control[@Name='" + controlName + "']/@Guid");
            Guid uid;
            var uids = (value == null ? string.Empty : value.Value).Split(';')
                .Where(part => Guid.TryParse(part, out uid)).Select(Guid.Parse).ToArray();
            if (uids.Length > 0)
            {
                qualifier.AppendInCondition(column, uids);
            }
        }
    }
}
