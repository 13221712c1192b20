/*
 * Sends a PUT to release the group lock for an instance, blocking until the reply arrives. It
 * returns true only on HTTP 200.
 */
using System;
using System.Net;
using System.Net.Http;
using cyviRix.Framework.Context;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Dralano
{
public class LockRestRepository : DralanoRepositoryBase
{
    public LockRestRepository(ClientRuntimeContext crt)
        : base(crt)
    {
        }

    public bool PutGroupUnlock(Guid instanceId)
    {
        var url = $"{GetBaseAddress()}api/v1/locks/groupunlock/{instanceId}";
        var request = new HttpRequestMessage(HttpMethod.Put, url);
        var response = httpClient.SendAsync(request).Result;
        var body = response.Content.ReadAsStringAsync().Result;


        return response.StatusCode == HttpStatusCode.OK;
    }

    private string GetBaseAddress()
    {
        // A slash is added only if missing; because the base constructor already ensures one, this
        // normally returns the address unchanged.
        return httpClient.BaseAddress?.ToString() + (httpClient.BaseAddress.ToString().EndsWith("/") ? string.Empty : "/");
    }
}
}
