/*
 * Builds browser links for INR ordering and reporting. Each builder first asks the security-token
 * client for a token and returns an empty string when none comes back. The order link combines a
 * fresh order id, data from the visit (gender, rendering and supervising providers), the first
 * practice name, and fixed placeholder markers for fields left to the user. The report link
 * appends a provider or order id to the report base. Encode supplies the placeholder when a value
 * is empty.
 */
using System;
using System.DirectoryServices;
using System.Linq;
using System.Runtime.InteropServices;
using System.Web;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System.Text;


namespace FrameworkBO.Util.DiagnosisOne
{
    public class INRWeb
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used; both builders read it, so callers
        /// need the INRParams constructor.
        /// </summary>
        private readonly INRParams wfp;
        private const string REQUIRED = "??????";
        private const string REQDATE = "??/??/????";
        private const string NA = "NA";
        private const string NAP = "Not Applicable";

        public INRWeb() { }

        public INRWeb(INRParams args)
        {
            this.wfp = args;
        }

        public string GenerateINROrderUrl(ObjectContext objContext)
        {
            StringBuilder urlSB = new StringBuilder();

            // get security token from security service
            string securityToken = string.Empty;
            AlerePesClient pesClient = new AlerePesClient();
            // The order link gets its token with the token-generator credentials, whereas the
            // report link uses Username and Password.
            securityToken = pesClient.GenerateSecurityToken(wfp.OAuthPath, wfp.TokenGeneratorUsername, wfp.TokenGeneratorPassword, wfp.EntId);

            string prescribingPhysicianName = string.Empty;
            string prescribingProviderNPI = string.Empty;

            if (!string.IsNullOrEmpty(securityToken))
            {
                // Format "N" gives 32 hex digits with no hyphens.
                string orderID = Guid.NewGuid().ToString("N");             
                VisitFactory visitFactory = new VisitFactory(objContext);
                Visit visit = visitFactory.FindObject(wfp.VisitUid);
                PracticeSettingsFactory practiceSettingsFactory = new PracticeSettingsFactory(objContext);
                IEntityObjectList<PracticeSettings> practiceSettingsList = practiceSettingsFactory.FindAllObjects();

                // The base must already end with its query separator, because the first parameter
                // follows it directly.
                urlSB.Append(wfp.BaseINROrderUrl);
                urlSB.Append("enterpriseId=" + HttpUtility.UrlEncode(wfp.EntId));
                urlSB.Append("&Token=" + HttpUtility.UrlEncode(securityToken));
                urlSB.Append("&orderId=" + HttpUtility.UrlEncode(orderID));

                // Patient identity fields are sent as placeholder markers with a label, not as
                // patient data.
                urlSB.Append("&pMRN=" + REQUIRED + " MRN");
                urlSB.Append("&pGivenName=" + REQUIRED + " FIRST NAME");
                urlSB.Append("&pMiddleInitial=" + REQUIRED + " MI");
                urlSB.Append("&pLastName=" + REQUIRED + " LAST NAME");
                urlSB.Append("&pDOB=" + REQDATE);

                // Assumes the visit is found and has a patient, person, gender and rendering
                // provider; if any of these is missing, this throws.
                urlSB.Append("&pGender=" + Encode(visit.Patient.Person.Gender.ANSICode));
                prescribingPhysicianName = visit.RenderingProvider.Person.FirstName + " " + visit.RenderingProvider.Person.LastName;
                prescribingProviderNPI = visit.RenderingProvider.NPI;

                urlSB.Append("&prescribingPhysicianName=" + Encode(prescribingPhysicianName));
                urlSB.Append("&providerId=" + prescribingProviderNPI);
                // Needs at least one practice settings row, because index 0 is read without a
                // check.
                urlSB.Append("&practiceId=" + Encode(practiceSettingsList[0].Name));

                string managingPhysName;
                if (visit.SupervisingProvider != null) 
                {
                    managingPhysName = visit.SupervisingProvider.Person.FirstName + " " + visit.SupervisingProvider.Person.LastName;
                    urlSB.Append("&managingPhysicianName=" + Encode(managingPhysName));
                }
                else 
                {
                    urlSB.Append("&managingPhysicianName=" + REQUIRED + " MANAGING PHYSICIAN - IF DIFFERENT");
                }

                urlSB.Append("&PlanID=" + REQUIRED);
                urlSB.Append("&PlanName=" + REQUIRED);
                urlSB.Append("&CompanyID=" + REQUIRED);
                urlSB.Append("&CompanyStreetAddress=" + REQUIRED);
                urlSB.Append("&CompanyCity=" + REQUIRED);
                urlSB.Append("&CompanyStateOrProvince=" + REQUIRED);
                urlSB.Append("&CompanyZip=" + REQUIRED);
                urlSB.Append("&CompanyCountry=" + REQUIRED);
                // Appended as given, without Encode.
                urlSB.Append("&EULAACCEPTDATE=" + wfp.EULAAcceptanceDate);
            }          

            return urlSB.ToString();
        }

        public string GenerateINRReportUrl(ObjectContext objContext, Provider provider, string orderID, INRReportType rptType)
        {
            StringBuilder urlSB = new StringBuilder();
            
            // get security token from security service
            string securityToken = string.Empty;
            AlerePesClient pesClient = new AlerePesClient();
            securityToken = pesClient.GenerateSecurityToken(wfp.OAuthPath, wfp.Username, wfp.Password, wfp.EntId);
                        
            if (!string.IsNullOrEmpty(securityToken))
            {
                var pValue = string.Empty;
                // ProviderReport adds the provider NPI, and OrderReport adds the order id. Any
                // other type yields a link with only the token and the enterprise id. The provider
                // is read only in the ProviderReport case.
                switch(rptType)
                {
                    case INRReportType.ProviderReport:
                        pValue = "&ProviderID=" + provider.NPI;
                        break;
                    case INRReportType.OrderReport:
                        pValue = "&OrderID=" + orderID;
                        break;
                    default:
                        break;
                }

                // Ids are appended without url encoding, unlike the order link.
                urlSB.Append(wfp.BaseINRReportUrl + "&Token=" + HttpUtility.UrlEncode(securityToken) + "&EnterpriseID=" + wfp.EntId + pValue);
            }
            return urlSB.ToString();
        }

        /// <summary>
        /// Example: "A B" becomes "A+B"; an empty source with substitution "X" gives "X"; when both
        /// are empty, the result is the placeholder marker.
        /// </summary>
        private string Encode(string source, string substitution = null)
        {
            var retVal = string.Empty;
            if (!string.IsNullOrEmpty(source))
            {
                retVal = HttpUtility.UrlEncode(source);
            }
            else if(!string.IsNullOrEmpty(substitution))
            {
                retVal = HttpUtility.UrlEncode(substitution);
            }
            else
            {
                retVal = REQUIRED;
            }
            return retVal;
        }
    }
}
