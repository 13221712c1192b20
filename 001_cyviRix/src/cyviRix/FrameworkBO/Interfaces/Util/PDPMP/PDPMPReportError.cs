/*
 * One PDPMP report error: a disallowed flag, a message and its details.
 */
namespace cyviRix.FrameworkBO.Interfaces.Util.PDPMP
{
    public class PDPMPReportError
    {
        public bool IsDisallowed { get; set; }
        public string Message { get; set; }
        public string Details { get; set; }
    }
}
