/*
 * Reads single fields of an eligibility-or-benefit XML element as strings, one static method per
 * child element, plus two queries that return related-entity nodes. Each getter evaluates a
 * relative XPath "./Name" against the node passed in, so only direct children match. The methods
 * share no state and can be called in any order on the same node.
 */
using cyviRix.Framework.Xml;
using System.Xml;

namespace FrameworkBO.X12_270_271.Eligibility
{
    public static class EligibilityorBenefitXmlParser
    {
        /// <summary>
        /// Copay and Deductible read the same MonetaryAmount child, so on one node they return the
        /// same string. Which meaning applies depends on which node the caller passes.
        /// </summary>
        public static string Copay(XmlNode eligibilityorBenefit)
        {
            var copay = XmlUtil.GetElementValue<string>(eligibilityorBenefit.SelectSingleNode("./MonetaryAmount"));

            return copay;
        }

        public static string CoverageLevelCode(XmlNode eligibilityorBenefit)
        {
            var CoverageLevelCode = XmlUtil.GetElementValue<string>(eligibilityorBenefit.SelectSingleNode("./CoverageLevelCode"));

            return CoverageLevelCode;
        }

        public static string Deductible(XmlNode eligibilityorBenefit)
        {
            var deductible = XmlUtil.GetElementValue<string>(eligibilityorBenefit.SelectSingleNode("./MonetaryAmount"));

            return deductible;
        }

        /// <summary>
        /// Reads Quantity rather than MonetaryAmount, so it can differ from Deductible on the same
        /// node.
        /// </summary>
        public static string DeductibleQuanity(XmlNode eligibilityorBenefit)
        {
            var deductibleQuanity = XmlUtil.GetElementValue<string>(eligibilityorBenefit.SelectSingleNode("./Quantity"));

            return deductibleQuanity;
        }

        public static string EligibilityorBenefitInformation(XmlNode eligibilityorBenefit)
        {
            var eligibilityorBenefitInformation = XmlUtil.GetElementValue<string>(eligibilityorBenefit.SelectSingleNode("./EligibilityorBenefitInformation"));

            return eligibilityorBenefitInformation;
        }

        public static string InPlanNetworkIndicator(XmlNode eligibilityorBenefit)
        {
            // This is the only getter that passes a second argument, "Y", to GetElementValue.
            var prop = XmlUtil.GetElementValue<string>(eligibilityorBenefit.SelectSingleNode("./YesorNoInPlanNetworkIndicator"), "Y");

            return prop;
        }

        public static string InsuranceTypeCode(XmlNode eligibilityorBenefit)
        {
            var InsuranceTypeCode = XmlUtil.GetElementValue<string>(eligibilityorBenefit.SelectSingleNode("./InsuranceTypeCode"));

            return InsuranceTypeCode;
        }

        public static string Percent(XmlNode eligibilityorBenefit)
        {
            var prop = XmlUtil.GetElementValue<string>(eligibilityorBenefit.SelectSingleNode("./Percent"));

            return prop;
        }

        public static string ServiceTypeCode(XmlNode eligibilityorBenefit)
        {
            string value = XmlUtil.GetElementValue<string>(eligibilityorBenefit.SelectSingleNode("./ServiceTypeCode"));

            return value;
        }

        public static string TimePeriodQualifier(XmlNode eligibilityorBenefit)
        {
            string value = XmlUtil.GetElementValue<string>(eligibilityorBenefit.SelectSingleNode("./TimePeriodQualifier"));

            return value;
        }

        public static XmlNodeList RelatedEntities(XmlNode root)
        {
            // Returns every RelatedEntity under the RelatedEntities child in document order, or an
            // empty list when none match.
            return root.SelectNodes("./RelatedEntities/RelatedEntity");
        }

        public static XmlNodeList RelatedEntityTypeCodes(XmlNode root)
        {
            // Flattens the EntityTypeCode children of all related entities into one list. Its
            // positions line up with RelatedEntities only when each entity has exactly one code.
            return root.SelectNodes("./RelatedEntities/RelatedEntity/EntityTypeCode");
        }
    }
}
