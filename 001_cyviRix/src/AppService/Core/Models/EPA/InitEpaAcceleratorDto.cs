/*
 * Startup settings: the service URL, an auth token, the provider Guids to cover, and whether to
 * save patient-only providers.
 */
using System;

namespace AppService.Core.Models.EPA
{
    public class InitEpaAcceleratorDto
    {
        public string AuthToken { get; set; }
        public Guid[] ProviderIds { get; set; }
        public bool SavePatientOnlyProviders { get; set; }
        public string Url { get; set; }
    }
}
