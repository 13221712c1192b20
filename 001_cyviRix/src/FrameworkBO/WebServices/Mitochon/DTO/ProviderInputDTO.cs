/*
 * Plain data classes that Newtonsoft.Json turns into the request JSON for
 * MitochonRepository.EligibilityRequest. ProviderInputDTO wraps a RequestDTO under the property
 * provider_input, so the serialized text has that single top-level key. No class carries JSON
 * attributes, so every property name, including lowercase ones like carrier_id, first and last,
 * becomes a JSON key exactly as written. Most values are strings; only K1 and K3 are integers.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace FrameworkBO.WebServices.Mitochon.DTO
{
    /// <summary>
    /// K7 has the same fields as K8 plus Location, and K9 likewise extends K10 with Location; all
    /// fields are strings, so any amounts or codes travel as text.
    /// </summary>
    public class K7
    {

        public string Name { get; set; }
        public string ICD9 { get; set; }
        public string Location { get; set; }

        public string ICD10 { get; set; }
    }

    public class K8
    {
        public string Name { get; set; }
        public string ICD9 { get; set; }

        public string ICD10 { get; set; }
    }

    public class K9
    {

        public string Name { get; set; }
        /// <summary>
        /// Amount is a string, so no numeric format or unit check happens here; the value is sent
        /// exactly as the caller set it.
        /// </summary>
        public string Amount { get; set; }
        public string Units { get; set; }
        public string NDC { get; set; }
        public string Location { get; set; }
    }
    public class K10
    {
        public string Name { get; set; }
        public string Amount { get; set; }
        public string Units { get; set; }
        public string NDC { get; set; }

    }
    public class K13
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Zip { get; set; }
        public string State { get; set; }
        public string Phone { get; set; }
        public string carrier_id { get; set; }
    }
    public class K25
    {
        public string State { get; set; }
        public string License { get; set; }
    }
    public class K26
    {
        public string first { get; set; }
        public string last { get; set; }
    }
    public class K27
    {
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
    }

    /// <summary>
    /// The request body itself: scalar fields, lists of the item classes above, and two single
    /// nested objects (K26 and K27).
    /// </summary>
    public class RequestDTO
    {

        /// <summary>
        /// K1 and K3 are ints, so an unset value serializes as 0 rather than being left out.
        /// </summary>
        public int K1 { get; set; }

        public string K2 { get; set; }

        public int K3 { get; set; }

        public string K4 { get; set; }

        public string K5 { get; set; }

        public string K6 { get; set; }

        /// <summary>
        /// Any list left unassigned serializes as JSON null under Newtonsoft's default null
        /// handling, not as an empty array.
        /// </summary>
        public List<K7> K7 { get; set; }

        public List<K8> K8 { get; set; }

        public List<K9> K9 { get; set; }

        public List<K10> K10 { get; set; }
        public List<K13> K13 { get; set; }

        public string K16 { get; set; }

        public string K20 { get; set; }

        public string K21 { get; set; }

        public string K23 { get; set; }

        public string K24 { get; set; }

        public List<K25> K25 { get; set; }

        public K26 K26 { get; set; }

        public K27 K27 { get; set; }
    }

    /// <summary>
    /// Its only property is named provider_input, which makes that the one key in the outer JSON
    /// object.
    /// </summary>
    public class ProviderInputDTO
    {
        public RequestDTO provider_input { get; set; }
    }
}
