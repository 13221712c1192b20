/*
 * Declares the Valvivex request helpers. Every helper takes the same address parts (root URL,
 * version tag, token and API tag). BuildUrl and GetAsync also take a dictionary of parameters, and
 * only PostAsync carries a body object. The three HTTP helpers wrap their reply in a
 * CgmConnectResponse.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FrameworkBO.Server.Connect.Providers.VALVIVEX.Utilities
{
    public interface IValvivexConnectUtilities
    {
        BuildUrlResponse BuildUrl(string apiRootUrl, string versionTag, string token, string apiTag, Dictionary<string, string> parameters);

        Task<CgmConnectResponse> DeleteAsync(string apiRootUrl, string versionTag, string token, string apiTag);

        Task<CgmConnectResponse> PostAsync(string apiRootUrl, string versionTag, string token, string apiTag, object value);

        Task<CgmConnectResponse> GetAsync(string apiRootUrl, string versionTag, string token, string apiTag, Dictionary<string, string> parameters);
    }
}
