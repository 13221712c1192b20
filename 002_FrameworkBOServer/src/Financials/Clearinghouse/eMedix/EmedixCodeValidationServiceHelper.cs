/*
 * Parses markup into a caller-supplied XmlDocument, applies an XSLT stylesheet whose path is
 * resolved against the current directory, and passes the transformed text back through the ref
 * buffer.
 */
using System.IO;
using System.Web;
using System.Xml;
using System.Xml.Xsl;
using CyviRixUtil = cyviRix.Framework.Util;

namespace FrameworkBO.Server.Financials.Clearinghouse.eMedix
{
    public class EmedixCodeValidationServiceHelper : IEmedixCodeValidationServiceHelper
    {
        /// <summary>
        /// Perform XSLT Transformation on the given XSLT file and the text with mark up.
        /// </summary>
        public void DoTransform(string textWithMarkup, XmlDocument prepSuperbill, ref string requestBuffer, string xsltPath)
        {
            // Empty markup or a null document returns at once, leaving requestBuffer unchanged.
            if (string.IsNullOrEmpty(textWithMarkup) || prepSuperbill == null) return;
            prepSuperbill.LoadXml(textWithMarkup);
            XslCompiledTransform myXslTrans = new XslCompiledTransform();
            myXslTrans.Load(Path.Combine(CyviRixUtil.EnvironmentLib.GetCurrentDirectory(), xsltPath));
            using (var sw = new StringWriter())
            {
                myXslTrans.Transform(prepSuperbill, null, sw);         
                var compliance = sw.ToString();
                
                // Set only after the transform finishes, so a parse, load or transform exception
                // leaves the buffer as it was.
                requestBuffer = compliance;
            }
        }
    }
}
