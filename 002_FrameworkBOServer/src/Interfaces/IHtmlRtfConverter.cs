/*
 * Declares converting strings from HTML to RTF and back, and removing the header from an HTML
 * string.
 */
using System.Text.RegularExpressions;
using FrameworkBO.Server.Util;

namespace FrameworkBO.Server.Interfaces
{
    public interface IHtmlRtfConverter
    {
        string ConvertHtmlToRtf (string html);
        string ConvertRtfToHtml (string rtf);
        string RemoveHtmlHeader(string html);
    }
}
