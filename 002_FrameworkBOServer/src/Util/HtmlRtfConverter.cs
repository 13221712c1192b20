using FrameworkBO.Server.Interfaces;
using System.Text.RegularExpressions;

namespace FrameworkBO.Server.Util {
    /// <summary>
    ///  Enables converting from auto-generated html to rtf format for communication send over PRM services/comm provider.
    /// </summary>
    public class HtmlRtfConverter : IHtmlRtfConverter {
        /// <summary>
        ///  Converts from html auto-generated string to rtf format
        /// </summary>
        /// <param name="html"></param>
        /// <returns></returns>
        public string ConvertHtmlToRtf (string html) {
            // Empty input gives null, not an empty string, in both directions.
            return string.IsNullOrEmpty(html) ? null : FormattingTemplates.TXTextControlUtil.ConvertHtmlToRtf(html);
        }

        /// <summary>
        ///  Converts from rtf to html auto-generated string
        /// </summary>
        /// <param name="rtf"></param>
        /// <returns></returns>
        public string ConvertRtfToHtml (string rtf) {
            return string.IsNullOrEmpty(rtf) ? null : FormattingTemplates.TXTextControlUtil.ConvertRtfToHtml(rtf);
        }

        /// <summary>
        ///  Strips html header from a single receipt printed via html template
        /// </summary>
        /// <param name="html"></param>
        /// <returns></returns>
        public string RemoveHtmlHeader(string html) {
            if (string.IsNullOrEmpty(html))
                return null;
            // The regex runs against the escaped text and its captured group is unescaped
            // afterwards. With no body match, the group is empty and an empty string is returned.
            var htmlEscaped = Regex.Escape(html);
            var regEx = new Regex(@"(<*body[^>]*>(.*)<\s*\/\s*body\>)");
            return Regex.Unescape(regEx.Match(htmlEscaped).Groups[1].ToString());
        }
    }
}
