namespace AppService.Core.Models.Users.Settings
{
    public class UserSettingsCustomNotePrintsDto
    {
    }
}
