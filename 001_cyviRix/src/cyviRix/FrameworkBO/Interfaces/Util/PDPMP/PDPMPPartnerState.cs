namespace cyviRix.FrameworkBO.Interfaces.Util.PDPMP
{
    /// <summary>
    /// One state a partner serves, with the login used for it.
    /// </summary>
    public class PDPMPPartnerState
    {
        public string Abbreviation { get; set; }
        public string Name { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
