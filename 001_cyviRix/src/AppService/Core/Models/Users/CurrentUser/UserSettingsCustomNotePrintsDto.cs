namespace AppService.Core.Models.Users.CurrentUser
{
    public class UserSettingsCustomNotePrintsDto
    {
    }
}
