/*
 * Session request data: the client app name and version, external site and user ids, an optional
 * nullable default display setting, and a flag for using the user's own setting.
 */
namespace AppService.Core.Models.IMO.Error.Results
{
    public class SessionRequest
    {
        public string ClientApp { get; set; }
        public string ClientAppVersion { get; set; }
        public cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.Terminology.HccDefaultDisplay? HccDefaultDisplay { get; set; }
        public bool PRM_UseHccDefaultDisplayUserSetting { get; set; }
        public string SiteExternalId { get; set; }
        public string UserExternalId { get; set; }
    }
}
