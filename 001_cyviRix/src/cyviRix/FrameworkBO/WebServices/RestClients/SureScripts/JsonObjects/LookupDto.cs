namespace cyviRix.FrameworkBO.WebServices.RestClients.SureScripts.JsonObjects 
{
    /// <summary>
    /// One drug key; either NDC or RXCUI may be null.
    /// </summary>
    public class LookupDto
    {
        public string NDC {get;set;}
        public string RXCUI { get; set; }
    }
}
