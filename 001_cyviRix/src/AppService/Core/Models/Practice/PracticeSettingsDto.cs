using AppService.Core.Models.Settings;

namespace AppService.Core.Models.Practice
{
    /// <summary>
    /// The practice's settings as the server hands them to clients: its name and main address.
    /// </summary>
    public class PracticeSettingsDto
    {
        public string PracticeName { get; set; }
        public PracticeAddressDto MainAddress { get; set; }
    }
}
