using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FrameworkBO.WebServices.RestClients.CommonWell.DocumentResponseObjects;

namespace FrameworkBO.WebServices.RestClients.CommonWell.JsonObjects
{
    #region FHIR R4 Bundle Classes (for CommonWell API responses)

    /// <summary>
    /// Root object for FHIR R4 Bundle responses from CommonWell Document APIs
    /// </summary>
    public class CommonWellFhirR4Bundle
    {
        public string resourceType { get; set; }
        public int total { get; set; }
        public FhirR4Entry[] entry { get; set; }
    }

    /// <summary>
    /// FHIR R4 Bundle Entry
    /// </summary>
    public class FhirR4Entry
    {
        public string fullUrl { get; set; }
        public FhirR4DocumentReference resource { get; set; }
    }

    /// <summary>
    /// FHIR R4 DocumentReference resource
    /// </summary>
    public class FhirR4DocumentReference
    {
        public string resourceType { get; set; }
        public string language { get; set; }
        public FhirR4Contained[] contained { get; set; }
        public FhirR4Identifier masterIdentifier { get; set; }
        public FhirR4Identifier[] identifier { get; set; }
        public string status { get; set; }
        public FhirR4CodeableConcept type { get; set; }
        public FhirR4Category[] category { get; set; }
        public FhirR4Subject subject { get; set; }
        public string date { get; set; }
        public FhirR4Reference[] author { get; set; }
        public FhirR4Reference custodian { get; set; }
        public FhirR4SecurityLabel[] securityLabel { get; set; }
        public FhirR4Content[] content { get; set; }
        public FhirR4Context context { get; set; }
    }

    /// <summary>
    /// FHIR R4 Contained resource (supports both Organization and Patient)
    /// </summary>
    public class FhirR4Contained
    {
        public string resourceType { get; set; }
        public string id { get; set; }
        public FhirR4Identifier[] identifier { get; set; }

        // Organization has 'name' as string, Patient/Practitioner have 'name' as array
        [JsonProperty("name")]
        public object nameRaw { get; set; }

        // Helper property to get name as Organization string
        [JsonIgnore]
        public string OrganizationName
        {
            // Returns null when nameRaw is not a string, for example when a Patient's array was
            // read into it.
            get { return nameRaw as string; }
            set { nameRaw = value; }
        }

        // Helper property to get names as FhirR4Name array (Patient/Practitioner)
        [JsonIgnore]
        public FhirR4Name[] PersonNames
        {
            get
            {
                // After deserialization an array arrives as JArray and is converted on every read,
                // so each call builds new objects. An array assigned through the setter is
                // returned as is.
                var array = nameRaw as JArray;
                return array != null ? array.ToObject<FhirR4Name[]>() : nameRaw as FhirR4Name[];
            }
            set { nameRaw = value; }
        }

        // Helper property to extract display name from either format
        [JsonIgnore]
        public string DisplayName
        {
            get
            {
                // resourceType is compared case-sensitively, so a value such as "organization"
                // gets no display name.
                if (resourceType == "Organization")
                {
                    return OrganizationName;
                }
                else if (resourceType == "Patient" || resourceType == "Practitioner")
                {
                    var names = PersonNames;
                    var name = names?.FirstOrDefault();
                    // Only the first name entry is used. Given names are joined with single spaces
                    // and then the family name is appended. For example given ["Ann","B"] with
                    // family "Lee" gives "Ann B Lee". A name with neither part gives an empty
                    // string, not null.
                    if (name != null)
                    {
                        var given = string.Join(" ", name.given ?? new string[0]);
                        return (given + " " + name.family).Trim();
                    }
                }
                return null;
            }
        }

        public string gender { get; set; }
        public string birthDate { get; set; }
        public FhirR4Address[] address { get; set; }
    }

    /// <summary>
    /// FHIR R4 Identifier
    /// </summary>
    public class FhirR4Identifier
    {
        public string system { get; set; }
        public string value { get; set; }
        public FhirR4Reference assigner { get; set; }
    }

