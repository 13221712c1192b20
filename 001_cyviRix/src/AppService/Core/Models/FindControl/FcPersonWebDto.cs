/*
 * Holds a person's web login: user name, password, expiration, the portal access flags, and the
 * RequireNew and LimitedTimePassword settings.
 */
using System;

namespace AppService.Core.Models.FindControl
{
    public class FcPersonWebDto
    {
        /// <summary>
        /// Not nullable, so an unset expiration holds DateTime.MinValue.
        /// </summary>
        public DateTime ExpirationDate { get; set; }
        public bool FacilityPortalWebAccess { get; set; }
        public Guid Id { get; set; }
        public bool LimitedTimePassword { get; set; }
        public string Password { get; set; }
        public bool PatientWebAccess { get; set; }
        public Guid PersonUid { get; set; }
        public bool PersonWebExists { get; set; }
        public bool ProviderWebAccess { get; set; }
        public bool RequireNew { get; set; }
        public string UserName { get; set; }
        public bool UserPrmWebAccess { get; set; }
    }
}
