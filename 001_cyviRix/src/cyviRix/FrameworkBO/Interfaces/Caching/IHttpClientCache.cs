/*
 * Contract for getting the terminology HttpClient. The lazy context lets an implementation create
 * it only when it is needed.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.Caching
{

    public interface IHttpClientCache
    {
        Task<HttpClient> TerminologyClient(Lazy<ObjectContext> oc, bool useStandaloneService);
    }
}
