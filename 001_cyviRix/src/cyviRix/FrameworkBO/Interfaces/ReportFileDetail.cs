namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// An exported report file: its bytes, the report's name and the file extension of the export format.
    /// </summary>
    public class ReportFileDetail
    {
        public byte[] Data { get; set; }
        public string ReportName { get; set; }
        public string Extension { get; set; }
    }
}
