using System;

namespace AppService.Core.Models.FindControl
{
    public class FcPersonWebDto
    {
        public DateTime ExpirationDate { get; set; }
        public object FacilityPortalWebAccess { get; set; }
        public string Id { get; set; }
        public object LimitedTimePassword { get; set; }
        public string Password { get; set; }
        public object PatientWebAccess { get; set; }
        public Guid PersonUid { get; set; }
        public bool PersonWebExists { get; set; }
        public object ProviderWebAccess { get; set; }
        public bool RequireNew { get; set; }
        public string UserName { get; set; }
        public object UserPrmWebAccess { get; set; }
    }
}
