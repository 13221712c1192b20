namespace cyviRix.FrameworkBO.Interfaces.Util.PDPMP
{
    /// <summary>
    /// A partner's report: its id and body when IsSuccess, else the error.
    /// </summary>
    public class PDPMPReport
    {
        public bool IsSuccess { get; set; }
        public string ReportID { get; set; }
        public string Body { get; set; }
        public PDPMPReportError Error { get; set; }
    }
}
