/*
 * Static helpers that post through a NorsaviaResource envelope: a specialty check for a drug and
 * an enrollment start. Both read settings from one TransmissionConfiguration row through a child
 * ObjectContext. Each builds a new HttpClient per call and skips the call when the partner is
 * missing or inactive or the URL is blank. The envelope names the target path, action, environment
 * and headers, and the inner content travels as its Body string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using cyviRix.Framework.NeoWrapper;
using cyviRix.FrameworkBO.WebServices.RestClients.SureScripts.JsonObjects;
using cyviRix.FrameworkBO.WebServices.RestClients.SureScripts.JsonResponseObjects;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Newtonsoft.Json;
using RestClients.ActX.JsonObjects;

namespace cyviRix.FrameworkBO.WebServices.RestClients.SureScripts
{
    public class SureScriptsRepository
    {
        /// <summary>
        /// Returns null when it cannot decide: no spi, no ndc and no rxcui, disabled settings, or a
        /// send exception. Returns false on a non-success status, otherwise the first row's
        /// IsSpecialty.
        /// </summary>
        public static bool? CheckIsSpecialty(ObjectContext objContext, string ndc, string rxcui, string spi)
        {
            if (string.IsNullOrEmpty(spi))
            {
                return null;
            }

            // Either code is enough; both blank means there is nothing to look up.
            if (string.IsNullOrEmpty(ndc) && string.IsNullOrEmpty(rxcui))
            {
                return null;
            }

            var client = GetClient();
            var connectionSettings = GetConnectionSettings(objContext);

            if (connectionSettings.Enabled && !string.IsNullOrWhiteSpace(connectionSettings.Url))
            {
                //Creates the HttpRequestMessage
                var request = new HttpRequestMessage(HttpMethod.Post, connectionSettings.Url);

                // A one-item array, so the body is a JSON array even for a single lookup. For
                // example, ndc "x" gives [{"NDC":"x","RXCUI":null}].
                LookupDto[] lookUpList = new LookupDto[]
                {
                    new LookupDto
                    {
                       NDC =  ndc,
                       RXCUI = rxcui
                    }
                };

                string contentType = "application/json";

                //Adds headers
                string authToken = System.Convert.ToBase64String(System.Text.ASCIIEncoding.ASCII.GetBytes(connectionSettings.Username + ":" + connectionSettings.Password));
                // Inner headers carry Basic credentials, the JSON content type, and x-sender-uid
                // as D- plus the spi. Credentials are username and password joined by a colon,
                // ASCII-encoded, then Base64, so u and p give dTpw; spi 123 gives D-123.
                NorsaviaResource cp = new NorsaviaResource
                {
                    Body = JsonConvert.SerializeObject(lookUpList),
                    Resource = "/sdis/api/v0/lookup",
                    Method = "POST",
                    Action = "lookup",
                    Async = "true",
                    Environment = connectionSettings.Environment,
                    Service = connectionSettings.Service,
                    Headers = new List<HeaderInfo>
                    {
                        new HeaderInfo{Key = "Authorization", Value = "Basic " + authToken},
                        new HeaderInfo{Key = "Content-Type", Value = contentType},
                        new HeaderInfo{Key = "x-sender-uid", Value = "D-" + spi},
                    }
                };

                // The envelope is serialized with the lookup array already embedded in Body, so
                // the outer JSON holds that array as an escaped string.
                var payload = JsonConvert.SerializeObject(cp);

                request.Content = new StringContent(payload, Encoding.UTF8, contentType);

                HttpResponseMessage res = null;
                try
                {
                    res = client.SendAsync(request).Result;
                    // An endpoint that answers with a non-success status yields false, while a
                    // thrown exception yields null.
                    if (!res.IsSuccessStatusCode)
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // Send failures reach here through Result, wrapped in an AggregateException,
                    // and are logged before returning null.
                    global::FrameworkBO.MobileLogging.MobileLogger.Current.Error("Exception when performing lookup from SureScriptsRepository", ex);
                    return null;
                }

                var jstring = res.Content.ReadAsStringAsync().Result;
                // The cast works only because Json.NET builds a List for an IEnumerable target; an
                // empty array or a null body gives false.
                var ret = (List<LookupResponseDto>)JsonConvert.DeserializeObject<IEnumerable<LookupResponseDto>>(jstring);

                return ret?.FirstOrDefault()?.IsSpecialty ?? false;
            }

            return null;
        }


        /// <summary>
        /// Posts the XML content unchanged as the envelope Body. Returns the response body on
        /// success, the status code name on failure, the exception message on error, and an empty
        /// string when disabled.
        /// </summary>
        public static string PostInitiateEnrollment(ObjectContext objContext, string content)
        {
            var client = GetClient();
            var connectionSettings = GetConnectionSettings(objContext);

            if (connectionSettings.Enabled && !string.IsNullOrWhiteSpace(connectionSettings.Url))
            {
                //Creates the HttpRequestMessage
                var request = new HttpRequestMessage(HttpMethod.Post, connectionSettings.Url);
                string contentType = "text/xml";

                NorsaviaResource cp = new NorsaviaResource
                {
                    Body = content,
                    Resource = "/SPOmsg/api/v0/initiate-enrollment",
                    Method = "POST",
                    Action = "initiate-enrollment",
                    Async = "true",
                    Environment = connectionSettings.Environment,
                    Service = connectionSettings.Service,
                    Headers = new List<HeaderInfo>{

                        new HeaderInfo{Key = "Content-Type", Value = contentType},
                    }
                };

                var payload = JsonConvert.SerializeObject(cp);

                request.Content = new StringContent(payload, Encoding.UTF8, contentType);

                HttpResponseMessage res = null;
                try
                {
                    res = client.SendAsync(request).Result;
                    if (!res.IsSuccessStatusCode)
                    {

                        // HttpStatusCode.ToString gives the enum name, so 500 becomes
                        // InternalServerError.
                        return res.StatusCode.ToString();
                    }
                    else
                    {
                        return res.Content.ReadAsStringAsync().Result;
                    }
                }
                catch (Exception ex)
                {
                    // The exception is neither logged nor rethrown; its message is returned as the
                    // result.
                    return ex.Message;
                }
            }

            return "";
        }
        /// <summary>
        /// Always returns an instance. With no config row, every field keeps its default, so
        /// Enabled is false and Url and Environment are null.
        /// </summary>
        private static SureScriptsConnectionSettings GetConnectionSettings(ObjectContext objContext)
        {
            SureScriptsConnectionSettings ret = new SureScriptsConnectionSettings();
            // The child context is disposed at the end of the block, so only the values assigned
            // into ret leave it.
            using (var ctx = ObjectContextFactory.CreateChildContext(objContext, nameof(SureScriptsRepository)))
            {
                var config = ctx.GetObjectFromTable<TransmissionConfiguration>(SystemGuid.TransmissionConfigurationSpecialtyPatientOnboard);
                ret.Enabled = config?.IntegrationPartner != null && !config.IntegrationPartner.Inactive;
                ret.Username = config?.NorsaviaUsername;
                ret.Password = config?.NorsaviaPassword;
                ret.Service = config?.TransmissionType;
                // TestMode selects both the URL and the environment label: true gives the test URL
                // with TEST, false the production URL with PROD.
                if (config != null && config.TestMode)
                {
                    ret.Url = config.TestDralanoVaultSyncURL;
                    ret.Environment = "TEST";
                }
                else if (config != null && !config.TestMode)
                {
                    ret.Url = config.DralanoVaultSyncURL;
                    ret.Environment = "PROD";
                }
            }
            return ret;
        }

        /// <summary>
        /// Each call builds a new HttpClient over a new WebRequestHandler; no instance is shared
        /// between calls.
        /// </summary>
        private static HttpClient GetClient()
        {
            var handler = new WebRequestHandler();

            var client = new HttpClient(handler);
            return client;
        }
    }
}
