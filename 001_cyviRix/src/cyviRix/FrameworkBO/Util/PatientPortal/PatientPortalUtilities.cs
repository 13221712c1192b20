/*
 * Calls a job-server web API to remove or replace a client's patient-portal background image. Each
 * method opens an object context only to look up the client id and the job server base URL through
 * MobileUtil. It then builds the request URL with the caller's auth token and the runtime mobile
 * API key as query parameters and waits on the task's Result, so the call is synchronous. Only
 * HTTP 200 counts as success; any other status returns false, and a failed request surfaces as an
 * exception from Result.
 */
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Util.MobileUtils;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Text;
using cyviRix.Framework.Interfaces;
using System.Net.Http;
using System.Net;
using Neo.Framework;
using System.Web.Script.Serialization;
using System.Data.Sql;
using System.Data.SqlClient;
using cyviRix.Prm.BusinessObject.NonEntityObjects;
using cyviRix.Prm.BusinessObject.NonEntityObjects.Features;

namespace cyviRix.FrameworkBO.Util.PatientPortal
{
    /// <summary>
    /// Holds no state; each call creates its own context and HttpClient.
    /// </summary>
    public class PatientPortalUtilities
    {
        public bool DeletePatientPortalBackground(IDBContext dbContext, string authToken)
        {
            using (ObjectContext context = dbContext.GetObjectContext("DeletePatientPortalBackground", true))
            {
                string clientId = new MobileUtils.MobileUtil().GetClientId(context);

                string jobServerWebApiBaseUrl = new MobileUtils.MobileUtil().GetJobServerWebApiBaseUrl(context);
                // For delete, the client id goes in the URL path; the update call sends it in the
                // JSON body instead.
                string url = $"{jobServerWebApiBaseUrl}/api/v1/portal-background/{clientId}/?Auth-Token={authToken}&ApiKey={ServerRuntimeContext.CurrentRuntimeContext.MobileAPIKey}";

                using (HttpClient httpClient = new HttpClient())
                {
                    // Blocks the calling thread until the DELETE completes.
                    var deleteResult = httpClient.DeleteAsync(url).Result;
                    // Any status other than 200, including other 2xx codes such as 204, yields
                    // false.
                    if (deleteResult.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }

        public bool UpdatePatientPortalBackground(IDBContext dbContext, string authToken, byte[] imageBytes)
        {
            using (ObjectContext context = dbContext.GetObjectContext("DeletePatientPortalBackground", true))
            {

                // The whole image is sent as one base64 string, which is about a third larger than
                // the raw bytes; a null imageBytes makes Convert throw.
                var bytesAsBase64 = Convert.ToBase64String(imageBytes);
                var clientId = new MobileUtils.MobileUtil().GetClientId(context);
                var jobServerWebApiBaseUrl = new MobileUtils.MobileUtil().GetJobServerWebApiBaseUrl(context);
                var url = $"{jobServerWebApiBaseUrl}/api/v1/portal-background/?Auth-Token={authToken}&ApiKey={ServerRuntimeContext.CurrentRuntimeContext.MobileAPIKey}";


                var putBackgroundDto = new BackgroundUpdateRequestDto
                {
                    ClientId = clientId,
                    Base64Image = bytesAsBase64
                };

                // Raises the serializer's default length cap to 10,000,000 characters so a large
                // base64 image fits; a longer JSON string makes Serialize throw.
                var javaScriptSerializer = new JavaScriptSerializer()
                {
                    MaxJsonLength = 10000000
                };
                var jsonString = javaScriptSerializer.Serialize(putBackgroundDto);
                using (HttpClient httpClient = new HttpClient())
                {
                    // The body is sent as UTF-8 JSON in the PUT request.
                    var strContent = new StringContent(jsonString, Encoding.UTF8, "application/json");

                    var updateResult = httpClient
                         .PutAsync(url, strContent).Result;
                    if (updateResult.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Payload shape for the PUT; the property names become the JSON keys ClientId and
        /// Base64Image.
        /// </summary>
        public class BackgroundUpdateRequestDto
        {
            public string ClientId { get; set; }

            public string Base64Image { get; set; }
        }
    }
}
