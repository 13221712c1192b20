using System.Net;
using System.Text.RegularExpressions;
using FrameworkBO.FormattingTemplates;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects
{
    /// <summary>
    /// Conversions of note text between plain text, HTML and RTF. The RTF ones go through the text
    /// control (TXTextControlUtil).
    /// </summary>
    public static class StringConverts
    {
        /// <summary>How a stored text is formatted.</summary>
        public enum StringFormatType
        {
            RawValue,
            HTML
        }

        private static readonly Regex body = new Regex(@"<body[^>]*>(.*)</body>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex lineBreaks = new Regex(@"<br\s*/?>|</p\s*>|</div\s*>|</li\s*>|</tr\s*>", RegexOptions.IgnoreCase);
        private static readonly Regex hidden = new Regex(@"<(head|style|script)[^>]*>.*?</\1\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex tags = new Regex(@"<[^>]*>", RegexOptions.Singleline);

        /// <summary>The content of the body element of an HTML document; text without a body element is returned as it is.</summary>
        public static string BodyOnly(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return html;
            }
            Match match = body.Match(html);
            return match.Success ? match.Groups[1].Value.Trim() : html;
        }

        /// <summary>Plain text of HTML: line breaks for breaks and block ends, tags dropped, entities decoded.</summary>
        public static string ConvertHtmlToText(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return html;
            }
            string text = hidden.Replace(html, string.Empty).Replace("\r", string.Empty).Replace("\n", string.Empty);
            text = lineBreaks.Replace(text, "\r\n");
            text = tags.Replace(text, string.Empty);
            return WebUtility.HtmlDecode(text).Replace('\u00A0', ' ').TrimEnd();
        }

        /// <summary>HTML of plain text: characters encoded, line breaks as &lt;br /&gt;.</summary>
        public static string ConvertTextToHtml(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            return WebUtility.HtmlEncode(text).Replace("\r\n", "\n").Replace("\n", "<br />");
        }

        public static string ConvertHtmlToRtf(string html)
        {
            return TXTextControlUtil.ConvertHtmlToRtf(html);
        }

        public static string ConvertRtfToHtml(string rtf)
        {
            return TXTextControlUtil.ConvertRtfToHtml(rtf);
        }

        public static string ConvertTextToRtf(string text)
        {
            return TXTextControlUtil.ConvertTextToRtf(text);
        }
    }
}
