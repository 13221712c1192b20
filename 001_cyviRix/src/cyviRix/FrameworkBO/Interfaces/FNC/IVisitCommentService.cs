/*
 * Visit comment conversions between RTF and HTML, plus reading ink from RTF; the HTML-to-RTF
 * method has overloads with and without a previous comment.
 */
namespace cyviRix.FrameworkBO.Interfaces.FNC
{
    public interface IVisitCommentService
    {
        string ConvertCommentRtfToHtml(string rtfComment);
        string GetInkForControl(string rtf);
        string GetCommentRtfFromHtml(string prevVisitComment, string newHtmlVisitComment);
        string GetCommentRtfFromHtml(string newHtmlVisitComment);
    }
}
