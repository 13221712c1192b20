/*
 * Contract for the same cached reads, except that the license pair's tuple elements are named
 * username and Password for callers.
 */
using System.Threading.Tasks;
using cyviRix.Framework.Interfaces;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces.Caching
{

    public interface ILPPCache
    {
        Task<bool> ImoStandaloneEnabled(Lazy<ObjectContext> oc, bool defaultValue = false);
        Task<string> TerminologyStandaloneAuthorization(Lazy<ObjectContext> oc);
        Task<(string username, string Password)> FoxitLicense(IDisposableLazy<ObjectContext> oc);
    }
}
