namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Sends whether a patient opted out of all communication.
    /// </summary>
    public class SavePatientCommunicationGlobalOptOutDto : VendorIdBase
    {
        public bool CommunicationOptOut { get; set; }
        public string VendorPersonId { get; set; }
        public string VendorModifyDate { get; set; }
    }
}
