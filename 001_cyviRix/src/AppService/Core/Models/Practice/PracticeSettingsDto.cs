using AppService.Core.Models.Settings;

namespace AppService.Core.Models.Practice
{
    /// <summary>
    /// The practice's settings as the server hands them to clients: its id, name, main address and prescription settings.
    /// </summary>
    public class PracticeSettingsDto
    {
        public System.Guid PracticeSettingsId { get; set; }
        public string PracticeName { get; set; }
        public PracticePrescriptionSettingsDto PrescriptionSettings { get; set; }
        public PracticeAddressDto MainAddress { get; set; }
    }
}
