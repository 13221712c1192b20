/*
 * Holds two settable compliance result strings, one for XML and one for HTML.
 */
namespace FrameworkBO.Server.Financials.Clearinghouse.eMedix
{
    public class EmedixCodeValidationComplianceResults
    {
        public string XmlCompliance { get; set; }
        public string HtmlCompliance { get; set; }

    }
}
