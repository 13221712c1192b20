namespace FrameworkBO.Server.IMO.IPL
{
    /// <summary>
    /// The body posted to IMO's problem list service: the problems, the patient and user they are
    /// for, whether to clean them, and where to post it.
    /// </summary>
    public class IPLRequestBody
    {
        public bool Clean { get; set; }
        public IPLRequestProperties Properties { get; set; }
        public IPLRequestProblems[] Problems { get; set; }
        public IPLRequestURL IPLURLContent { get; set; }
    }
}
