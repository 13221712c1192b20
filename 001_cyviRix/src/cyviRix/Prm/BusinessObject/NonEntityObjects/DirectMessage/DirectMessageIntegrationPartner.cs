/*
 * A plain data holder with settable properties and no checks. The two Is methods return their
 * matching flags unchanged, so a flag property and its method always agree.
 */
using System;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.DirectMessage
{
    /// <summary>The Direct messaging partner a transmission configuration sends through, with its version and sending subdomain.</summary>
    public class DirectMessageIntegrationPartner
    {
        public Guid IntegrationPartnerUid { get; set; }
        public Guid TransmissionConfigurationUid { get; set; }
        public string Name { get; set; }
        public bool Inactive { get; set; }
        public string Version { get; set; }
        public string Subdomain { get; set; }
        public bool SubdomainActive { get; set; }
        public bool SubdomainCertificateRequired { get; set; }
        /// <summary>
        /// Returns SubdomainActive as it stands; nothing else feeds this result.
        /// </summary>
        public bool IsSubdomainActive() { return SubdomainActive; }
        public bool IsSubdomainCertificateRequired() { return SubdomainCertificateRequired; }
    }
}
