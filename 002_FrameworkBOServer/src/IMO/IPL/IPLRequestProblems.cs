namespace FrameworkBO.Server.IMO.IPL
{
    /// <summary>
    /// One problem of the list sent to IMO; Code carries the problem history row's uid.
    /// </summary>
    public class IPLRequestProblems
    {
        public string Code { get; set; }
        public string FreeText { get; set; }
        public string ImoLexicalId { get; set; }
        public string OnsetDate { get; set; }
        public string EntryDate { get; set; }
    }
}
