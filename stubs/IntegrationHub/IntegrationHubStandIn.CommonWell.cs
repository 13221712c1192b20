// CommonWell's patient, person and link records behind the integration hub (the relay and its token check are in
// IntegrationHubStandIn.cs). An organization enrols a patient (POST /v1/org/{org}/patient: a new patient record, the
// posted JSON kept, 201) and CommonWell enrols a person (POST /v1/person: enrolled, 201); a person's patient links
// (POST {person}/patientLink with the patient's URL: 201, a known patient only; GET lists them; DELETE
// {person}/patientLink/{id}: 204) tie the two, a patient's persons are read through them (GET {patient}/person), and
// PUT {person}/unenroll ends the person's enrolment. A merge (PUT {patient}/merge, a "replace" link to the other
// patient: its URL or "patient/{id}" within the same organization) makes the patient inactive, replaced by the
// surviving one, and moves its person links to the survivor (204); an unknown record is 404. Every URL is kept
// without a trailing slash.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Stubs.IntegrationHub
{
    /// <summary>A patient an organization enrolled with CommonWell.</summary>
    public class CommonWellPatient
    {
        public string Url { get; set; }
        public string Json { get; set; }
        public bool Active { get; set; }
        public string ReplacedBy { get; set; }
    }

    /// <summary>A person CommonWell enrolled.</summary>
    public class CommonWellPerson
    {
        public string Url { get; set; }
        public string Json { get; set; }
        public bool Enrolled { get; set; }
    }

    /// <summary>A link between a person and a patient.</summary>
    public class CommonWellPatientLink
    {
        public int Id { get; set; }
        public string PersonUrl { get; set; }
        public string PatientUrl { get; set; }
    }

    public partial class IntegrationHubStandIn
    {
        private int _commonWellIds;

        public List<CommonWellPatient> CommonWellPatients { get; } = new List<CommonWellPatient>();
        public List<CommonWellPerson> CommonWellPersons { get; } = new List<CommonWellPerson>();
        public List<CommonWellPatientLink> CommonWellPatientLinks { get; } = new List<CommonWellPatientLink>();

        /// <summary>Answers a patient, person or link call; false for any other endpoint.</summary>
        private bool CommonWellRecord(XElement contents, string endpoint, ref int status, ref byte[] body)
        {
            string method = ((string)contents.Parent?.Element("action") ?? string.Empty).Split('-').ElementAtOrDefault(1);
            string posted = (string)contents.Element("body");
            posted = posted == null ? "{}" : Encoding.UTF8.GetString(Convert.FromBase64String(posted));
            string path = endpoint.TrimEnd('/');
            string answer = null;
            Match match;
            if ((match = Regex.Match(path, "^/v1/org/([^/]+)/patient$")).Success && method == "POST")
            {
                var patient = new CommonWellPatient { Url = path + "/" + ++_commonWellIds, Json = posted, Active = true };
                CommonWellPatients.Add(patient);
                status = 201;
                answer = PatientJson(patient);
            }
            else if ((match = Regex.Match(path, "^(/v1/org/[^/]+/patient/[^/]+?)(/person|/merge)?$")).Success)
            {
                var patient = CommonWellPatients.FirstOrDefault(p => p.Url == match.Groups[1].Value);
                if (patient == null)
                    return false;
                if (match.Groups[2].Value == "/merge" && method == "PUT")
                {
                    string other = (string)ParseJson(posted).Element("link")?.Element("other")?.Element("reference") ?? string.Empty;
                    other = other.StartsWith("patient/") ? patient.Url.Substring(0, patient.Url.LastIndexOf("/patient/") + 1) + other : other;
                    var survivor = CommonWellPatients.FirstOrDefault(p => p.Url == other.TrimEnd('/') && p != patient && p.Active);
                    if (survivor == null)
                        return false;
                    patient.Active = false;
                    patient.ReplacedBy = survivor.Url;
                    foreach (var link in CommonWellPatientLinks.Where(l => l.PatientUrl == patient.Url))
                        link.PatientUrl = survivor.Url;
                    status = 204;
                }
                else if (match.Groups[2].Value == "/person" && method == "GET")
                {
                    var persons = CommonWellPatientLinks.Where(l => l.PatientUrl == patient.Url).Select(l => CommonWellPersons.First(p => p.Url == l.PersonUrl));
                    status = 200;
                    answer = "{\"_embedded\":{\"person\":[" + string.Join(",", persons.Distinct().Select(PersonJson)) + "]}}";
                }
                else if (match.Groups[2].Value == string.Empty && method == "GET")
                {
                    status = 200;
                    answer = PatientJson(patient);
                }
                else
                    return false;
            }
            else if (path == "/v1/person" && method == "POST")
            {
                var person = new CommonWellPerson { Url = path + "/" + ++_commonWellIds, Json = posted, Enrolled = true };
                CommonWellPersons.Add(person);
                status = 201;
                answer = PersonJson(person);
            }
            else if ((match = Regex.Match(path, "^(/v1/person/[^/]+?)(/unenroll|/patientLink)?(?:/([^/]+))?$")).Success)
            {
                var person = CommonWellPersons.FirstOrDefault(p => p.Url == match.Groups[1].Value);
                if (person == null)
                    return false;
                string linkId = match.Groups[3].Value;
                if (match.Groups[2].Value == "/unenroll" && method == "PUT")
                {
                    person.Enrolled = false;
                    status = 200;
                    answer = PersonJson(person);
                }
                else if (match.Groups[2].Value == "/patientLink" && linkId == string.Empty && method == "POST")
                {
                    string patientUrl = ((string)ParseJson(posted).Element("patient") ?? string.Empty).TrimEnd('/');
                    if (!CommonWellPatients.Any(p => p.Url == patientUrl && p.Active))
                        return false;
                    var link = new CommonWellPatientLink { Id = ++_commonWellIds, PersonUrl = person.Url, PatientUrl = patientUrl };
                    CommonWellPatientLinks.Add(link);
                    status = 201;
                    answer = LinkJson(link);
                }
                else if (match.Groups[2].Value == "/patientLink" && linkId == string.Empty && method == "GET")
                {
                    status = 200;
                    answer = "{\"_embedded\":{\"patientLink\":[" + string.Join(",", CommonWellPatientLinks.Where(l => l.PersonUrl == person.Url).Select(LinkJson)) + "]}}";
                }
                else if (match.Groups[2].Value == "/patientLink" && method == "DELETE"
                    && CommonWellPatientLinks.RemoveAll(l => l.PersonUrl == person.Url && l.Id.ToString() == linkId) > 0)
                {
                    status = 204;
                }
                else if (match.Groups[2].Value == string.Empty && linkId == string.Empty && method == "GET")
                {
                    status = 200;
                    answer = PersonJson(person);
                }
                else
                    return false;
            }
            else
                return false;
            body = Encoding.UTF8.GetBytes(answer ?? string.Empty);
            return true;
        }

        /// <summary>The posted JSON object with the record's own members (its link and state) put first.</summary>
        private static string WithMembers(string json, string members)
        {
            string rest = json.Trim().TrimStart('{').TrimStart();
            return "{" + members + (rest.StartsWith("}") ? string.Empty : ",") + rest;
        }

        private static string PatientJson(CommonWellPatient patient)
        {
            return WithMembers(patient.Json, "\"_links\":{\"self\":{\"href\":" + Quote(patient.Url) + "}"
                + (patient.ReplacedBy == null ? string.Empty : ",\"replacedBy\":{\"href\":" + Quote(patient.ReplacedBy) + "}")
                + "},\"active\":" + (patient.Active ? "true" : "false"));
        }

        private static string PersonJson(CommonWellPerson person)
        {
            return WithMembers(person.Json, "\"_links\":{\"self\":{\"href\":" + Quote(person.Url) + "}},\"enrolled\":" + Quote(person.Enrolled ? "true" : "false"));
        }

        private static string LinkJson(CommonWellPatientLink link)
        {
            return "{\"_links\":{\"self\":{\"href\":" + Quote(link.PersonUrl + "/patientLink/" + link.Id) + "}},\"assuranceLevel\":\"2\",\"patient\":" + Quote(link.PatientUrl) + "}";
        }
    }
}
