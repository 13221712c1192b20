namespace AppService.Core.Models.Users.Settings
{
    public class UserSettingsCustomNotePrintsDto
    {
        public object Patients { get; set; }
    }
}
