/*
 * Resolves the prescription platform's base URL from database configuration and caches it in a
 * static field. It also provides generic helpers that send bearer-authenticated GET, POST and PUT
 * requests and turn JSON responses into typed objects. Callers build request URLs from the
 * resolved base and pass their own security key to each helper. The two enum helpers split a
 * flags-style ServiceLevel or SpecialtyType value into the individual members whose bits it
 * contains.
 */
using Dralerex.Prescribe.Models.ServiceContracts.Directory;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Neo.Core;



namespace FrameworkBO.Server.PlatformRx
{
    public class PlatformRxUtil
    {
        public const bool VALIDATE_IDENTITY_CONST = true;
        /// <summary>
        /// Static and writable, so unlike the constant above it can be changed at run time; it
        /// starts equal to that constant.
        /// </summary>
        public static bool VALIDATE_IDENTITY = VALIDATE_IDENTITY_CONST;
        /// <summary>
        /// Process-wide cache shared by every caller of PlatformRxUrl; it stays unset until a
        /// lookup succeeds, and reset clears it.
        /// </summary>
        private static string _platformRxUrl = null;
        /// <summary>
        /// Returns the cached URL when one is set. Otherwise it reads the clearinghouse record and
        /// takes its QA URL when the integration partner record exists and is in test mode, or its
        /// production URL otherwise. Pass reset as true to force a fresh lookup.
        /// </summary>
        public static string PlatformRxUrl(ObjectContext oc, bool reset = false)
        {
            if (reset)
                _platformRxUrl = null;
            if (!String.IsNullOrEmpty(_platformRxUrl))
                return _platformRxUrl;
            cyviRix.Prm.BusinessObject.ListPharmacyClearinghouseFactory bPClearinghousesFactory = new cyviRix.Prm.BusinessObject.ListPharmacyClearinghouseFactory(oc);
            var clearingHousePackage = (cyviRix.Prm.BusinessObject.ListPharmacyClearinghouse)bPClearinghousesFactory.FindObject(cyviRix.Prm.BusinessObject.SystemGuid.PharmacyClearinghouseSureScriptsUid);
            // Without the clearinghouse record nothing is cached and the unset value (null or
            // empty) is returned, so the next call queries the database again.
            if (clearingHousePackage == null)
                return _platformRxUrl;
            cyviRix.Prm.BusinessObject.ListIntegrationPartnerFactory BIntegrationPartnersFactory = new cyviRix.Prm.BusinessObject.ListIntegrationPartnerFactory(oc);
            var integrationPartnerPackage = (cyviRix.Prm.BusinessObject.ListIntegrationPartner)BIntegrationPartnersFactory.FindObject(cyviRix.Prm.BusinessObject.SystemGuid.ListIntegrationPartnerSurescriptseRxServiceUid);
            // A missing integration partner record is treated as production.
            _platformRxUrl = integrationPartnerPackage != null && ((cyviRix.Prm.BusinessObject.ListIntegrationPartnerBase)integrationPartnerPackage).TestMode ? clearingHousePackage.QAPlatformRxUrl : clearingHousePackage.ProductionPlatformRxUrl;
            // Rewrites known older base addresses to the current one before caching. For example,
            // a stored URL ending in prescribe.rxplatform.example/api/v0/ becomes one ending in
            // prescribe.rxplatform.example/api/, and one ending in erx.rxcloud.example/ maps to
            // the same target.
            if (_platformRxUrl.EndsWith("prescribe.rxplatform.example/api/v0/"))
                _platformRxUrl= _platformRxUrl.Replace("prescribe.rxplatform.example/api/v0/", "prescribe.rxplatform.example/api/");
            if (_platformRxUrl.EndsWith("erx.rxcloud.example/"))
                _platformRxUrl = _platformRxUrl.Replace("erx.rxcloud.example/", "prescribe.rxplatform.example/api/");
            return _platformRxUrl;
        }

        /// <summary>
        /// Shape of a paged search response; JSON deserialization fills Items and TotalCount by
        /// matching the response's field names.
        /// </summary>
        public class SearchResult<T>
        {
            public T[] Items;
            public int TotalCount;
            /// <summary>
            /// Ignores the instance's own fields and returns a newly deserialized object, so an
            /// empty instance can be used just to make the call.
            /// </summary>
            public SearchResult<T> Search(string securityKey, string url)
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(url);
                httpWebRequest.Headers.Add("Authorization", "Bearer " + securityKey);
                httpWebRequest.ContentType = "text/json";
                httpWebRequest.Method = "GET";
                httpWebRequest.PreAuthenticate = true;

