using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace cyviRix.FrameworkBO.Financials
{
    /// <summary>
    /// The status each superbill of a visit is to get, by the superbill's ExternalID; it travels to the financials
    /// processor as a string.
    /// </summary>
    public class SuperbillStatusMap
    {
        private readonly Dictionary<string, Guid> statusByExternalId = new Dictionary<string, Guid>();

        /// <summary>A later mapping of the same ExternalID replaces the earlier one.</summary>
        public void AddMapping(string externalId, Guid superbillStatusUid)
        {
            statusByExternalId[externalId ?? string.Empty] = superbillStatusUid;
        }

        public bool TryGetStatus(string externalId, out Guid superbillStatusUid)
        {
            return statusByExternalId.TryGetValue(externalId ?? string.Empty, out superbillStatusUid);
        }

        public string ToSerializedString()
        {
            return new XElement("SuperbillStatusMap", statusByExternalId.Select(m =>
                new XElement("Superbill", new XAttribute("ExternalID", m.Key), new XAttribute("SuperbillStatusUid", m.Value)))).ToString(SaveOptions.DisableFormatting);
        }

        public static SuperbillStatusMap FromSerializedString(string serialized)
        {
            var map = new SuperbillStatusMap();
            if (!string.IsNullOrEmpty(serialized))
            {
                foreach (XElement superbill in XElement.Parse(serialized).Elements("Superbill"))
                {
                    map.AddMapping((string)superbill.Attribute("ExternalID"), (Guid)superbill.Attribute("SuperbillStatusUid"));
                }
            }
            return map;
        }
    }
}
