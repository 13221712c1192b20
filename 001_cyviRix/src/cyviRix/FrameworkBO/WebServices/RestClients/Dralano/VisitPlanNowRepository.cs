/*
 * Reads and updates visit plans on the remote service using blocking calls. The two read methods
 * GET plan lists and return an empty list for any status other than 200. UpdatePlan PUTs the plan
 * as JSON and throws on failure. All URLs start from the base address, which ends with a slash,
 * followed by the shared API version.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Http.Headers;
using System.Net.Http;
using Newtonsoft.Json;
using cyviRix.Framework.Context;
using Neo.Core;
using AppService.Core.Models.FNC.Plan;
using System.Net;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Dralano
{
    public class VisitPlanNowRepository : DralanoRepositoryBase
    {
        public VisitPlanNowRepository(IClientRuntimeContext crt)
            : base(crt)
        {
        }

        public IList<PlanDto> GetPlanList(Guid patientUid, Guid visitUid, NeoDate visitDate, Guid providerUid)
        {
            // The visit date goes into the path as the string NeoDate produces for the
            // "MM-dd-yyyy" format.
            var url = $"{httpClient.BaseAddress}api/{ServerApiVersion}/fnc/plan/{patientUid}/{visitUid}/{visitDate.ToString("MM-dd-yyyy")}/{providerUid}";
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            var response = httpClient.SendAsync(request).Result;
            var body = response.Content.ReadAsStringAsync().Result;

            if (response.StatusCode == HttpStatusCode.OK)
            {
                // A 200 reply whose body is the JSON literal null deserializes to null, so only a
                // non-200 status reliably gives a non-null empty list.
                return JsonConvert.DeserializeObject<IList<PlanDto>>(body);
            }
            return new List<PlanDto>();
        }

        public IList<PlanDto> GetPlans(Guid patientUid, Guid visitUid)
        {
            // GetPlans and UpdatePlan use this same URL and differ only in the HTTP method.
            var url = $"{httpClient.BaseAddress}api/{ServerApiVersion}/patients/{patientUid}/fnc/{visitUid}/plan";
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            var response = httpClient.SendAsync(request).Result;
            var body = response.Content.ReadAsStringAsync().Result;

            if (response.StatusCode == HttpStatusCode.OK)
            {
                return JsonConvert.DeserializeObject<IList<PlanDto>>(body);
            }
            return new List<PlanDto>();
        }

        public void UpdatePlan(Guid patientUid, Guid visitUid, PlanDto plan)
        {
            var url = $"{httpClient.BaseAddress}api/{ServerApiVersion}/patients/{patientUid}/fnc/{visitUid}/plan";
            var request = new HttpRequestMessage(HttpMethod.Put, url);
            var strPlanDto = JsonConvert.SerializeObject(plan);
            request.Content = new StringContent(strPlanDto, Encoding.UTF8, "application/json");
            // A non-success response status is raised to the caller as an exception.
            var response = httpClient.SendAsync(request).Result;
            var body = response.Content.ReadAsStringAsync().Result;
            // Any 2xx status passes here, whereas the read methods accept only exactly 200.
            response.EnsureSuccessStatusCode();
        }

    }
}
