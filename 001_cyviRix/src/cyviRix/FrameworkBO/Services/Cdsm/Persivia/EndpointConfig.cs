/*
 * Pairs an endpoint URL with the "user:password" credential string built by
 * PersiviaCdsmConfiguration; Credentials may be null.
 */
using System;

namespace cyviRix.FrameworkBO.Services.Cdsm.Persivia
{
    public class EndpointConfig
    {
        public String Credentials { get; set; }
        public String Url { get; set; }
    }
}
