/*
 * A provider: Guid, external id, names, description, two e-mail addresses, license and specialty,
 * optional default service site and financial center, and an IsLicensedForAMBI flag.
 */
using System;

namespace AppService.Core.Models.Common
{
    public class ProviderDto
    {
        public Guid? DefaultServiceSiteId { get; set; }
        public string Description { get; set; }
        public string Email1 { get; set; }
        public string Email2 { get; set; }
        public string ExternalId { get; set; }
        public Guid? FinancialCenterId { get; set; }
        public string FirstName { get; set; }
        public string FullName { get; set; }
        public Guid Id { get; set; }
        public bool IsLicensedForAMBI { get; set; }
        public string LastName { get; set; }
        public string ProviderLicense { get; set; }
        public string SpecialityName { get; set; }
    }
}
