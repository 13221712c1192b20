namespace FrameworkBO.Server.IMO.IPL
{
    /// <summary>
    /// The IPL service address for the partner's mode (test or production) and the partner's state.
    /// </summary>
    public class IPLRequestURL
    {
        public string URLRequest { get; set; }
        public bool IntegrationParterNotSet { get; set; }
        public bool IntegrationParterInactive { get; set; }
    }
}
