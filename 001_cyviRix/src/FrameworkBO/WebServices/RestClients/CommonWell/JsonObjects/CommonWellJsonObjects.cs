namespace FrameworkBO.WebServices.RestClients.CommonWell.JsonObjects
{
    // CommonWell's JSON objects, mapped by property name (lowercase to match the fields of the API).

    public class Identifier
    {
        public string system { get; set; }
        public string assigner { get; set; }
    }

    public class Coding
    {
        public string system { get; set; }
        public string code { get; set; }
        public string display { get; set; }
    }

    public class CodeableConcept
    {
        public Coding[] coding { get; set; }
        public string text { get; set; }
    }

    public class DocumentType
    {
        public Coding[] coding { get; set; }
    }

    public class FacilityType
    {
        public Coding[] coding { get; set; }
    }

    public class Period
    {
        public string start { get; set; }
        public string end { get; set; }
    }

    public class Subject
    {
        public string reference { get; set; }
    }

    public class Author
    {
        public string reference { get; set; }
    }

    public class Reference
    {
        public string reference { get; set; }
    }

    /// <summary>Body of a patient merge: a link of the given type to the other (surviving) patient.</summary>
    public class LinkMerge
    {
        public Link link { get; set; }
    }

    public class Link
    {
        public Reference other { get; set; }
        public string type { get; set; }
    }

    /// <summary>Body that links a patient (by its URL) to a person, with an optional identifier.</summary>
    public class PatientLink
    {
        public string patient { get; set; }
        public Identifier identifier { get; set; }
    }

    public class Links { }

    public class Href { }

    public class Patient { }

    public class Person { }

    public class Details { }

    public class EnrollmentSummary { }

    public class Name { }

    public class Telecom { }

    public class Organization { }

    public class Role { }

    public class Specialty { }
}
