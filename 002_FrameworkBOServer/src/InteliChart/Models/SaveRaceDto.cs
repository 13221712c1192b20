namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Sends one race lookup entry to the portal.
    /// </summary>
    public class SaveRaceDto : VendorIdBase
    {
        public string VendorRaceId;
        public string Name;
    }
}
