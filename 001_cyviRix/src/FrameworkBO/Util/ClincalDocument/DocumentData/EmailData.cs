/*
 * Wraps a single e-mail address string, null until set.
 */
namespace FrameworkBO.Util.ClincalDocument.DocumentData
{
    /// <summary>An e-mail address.</summary>
    public class EmailData
    {
        public string Address { get; set; }
    }
}
