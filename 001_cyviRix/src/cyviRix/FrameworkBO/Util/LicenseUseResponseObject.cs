/*
 * Holds the result of a license registration: its status and the new use's uid.
 */
using System;

namespace cyviRix.FrameworkBO.Util
{
    public class LicenseUseResponseObject
    {
        public ProductConcurrentLicenseUseService.LicenseStatus LicenseStatus { get; set; }
        public Guid LicenseUid { get; set; }

    }
}
