/*
 * Holds JSON payloads for documents and patient links. DocumentReference carries one document's
 * metadata. Its timestamps, size and hash stay raw strings, so nothing is parsed or validated when
 * read. Each Embedded class wraps a single array of related records. LinkChange and
 * PatientLinkChange both carry links, an assurance level and a patient, but with different types.
 * The first uses an int and a Patient object, the second two strings. So the matching JSON must
 * supply a number for one and text for the other.
 */
using FrameworkBO.WebServices.RestClients.CommonWell.JsonObjects;
using FrameworkBO.WebServices.RestClients.CommonWell.DocumentResponseObjects;

namespace FrameworkBO.WebServices.RestClients.CommonWell.JsonPatientResponseObjects
{
    public class DocumentReference
    {
        public Links _links { get; set; }
        public string resourceType { get; set; }
        public DocumentText text { get; set; }
        public Contained[] contained { get; set; }
        public Identifier masterIdentifier { get; set; }
        public Identifier[] identifier { get; set; }
        public Subject subject { get; set; }
        public DocumentType type { get; set; }
        /// <summary>
        /// The @ prefix lets the keyword class serve as the property name.
        /// </summary>
        public CodeableConcept @class { get; set; }
        public Author[] author { get; set; }
		public Provider custodian { get; set; }
        public Provider authenticator { get; set; }
        public string policyManager { get; set; }
        public string created { get; set; }
        public string indexed { get; set; }
		public string status { get; set; }
        public CodeableConcept docStatus { get; set; }
        /// <summary>
        /// relatesTo is a plain string array, so structured relation objects in the JSON would not
        /// fit this shape.
        /// </summary>
        public string[] relatesTo { get; set; }
        public string description { get; set; }
        public CodeableConcept[] confidentiality { get; set; }
        public string primaryLanguage { get; set; }
        public string mimeType { get; set; }
        public string size { get; set; }
        public string hash { get; set; }
        public string location { get; set; }
        public DocumentContext context { get; set; }
	}

    public class EmbeddedDocumentReference
    {
        public DocumentReference[] DocumentReference { get; set; }
    }

    public class EmbeddedPatient
    {
        public PatientResponse[] patient { get; set; }
    }

    public class EmbeddedNetworkLink
    {
		#pragma warning disable 0649
		public LinkChange[] networkLink;
		#pragma warning restore 0649
	}

    public class EmbeddedPatientLinkChange
    {
        public PatientLinkChange[] patientLink { get; set; }
    }

	public class EmbeddedPerson
	{
		#pragma warning disable 0649
		/// <summary>
		/// A public field, like networkLink, under the same CS0649 suppression.
		/// </summary>
		public PersonResponse[] person;
    }

	public class EmbeddedPatientLink
	{
		#pragma warning disable 0649
		/// <summary>
		/// Each patient link here is a bare Links object, unlike EmbeddedPatientLinkChange, which
		/// wraps PatientLinkChange records.
		/// </summary>
		public Links[] patientLink;
		#pragma warning restore 0649
    }

	public class LinkChange
	{
		public Links _links { get; set; }
		public object visit { get; set; }
		/// <summary>
		/// A numeric assurance level. PatientLinkChange holds the same value as a string.
		/// </summary>
		public int assuranceLevel { get; set; }
		public Patient patient { get; set; }
	}

	public class PatientLinkChange
	{
		public Links _links { get; set; }
		public string assuranceLevel { get; set; }
		public string patient { get; set; }
	}
}
