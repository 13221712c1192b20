/*
 * Defines the JSON shapes sent in requests: payloads that combine user, patient and request info
 * with either alert options or a medication list, and NorsaviaResource, the envelope whose Body
 * carries such a payload already serialised to a string along with the target Resource, method and
 * headers. Only JsonIgnore attributes appear, so Newtonsoft writes each member under its name
 * exactly as written, including the snake_case ones.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;

namespace RestClients.ActX.JsonObjects
{
    /// <summary>
    /// The resend date range is never set by ActXRepository, so both dates go out as JSON null
    /// under Newtonsoft's default null handling.
    /// </summary>
    public class AlertInfo
    {
        public bool critical_only { get; set; }
        public bool resend { get; set; }
        public string resend_date_from { get; set; }
        public string resend_date_to { get; set; }
    }
    public class AlertRequestResource
    {
        public AlertInfo alert { get; set; }
        public PatientInfo patient { get; set; }
        public RequestInfo request { get; set; }
        public UserInfo user { get; set; }
    }
    /// <summary>
    /// Async is a string holding "true" rather than a bool. QueryParams is never set by
    /// ActXRepository, so it is serialised as null.
    /// </summary>
    public class NorsaviaResource
    {
        public string Body { get; set; }
        public string Resource { get; set; }
        public string Method { get; set; }
        public string Action { get; set; }
        public string Async { get; set; }
        public string Environment { get; set; }
        public string Service { get; set; }
        public List<HeaderInfo> Headers { get; set; }
        public List<HeaderInfo> QueryParams { get; set; }
    }
    /// <summary>
    /// Headers go out as an array of key/value objects rather than a dictionary, so their order is
    /// kept and a duplicate key would not be rejected.
    /// </summary>
    public class HeaderInfo
    {
        public String Key { get; set; }
        public String Value { get; set; }
    }
    /// <summary>
    /// ActXRepository always sends rx_norm as the terminology and asks for a secure link.
    /// </summary>
    public class MedicationInfo
    {
        public string name { get; set; }
        public string rx_terminology { get; set; }
        public bool return_secure_link { get; set; }
    }
    public class MedicationRequestResource
    {
        public MedicationInfo[] medications { get; set; }
        public PatientInfo patient { get; set; }
        public RequestInfo request { get; set; }
        public UserInfo user { get; set; }
    }
    /// <summary>
    /// entity_patient_id is serialised in the body and also ends the signature digest, so the two
    /// must agree for a request.
    /// </summary>
    public class PatientInfo
    {
        public string entity_patient_id { get; set; }
        public string first_name { get; set; }
        public string middle_name { get; set; }
        public string last_name { get; set; }
        public string suffix { get; set; }
        public string alias { get; set; }
        public string dob { get; set; }
        public string gender { get; set; }
        public string addr1 { get; set; }
        public string addr2 { get; set; }
        public string addr3 { get; set; }
        public string city { get; set; }
        public string state_or_province { get; set; }
        public string postal_code { get; set; }
        public string country { get; set; }
        public string home_phone { get; set; }
        public string work_phone { get; set; }
        public string mobile_phone { get; set; }
        public string primary_phone { get; set; }
        public string secondary_phone { get; set; }
        public string email { get; set; }
        public string email_2 { get; set; }
        public string email_3 { get; set; }
        public string national_id { get; set; }
        public string primary_insurance_carrier { get; set; }
        public string primary_insurance_id { get; set; }
        public string secondary_insurance_carrier { get; set; }
        public string secondary_insurance_id { get; set; }
        public string alternative_id_type { get; set; }
        public string alternative_id { get; set; }
        public string token { get; set; }
        public string social_media_id { get; set; }
        public string language { get; set; }
    }
    /// <summary>
    /// ActXRepository sets only audience, always "physician"; the sub-entity fields are serialised
    /// as null.
    /// </summary>
    public class RequestInfo
    {
        public string audience { get; set; }
        public string sub_entity_1 { get; set; }
        public string sub_entity_2 { get; set; }
        public string sub_entity_3 { get; set; }
        public string sub_entity_1_choice { get; set; }
        public string sub_entity_2_choice { get; set; }
        public string sub_entity_3_choice { get; set; }
    }
    /// <summary>
    /// Serialised into every request body, so the public fields other than the two secrets are
    /// sent along with the properties.
    /// </summary>
    public class UserInfo
    {
        /// <summary>
        /// Public fields are serialised just like properties, so PartnerID and EntityID appear in
        /// the body as well as in the ActX headers and the digest.
        /// </summary>
        public string PartnerID;
        /// <summary>
        /// The secrets are kept out of the body, but EntitySecret still leaves in Base64 inside the
        /// Basic header built by sendORMPatientAuth, and both secrets together form the HMAC key.
        /// </summary>
        [JsonIgnore]
        public string PartnerSecret;
        public string EntityID;
        [JsonIgnore]
        public string EntitySecret;
        /// <summary>
        /// The ActXRepository constructor overwrites Product with "1.0", the same product value
        /// used in the headers and digest.
        /// </summary>
        public string Product;

        public string token { get; set; }
        public string last_name { get; set; }
        public string first_name { get; set; }
        public string middle_name { get; set; }
        public string professional_type { get; set; }
        public string professional_id { get; set; }
        public string national_id { get; set; }
        public string language { get; set; }
        public string dob { get; set; }

        public string sex { get; set; }
        public string addr1 { get; set; }
        public string addr2 { get; set; }
        public string addr3 { get; set; }
        public string city { get; set; }
        public string state_prov { get; set; }
        public string postal_code { get; set; }
        public string country { get; set; }

        public string email1 { get; set; }
        public string email2 { get; set; }
        public string home_phone { get; set; }
        public string work_phone { get; set; }
        public string mobile_phone { get; set; }

        /// <summary>
        /// The ActXRepository constructor overwrites entity_user_id, status, user_type, login_name
        /// and actx_password whatever the caller supplied.
        /// </summary>
        public string entity_user_id { get; set; }
        public string status { get; set; }
        public string user_type { get; set; }
        public string title { get; set; }
        public string login_name { get; set; }
        public string actx_password { get; set; }
        public string professional_status { get; set; }
        public string subentity { get; set; }
        public string subentity_choice { get; set; }
    }

}
