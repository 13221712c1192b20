using AppService.Core.Models.Users.Settings;

namespace AppService.Core.Models.ValvivexAI.FND
{
    public class SoapNoteResponseDto
    {
        public UserSettingsCustomNotePrintsDto SoapNote { get; set; }
    }
}
