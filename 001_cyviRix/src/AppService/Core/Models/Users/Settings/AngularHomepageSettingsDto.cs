/*
 * Homepage settings that hold only a favorites object, null unless set.
 */
using AppService.Core.Models.AddIn;

namespace AppService.Core.Models.Users.Settings
{
    public class AngularHomepageSettingsDto
    {
        public AngularHomepageFavoritesDto Favorites { get; set; }
    }
}
