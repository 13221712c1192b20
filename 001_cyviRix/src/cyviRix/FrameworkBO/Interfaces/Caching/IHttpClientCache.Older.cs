/*
 * Contract for getting a terminology API HttpClient, where a flag chooses the standalone service
 * or the normal one.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.Caching
{
    public interface IHttpClientCache
    {
        Task<HttpClient> TerminologyClient(System.Lazy<ObjectContext> oc, bool useStandaloneService);
    }
}
