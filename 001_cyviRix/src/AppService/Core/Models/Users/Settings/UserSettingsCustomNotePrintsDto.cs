using System.Collections.Generic;

namespace AppService.Core.Models.Users.Settings
{
    public class UserSettingsCustomNotePrintsDto
    {
        public int ConfidenceLevel { get; set; }
        public List<AppService.Core.Models.ValvivexAI.MedicationsDto> Medications { get; set; }
        public object Patients { get; set; }
    }
}
