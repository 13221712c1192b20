/*
 * Asks the remote service for a visit's prescription coupon codes with a GET. It returns the
 * pending task of the raw response and leaves the status check and body reading to the caller.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using cyviRix.Framework.Context;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Dralano
{
    public class VisitEduFormRepository : DralanoRepositoryBase
    {
        public VisitEduFormRepository(IClientRuntimeContext crt)
            : base(crt)
        {
        }

        public Task<HttpResponseMessage> SendRXCouponCodesToPortal(Guid visitUid)
        {
            // The leading slash makes the path resolve from the host root of BaseAddress, so any
            // path segments in the base address are dropped.
            var url = string.Format("/api/v1/partner/rxcoupon/{0}", visitUid);
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            return httpClient.SendAsync(request);
        }
    }
}
