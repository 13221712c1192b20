namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// A patient's practice account data sent to the portal: who changed it and the primary and
    /// emergency contacts.
    /// </summary>
    public class SaveIndividualPracticePersonOnDemandRequest : PayloadMessageBase
    {
        public string VendorPersonId { get; set; }
        public string VendorPracticeId { get; set; }
        public string VendorModifyDate { get; set; }
        public string VendorModifyUserId { get; set; }
        public ContactDefinitionDto PrimaryContact { get; set; }
        public ContactDefinitionDto EmergencyContact { get; set; }
    }
}
