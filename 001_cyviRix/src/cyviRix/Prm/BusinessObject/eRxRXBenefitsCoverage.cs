using System;
using System.Xml;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// The coverage element of a patient's pharmacy-benefit eligibility (PatienteRxEligibility.CoverageXML).
    /// </summary>
    public class eRxRXBenefitsCoverage
    {
        private readonly XmlElement coverage;

        public eRxRXBenefitsCoverage(XmlElement coverage)
        {
            this.coverage = coverage;
        }

        /// <summary>
        /// True when the coverage is in force: its status (attribute or child element) is 1, true, active or Y;
        /// without a status, when it names any benefit (a child element).
        /// </summary>
        public bool HasCoverage
        {
            get
            {
                if (coverage == null)
                    return false;
                string status = coverage.HasAttribute("status") ? coverage.GetAttribute("status") : coverage.SelectSingleNode("status")?.InnerText;
                if (status == null)
                    return coverage.SelectSingleNode("*") != null;
                status = status.Trim();
                return status == "1" || status.Equals("true", StringComparison.OrdinalIgnoreCase) || status.Equals("active", StringComparison.OrdinalIgnoreCase) || status.Equals("Y", StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
