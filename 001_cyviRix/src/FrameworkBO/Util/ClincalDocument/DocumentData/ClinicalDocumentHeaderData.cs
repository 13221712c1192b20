using System;
using System.Collections.Generic;

namespace FrameworkBO.Util.ClincalDocument.DocumentData
{
    /// <summary>
    /// The CDA header: US realm, the CDA R2 type id, a new document id, a continuity-of-care (LOINC 34133-9)
    /// code, normal confidentiality, English, effective now, unless the mapper sets otherwise.
    /// </summary>
    public class ClinicalDocumentHeaderData : ClinicalDocumentData
    {
        public string RealmCode { get; set; } = "US";
        public IdentifierDataType TypeId { get; set; } = new IdentifierDataType("2.16.840.1.113883.1.3", "POCD_HD000040");
        public IList<IdentifierDataType> TemplateIds { get; set; } = new List<IdentifierDataType>();
        public IdentifierDataType Id { get; set; } = new IdentifierDataType(Guid.NewGuid().ToString());
        public CodeDataType Code { get; set; } = new CodeDataType("34133-9", "Summarization of Episode Note", "2.16.840.1.113883.6.1", "LOINC");
        public string Title { get; set; } = "Continuity of Care Document";
        public DateTime EffectiveTime { get; set; } = DateTime.Now;
        public CodeDataType ConfidentialityCode { get; set; } = new CodeDataType("N", "Normal", "2.16.840.1.113883.5.25", "Confidentiality");
        public string LanguageCode { get; set; } = "en-US";
        public OrganizationData OrganizationData { get; set; }
        public PatientData PatientData { get; set; }
        public List<AuthorData> Authors { get; set; } = new List<AuthorData>();
    }
}
