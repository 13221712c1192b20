/*
 * Declares an asynchronous PDPMPReport request built from a service site, patient, provider,
 * practice settings, two claim format values and a list of states.
 */
using cyviRix.Prm.BusinessObject;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Interfaces.Util.PDPMP
{
    public interface IPDPMPPartnerService
    {
        Task<PDPMPReport> GetReport(
            ListServiceSite serviceSite,
            Patient patient,
            Provider provider,
            PracticeSettings practiceSettings,
            ClaimFormatValue cfvRole,
            ClaimFormatValue cfvStateLicense,
            List<string> statesList);
    }
}
