/*
 * Read-only result of generating HTML: a success flag, the HTML text and how many rows went into
 * it.
 */
namespace cyviRix.FrameworkBO.InteliChart.Models;

public class IcGenerateHtmlResults
{
    public bool IsSuccess { get; }
    public string Html { get; }

    public int GeneratedRowCount { get; }
    
    /// <summary>
    /// Every parameter has a failure default, so new IcGenerateHtmlResults() means not successful,
    /// with null Html and zero rows.
    /// </summary>
    public IcGenerateHtmlResults( bool isSuccess = false, string html = null, int generatedRowCount = 0)
    {
        IsSuccess = isSuccess;
        Html = html;
        GeneratedRowCount = generatedRowCount;
    }
}
