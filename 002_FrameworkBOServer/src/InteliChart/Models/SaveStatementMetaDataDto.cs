namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Sends a statement's account, file name, description and date range to the portal.
    /// </summary>
    public class SaveStatementMetaDataDto : VendorIdBase
    {
        public string VendorPersonId { get; set; }
        public string VendorPracticeId { get; set; }
        public string VendorStatementId { get; set; }
        public string AccountNumber { get; set; }
        public string FileName { get; set; }
        public string StatementDescription { get; set; }
        public string StatementStartDate { get; set; }
        public string StatementEndDate { get; set; }
        public string VendorModifyDate { get; set; }
    }
}
