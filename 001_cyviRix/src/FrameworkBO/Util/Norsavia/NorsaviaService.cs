/*
 * Posts a request object as UTF-8 JSON to a remote endpoint and returns the raw HTTP response.
 * Both overloads look up an HttpClient in the Dralano cache under the cache key joined with the
 * base URL. When none is found they create one and store it under a forever-disposable policy, so
 * later calls with the same pair reuse that client. One overload takes the base URL directly; the
 * other reads it from the first TransmissionConfiguration whose TransmissionType equals the cache
 * key.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using AppService.Caching.InMemory;
using AppService.Core.Models.NotificationService;
using FrameworkBO.Util.EmailService;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Newtonsoft.Json;

namespace FrameworkBO.Util.Norsavia
{
  public class NorsaviaService : INorsaviaService
  {
    /// <summary>
    /// Holds the HttpClient instances that are reused across calls, keyed by cache key plus base
    /// URL.
    /// </summary>
    private readonly IDralanoCache _dralanoCache;
    private const string Norsavia = "NorsaviaService";

    public NorsaviaService()
    {
      _dralanoCache = new DralanoCache();
    }

    /// <summary>
    /// Builds a client whose BaseAddress is the given absolute URL, using the handler when one is
    /// supplied. A null, relative or malformed URL makes Uri.TryCreate fail, and a bare Exception
    /// is thrown before any request is sent.
    /// </summary>
    private HttpClient GetClientFromBaseUrl(string baseUrl, string _httpClientCacheKey, WebRequestHandler handler)
    {
      var httpClient = handler == null ? new HttpClient() : new HttpClient(handler);
      Uri baseAddress;
      if (!Uri.TryCreate(baseUrl, UriKind.Absolute, out baseAddress))
      {
        throw new System.Exception();
      }
      httpClient.BaseAddress = baseAddress;
      return httpClient;
    }

    /// <summary>
    /// Works like GetClientFromBaseUrl, but resolves the URL through GetBaseUrl. When no
    /// configuration row matches, the URL is null and the bare Exception is thrown.
    /// </summary>
    private HttpClient GetClient(ObjectContext oc, string _httpClientCacheKey)
    {
      var httpClient = new HttpClient();
      var baseUrl = GetBaseUrl(oc, _httpClientCacheKey);
      Uri baseAddress;
      if (!Uri.TryCreate(baseUrl, UriKind.Absolute, out baseAddress))
      {
        throw new System.Exception();
      }
      httpClient.BaseAddress = baseAddress;
      return httpClient;
    }
    /// <summary>
    /// Because the method is async, a null request surfaces as an ArgumentNullException in the
    /// returned task rather than at the call. For example, key "K" with base URL "U" caches the
    /// client under "KU".
    /// </summary>
    public async Task<HttpResponseMessage> SendNorsaviaMessage(RequestDto request,string baseUrl, string _httpClientCacheKey, bool ingoreCertificate = false)
    {
      if (request == null)
        throw new ArgumentNullException("request");

      var client = _dralanoCache.Get<HttpClient>(_httpClientCacheKey + baseUrl);
      if (client == null)
      {
        client = GetClientFromBaseUrl(baseUrl, _httpClientCacheKey, null);
        _dralanoCache.Add(_httpClientCacheKey + baseUrl, client, DralanoCache.GetForeverDisposableCachePolicy());
      }

      var json = JsonConvert.SerializeObject(request);
      // The request targets the client's BaseAddress itself, so the full endpoint path must
      // already be part of the base URL.
      var httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, client.BaseAddress);
      httpRequestMessage.Content = new StringContent(json, Encoding.UTF8, "application/json");
      var t = await client.SendAsync(httpRequestMessage);
      return t;
    }

    /// <summary>
    /// This overload is not async: a null request throws straight away, and the SendAsync task goes
    /// back to the caller unawaited.
    /// </summary>
    public Task<HttpResponseMessage> SendNorsaviaMessage(RequestDto request, ObjectContext oc, string _httpClientCacheKey)
    {
      if (request == null)
        throw new ArgumentNullException("request");

      // The URL is part of the cache key, so a changed configuration URL gets a new client instead
      // of reusing the one cached for the old address.
      var baseUrl = GetBaseUrl(oc, _httpClientCacheKey);
      var client = _dralanoCache.Get<HttpClient>(_httpClientCacheKey + baseUrl);
      if (client == null)
      {
        client = GetClient(oc, _httpClientCacheKey);
        _dralanoCache.Add(_httpClientCacheKey + baseUrl, client, DralanoCache.GetForeverDisposableCachePolicy());
      }

      var json = JsonConvert.SerializeObject(request);
      var httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, client.BaseAddress);
      httpRequestMessage.Content = new StringContent(json, Encoding.UTF8, "application/json");
      return client.SendAsync(httpRequestMessage);
    }


    /// <summary>
    /// Fetches at most one TransmissionConfiguration whose TransmissionType matches the key, with
    /// auto-save suppressed. Returns its DralanoVaultURL, or null when nothing matches.
    /// </summary>
    private string GetBaseUrl(ObjectContext oc, string _httpClientCacheKey)
    {
      var qualifier = Qualifier.Format("TransmissionType= {0}", _httpClientCacheKey);
      var fetchSpecification = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(TransmissionConfiguration), true))
      {
        Qualifier = qualifier,
        FetchLimit = 1
      };
      var transmissionConfiguration = (TransmissionConfiguration)oc.GetObject(fetchSpecification, GetObjectsRules.SuppressAutoSave);

      return transmissionConfiguration == null ? null : transmissionConfiguration.DralanoVaultURL;
    }
  }
}
