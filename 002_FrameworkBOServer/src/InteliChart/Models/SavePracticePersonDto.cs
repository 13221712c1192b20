/*
 * Attaches primary and emergency contacts to a person within a practice.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SavePracticePersonDto : VendorIdBase
    {
        public string VendorPersonId;
        public string VendorPracticeId;
        public string VendorModifyUserId;
        public string VendorModifyDate;
        public ContactDefinitionDto PrimaryContact;
        public ContactDefinitionDto EmergencyContact;
    }
}
