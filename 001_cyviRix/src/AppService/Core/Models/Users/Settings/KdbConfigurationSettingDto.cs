namespace AppService.Core.Models.Users.Settings
{
    public class KdbConfigurationSettingDto
    {
        public string KdbConfigurationId { get; set; }
    }
}
