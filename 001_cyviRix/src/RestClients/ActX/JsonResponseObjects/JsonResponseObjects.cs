/*
 * Defines the shape the medication result replies are read into: ClinicalResults carries the
 * reply's identity and audience, and holds a list of ClinicalResultResource entries, each with a
 * text summary, a link and a per-result status and return code.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace RestClients.ActX.JsonResponseObjects
{
    public class ClinicalResultResource
    {
        public string action_name { get; set; }
        public string seriousness { get; set; }
        public int rank_order { get; set; }
        public string category { get; set; }
        public string sub_category { get; set; }
        public string audience { get; set; }
        public string clinical_summary { get; set; }
        public string extended_clinical_information { get; set; }
        public string secure_web_link { get; set; }
        public string practice_external_id { get; set; }
        public string practice_secret { get; set; }

        public string status { get; set; }
        /// <summary>
        /// isPatientActX compares this value with 404; because it is an Int16, a code outside
        /// −32768 to 32767 makes deserialisation fail.
        /// </summary>
        public Int16 return_code { get; set; }
        public string warning { get; set; }
    }

    public class ClinicalResults
    {
        /// <summary>
        /// When the reply has no uid, this stays Guid.Empty; a string that is not a GUID makes
        /// Newtonsoft throw.
        /// </summary>
        public Guid uid { get; set; }
        public string created_at { get; set; }
        public string audience { get; set; }
        public string entity_patient_id { get; set; }
        public List<ClinicalResultResource> results { get; set; }
    }
}