    /// <summary>
    /// FHIR R4 CodeableConcept
    /// </summary>
    public class FhirR4CodeableConcept
    {
        public FhirR4Coding[] coding { get; set; }
        public string text { get; set; }
    }

    /// <summary>
    /// FHIR R4 Coding
    /// </summary>
    public class FhirR4Coding
    {
        public string system { get; set; }
        public string code { get; set; }
        public string display { get; set; }
    }

    /// <summary>
    /// FHIR R4 Category (CodeableConcept array element)
    /// </summary>
    public class FhirR4Category
    {
        public FhirR4Coding[] coding { get; set; }
        public string text { get; set; }
    }

    /// <summary>
    /// FHIR R4 Subject reference
    /// </summary>
    public class FhirR4Subject
    {
        public string reference { get; set; }
        public FhirR4Identifier identifier { get; set; }
    }

    /// <summary>
    /// FHIR R4 Simple Reference
    /// </summary>
    public class FhirR4Reference
    {
        public string reference { get; set; }
    }

    /// <summary>
    /// FHIR R4 SecurityLabel
    /// </summary>
    public class FhirR4SecurityLabel
    {
        public FhirR4Coding[] coding { get; set; }
        public string text { get; set; }
    }

    /// <summary>
    /// FHIR R4 Content
    /// </summary>
    public class FhirR4Content
    {
        public FhirR4Attachment attachment { get; set; }
        public FhirR4Format format { get; set; }
    }

    /// <summary>
    /// FHIR R4 Attachment
    /// </summary>
    public class FhirR4Attachment
    {
        public string contentType { get; set; }
        public string url { get; set; }
        public string title { get; set; }
        /// <summary>
        /// Kept as a string rather than a number, so it passes to the legacy size field without
        /// parsing.
        /// </summary>
        public string size { get; set; }
        public string hash { get; set; }
        public string data { get; set; }
    }

    /// <summary>
    /// FHIR R4 Format (DocumentReference.content.format)
    /// </summary>
    public class FhirR4Format
    {
        public string system { get; set; }
        public string code { get; set; }
        public string display { get; set; }
    }

    /// <summary>
    /// FHIR R4 Context
    /// </summary>
    public class FhirR4Context
    {
        public FhirR4Period period { get; set; }
        public FhirR4CodeableConcept facilityType { get; set; }
    }

    /// <summary>
    /// FHIR R4 Period
    /// </summary>
    public class FhirR4Period
    {
        public string start { get; set; }
        public string end { get; set; }
    }

    /// <summary>
    /// FHIR R4 Name
    /// </summary>
    public class FhirR4Name
    {
        public string family { get; set; }
        public string[] given { get; set; }
    }

    /// <summary>
    /// FHIR R4 Address
    /// </summary>
    public class FhirR4Address
    {
        public string[] line { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string postalCode { get; set; }
        public string country { get; set; }
    }

    /// <summary>
    /// FHIR R4 OperationOutcome (for error responses)
    /// </summary>
    public class FhirR4OperationOutcome
    {
        /// <summary>
        /// Describes error responses. These are not read by the mapping service, so callers
        /// deserialize into it separately when a request fails.
        /// </summary>
        public string resourceType { get; set; }
        public FhirR4Issue[] issue { get; set; }
    }

    /// <summary>
    /// FHIR R4 Issue
    /// </summary>
    public class FhirR4Issue
    {
        public string severity { get; set; }
        public string code { get; set; }
        public FhirR4Details details { get; set; }
        public string[] location { get; set; }
    }

    /// <summary>
    /// FHIR R4 Details
    /// </summary>
    public class FhirR4Details
    {
        public string text { get; set; }
    }

    #endregion

    #region Legacy Types

    /// <summary>
    /// Legacy address
    /// </summary>
    public class Address
    {
        public string use { get; set; }
        public string[] line { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string zip { get; set; }
        public string country { get; set; }
        public Period period { get; set; }
    }

    #endregion
}
