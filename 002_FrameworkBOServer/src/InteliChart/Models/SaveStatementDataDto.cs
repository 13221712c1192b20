namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Sends a statement document's content to the portal.
    /// </summary>
    public class SaveStatementDataDto : VendorIdBase
    {
        public string VendorStatementId { get; set; }
        public byte[] Data { get; set; }
    }
}
