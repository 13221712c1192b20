/*
 * Fetches care plan data for a patient from the remote service with blocking GET requests. Each
 * method builds a URL from the base address and ids, sends it and reads the body. The body is
 * deserialized only on HTTP 200; any other status yields a new empty DTO instead of null or an
 * exception.
 */
using System;
using System.Net;
using System.Net.Http;
using AppService.Core.Models.CarePlan;
using cyviRix.Framework.Context;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Dralano
{
public class PatientCarePlanRestRepository : DralanoRepositoryBase
{
    public PatientCarePlanRestRepository(ClientRuntimeContext crt)
        : base(crt)
    {
        }

    public CarePlanListDto GetCarePlanList(Guid patientUid, Guid? visitUid)
    {
        // A null visitUid becomes an empty string in the interpolation, so the URL ends in
        // "careplanlist/".
        var url = $"{GetBaseAddress()}api/v1/patients/{patientUid}/careplanlist/{visitUid}";
        var request = new HttpRequestMessage(HttpMethod.Get, url);
        var response = httpClient.SendAsync(request).Result;
        var body = response.Content.ReadAsStringAsync().Result;

        if (response.StatusCode == HttpStatusCode.OK)
        {
            return JsonConvert.DeserializeObject<CarePlanListDto>(body);
        }

        // A failed call returns an empty object rather than null, so a null check cannot tell it
        // apart from a real empty result.
        return new CarePlanListDto();
    }

    public CarePlanDto GetCarePlan(Guid patientUid, Guid careplanUid, Guid? visitUid)
    {
        // With a null visitUid this URL ends with a slash after careplanUid.
        var url = $"{GetBaseAddress()}api/v1/patients/{patientUid}/careplan/{careplanUid}/{visitUid}";
        var request = new HttpRequestMessage(HttpMethod.Get, url);
        var response = httpClient.SendAsync(request).Result;
        var body = response.Content.ReadAsStringAsync().Result;

        if (response.StatusCode == HttpStatusCode.OK)
        {
            return JsonConvert.DeserializeObject<CarePlanDto>(body);
        }

        return new CarePlanDto();
    }

    public CarePlanDto GetCarePlanVisitChanges(Guid patientId, Guid carePlanId, Guid visitId)
    {
        // Here the visit id is required, and the path ends with "changes" after it.
        var url = $"{GetBaseAddress()}api/v1/patients/{patientId}/careplan/{carePlanId}/{visitId}/changes";
        var request = new HttpRequestMessage(HttpMethod.Get, url);
        var response = httpClient.SendAsync(request).Result;
        var body = response.Content.ReadAsStringAsync().Result;

        if (response.StatusCode == HttpStatusCode.OK)
        {
            return JsonConvert.DeserializeObject<CarePlanDto>(body);
        }

        return new CarePlanDto();
    }

    private string GetBaseAddress()
    {
        // A slash is added only when BaseAddress lacks one, which the base constructor already
        // prevents.
        return httpClient.BaseAddress?.ToString() + (httpClient.BaseAddress.ToString().EndsWith("/") ? string.Empty : "/");
    }
}
}
