using System.Xml;

namespace FrameworkBO.Server.Financials.Clearinghouse.eMedix
{
    /// <summary>
    /// Builds the request for code validation by applying an XSLT stylesheet.
    /// </summary>
    public interface IEmedixCodeValidationServiceHelper
    {
        /// <summary>
        /// Invokes the actual transofrmation using Txt
        /// </summary>
        /// <param name="textWithMarkup">Superbill code selection</param>
        /// <param name="prepSuperbill">Prep orders superbill</param>
        /// <param name="requestBuffer">Request buffer to be passed to emedix</param>
        /// <param name="xsltPath">Path to XSLT stylesheet</param>
        void DoTransform(string textWithMarkup, XmlDocument prepSuperbill, ref string requestBuffer, string xsltPath);
    }
}
