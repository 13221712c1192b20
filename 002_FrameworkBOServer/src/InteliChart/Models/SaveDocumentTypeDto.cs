namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Sends one document type to the portal; a removed type goes with IsDeleted set.
    /// </summary>
    public class SaveDocumentTypeDto : VendorIdBase
    {
        public string VendorDocumentTypeId { get; set; }
        public string Name { get; set; }
        public bool IsDeleted { get; set; }
        public string VendorModifyDate { get; set; }
    }
}
