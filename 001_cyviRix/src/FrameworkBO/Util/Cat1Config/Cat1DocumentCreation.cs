using System;
using cyviRix.Framework.Interfaces;
using Neo.Core;

namespace FrameworkBO.Util.Cat1Config
{
    /// <summary>
    /// What a clinical document (C-CDA, QRDA Category 1, ...) is to be created for: its document type
    /// (ListRuleMeasure), purpose, CDA section, patient, visit, care plan and reporting period.
    /// </summary>
    public class Cat1DocumentCreationArguments
    {
        public Cat1DocumentCreationArguments(Guid documentTypeUid, string purpose, bool includeStructuredEntries, bool includeNarrativeText = true)
        {
            DocumentTypeUid = documentTypeUid;
            Purpose = purpose;
            IncludeStructuredEntries = includeStructuredEntries;
            IncludeNarrativeText = includeNarrativeText;
        }

        public Guid DocumentTypeUid { get; set; }
        public string Purpose { get; set; }
        public bool IncludeStructuredEntries { get; set; }
        public bool IncludeNarrativeText { get; set; }
        public Guid CdaSectionUid { get; set; }
        public Guid PatientUid { get; set; }
        public Guid VisitUid { get; set; }
        public Guid CarePlanUid { get; set; }
        public Guid RelAttachmentGroupUid { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }

    /// <summary>A created clinical document: its XML, or the errors that kept it from being made.</summary>
    public class Cat1GeneratedDocument
    {
        public string Document { get; set; }
        public string Errors { get; set; }
        public string Hint { get; set; }
        public string IntermediateXml { get; set; }
    }

    /// <summary>Creates clinical documents (the document creator is loaded by type name).</summary>
    public interface ICat1DocumentCreator
    {
        Cat1GeneratedDocument GenerateCat1Document(ObjectContext objectContext, Cat1DocumentCreationArguments args, string options = "");
    }

    /// <summary>Creates clinical documents in contexts of its own on a database.</summary>
    public interface ICat1DocumentCreatorUsingIdbContext
    {
        Cat1GeneratedDocument GenerateCat1Document(IDBContext dbContext, Cat1DocumentCreationArguments args, string options = "");
    }
}
