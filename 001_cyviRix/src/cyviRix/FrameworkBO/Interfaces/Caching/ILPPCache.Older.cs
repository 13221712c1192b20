/*
 * Contract for cached product-parameter reads: a standalone-enabled flag with a default, the
 * terminology standalone authorization, and a license pair returned as an unnamed tuple.
 */
using System;
using System.Threading.Tasks;
using cyviRix.Framework.Interfaces;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.Caching
{
    public interface ILPPCache
    {
        Task<bool> ImoStandaloneEnabled(System.Lazy<ObjectContext> oc, bool defaultValue = false);
        Task<string> TerminologyStandaloneAuthorization(System.Lazy<ObjectContext> oc);
        Task<(string, string)> FoxitLicense(IDisposableLazy<ObjectContext> oc);
    }
}
