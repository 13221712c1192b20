namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Sends one ethnicity lookup entry to the portal.
    /// </summary>
    public class SaveEthnicityDto : VendorIdBase
    {
        public string VendorEthnicityId { get; set; }
        public string Name { get; set; }
    }
}
