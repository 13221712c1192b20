namespace cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.DTO
{
    /// <summary>
    /// A client resource of the Cloverleaf discovery server, with the courier and courier server
    /// instance it was given.
    /// </summary>
    public class CloverleafDiscoveryClientResourceResponseDto
    {
        public string ClientResourceID { get; set; }
        public string ExternalClientID { get; set; }
        public CloverleafDiscoveryCourierDto Courier { get; set; }
        public CloverleafDiscoveryCourierServerInstanceDto CourierServerInstance { get; set; }
    }

    public class CloverleafDiscoveryCourierDto
    {
        public string CourierName { get; set; }
    }

    public class CloverleafDiscoveryCourierServerInstanceDto
    {
        public string CourierServerInstanceURI { get; set; }
        public string CourierServerInstanceRegistrationPort { get; set; }
    }
}