                // HttpWebRequest throws WebException for error status codes, so the null return
                // below is reached only for other non-error codes besides 200.
                HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                if (httpWebResponse.StatusCode == HttpStatusCode.OK)
                {
                    using (var streamReader = new StreamReader(httpWebResponse.GetResponseStream()))
                    {
                        SearchResult<T> result = JsonConvert.DeserializeObject<SearchResult<T>>(streamReader.ReadToEnd());
                        return result;
                    }
                } 
                return null;
            }
        }

        public class GetResult<T>
        {
            public T Get(string securityKey, string url)
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(url);
                httpWebRequest.Headers.Add("Authorization", "Bearer " + securityKey);
                httpWebRequest.ContentType = "text/json";
                httpWebRequest.Method = "GET";
                httpWebRequest.PreAuthenticate = true;

                HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                if (httpWebResponse.StatusCode == HttpStatusCode.OK)
                {
                    using (var streamReader = new StreamReader(httpWebResponse.GetResponseStream()))
                    {
                        T result = JsonConvert.DeserializeObject<T>(streamReader.ReadToEnd());
                        return result;
                    }
                } 
                return default(T);
            }
        }

        public class PostResult<T, U>
        {

            public T Post(string securityKey, string url, U putObject)
            {
                // Null properties of the body are omitted from the JSON rather than sent as null
                // values.
                var json = JsonConvert.SerializeObject(putObject, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });

                HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(url);
                httpWebRequest.Headers.Add("Authorization", "Bearer " + securityKey);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                httpWebRequest.PreAuthenticate = true;
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(json);
                }
                HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                // Accepts 201 Created as well as 200, whereas the GET and PUT helpers accept only
                // 200.
                if (httpWebResponse.StatusCode == HttpStatusCode.OK || httpWebResponse.StatusCode == HttpStatusCode.Created)
                {
                    using (var streamReader = new StreamReader(httpWebResponse.GetResponseStream()))
                    {
                        T result = JsonConvert.DeserializeObject<T>(streamReader.ReadToEnd());
                        return result;
                    }
                } 


                return default(T);
            }
        }

        public class PutResult<T, U>
        {

            public T Put(string securityKey, string url, U putObject)
            {
                var json = JsonConvert.SerializeObject(putObject, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });

                // Unlike POST, PreAuthenticate is not set here; the Authorization header is still
                // added explicitly.
                HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(url);
                httpWebRequest.Headers.Add("Authorization", "Bearer " + securityKey);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "PUT";
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    streamWriter.Write(json);
                }
                HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                if (httpWebResponse.StatusCode == HttpStatusCode.OK)
                {
                    using (var streamReader = new StreamReader(httpWebResponse.GetResponseStream()))
                    {
                        T result = JsonConvert.DeserializeObject<T>(streamReader.ReadToEnd());
                        return result;
                    }
                } 
                return default(T);
            }
        }
        public const int MAXPAGESIZE = 500;

        /// <summary>
        /// Returns an empty list for null. Otherwise every nonzero member that shares at least one
        /// bit with the value is added, in ascending value order as Enum.GetValues returns them.
        /// For example, a value of 5 matches members worth 1 and 4, and would also match a combined
        /// member worth 3 because it shares bit 1.
        /// </summary>
        public static List<ServiceLevel> GetSurescriptsServiceLevelList(ServiceLevel? serviceLevel)
        {
            List<ServiceLevel> list = new List<ServiceLevel>();
            if (!serviceLevel.HasValue)
                return list;
            ServiceLevel[] serviceLevelArray = (ServiceLevel[])Enum.GetValues(typeof(ServiceLevel));
            foreach (ServiceLevel serviceLevel1 in serviceLevelArray)
            {
                // Zero is skipped because it shares no bits; the test is overlap of any bit, not
                // full containment.
                if ((int)serviceLevel1 != 0 && ((int)serviceLevel.Value & (int)serviceLevel1) > 0)
                    list.Add(serviceLevel1);
            }
            return list;
        }

        /// <summary>
        /// Uses the same bit splitting as the service level helper, applied to SpecialtyType.
        /// </summary>
        public static List<SpecialtyType> GetSurescriptsSpecialtyList(SpecialtyType? specialty)
        {
            List<SpecialtyType> list = new List<SpecialtyType>();
            if (!specialty.HasValue)
                return list;
            var specialties = (SpecialtyType[])Enum.GetValues(typeof(SpecialtyType));
            foreach (SpecialtyType item in specialties)
            {
                if ((int)item != 0 && ((int)specialty.Value & (int)item) > 0)
                    list.Add(item);
            }
            return list;
        }
    }
}
