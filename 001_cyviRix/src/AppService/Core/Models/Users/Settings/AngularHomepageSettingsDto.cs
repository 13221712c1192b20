namespace AppService.Core.Models.Users.Settings
{
    public class AngularHomepageSettingsDto
    {
        public AppService.Core.Models.AddIn.AngularHomepageFavoritesDto Favorites { get; set; }
    }
}
