/*
 * Carries credentials, endpoint bases, the visit and the EULA date into INRWeb. The order path
 * fills BaseINROrderUrl and the date; the report path fills BaseINRReportUrl instead.
 */
namespace FrameworkBO.Util.DiagnosisOne
{
    public class INRParams
    {
        public string Username {get;set;}
        public string Password {get;set;}
        public string OAuthPath {get;set;}
        public string EntId {get;set;}
        public System.Guid VisitUid {get;set;}
        public string BaseINROrderUrl {get;set;}
        public string BaseINRReportUrl { get; set; }
        public string EULAAcceptanceDate { get; set; } 
        public string TokenGeneratorUsername { get; set; }
        public string TokenGeneratorPassword { get; set; }
    }
}
