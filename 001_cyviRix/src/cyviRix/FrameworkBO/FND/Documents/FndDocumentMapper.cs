/*
 * Registers AutoMapper maps that turn visit education-form records and attachment-group records
 * into their FnD DTOs. The maps are defined in the constructor and take effect once this profile
 * is added to a mapper configuration. Destination members not configured below are filled by
 * AutoMapper's same-name matching.
 */
namespace cyviRix.FrameworkBO.FND.Documents
{
    using Neo.Core;

    using AppService.Core.Models.FND.Documents;

    using cyviRix.Prm.BusinessObject;

    /// <summary>
    /// Class used to map FnD models for Documents module.
    /// </summary>
    public class FndDocumentMapper : AutoMapper.Profile
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FndDocumentMapper"/> class. 
        /// </summary>
        public FndDocumentMapper()
        {
            // Optional data falls back in order. AttachmentId is null when there is no EduForm.
            // Name uses EduForm.Name, else Description. Notes prefers the record's own Notes, then
            // EduForm.Notes, then null. PatientId, VisitDate, VisitId and IsVisitCompleted come
            // from the related Visit. A Guid.Empty ReportUid becomes a null ReportId, and
            // IsDrugscreeningRequired is always false.
            this.CreateMap<VisitEduForm, FndEduFormDto>()
                .ForMember(
                    d => d.AttachmentId,
                    o => o.MapFrom(
                        s => s.EduForm != null ? s.EduForm.AttachmentUid : (System.Guid?)null))
                .ForMember(
                    d => d.Name,
                    o => o.MapFrom(
                        s => s.EduForm != null ? s.EduForm.Name : s.Description))
                .ForMember(
                    d => d.Notes,
                    o => o.MapFrom(
                        s => s.Notes != null ? s.Notes : s.EduForm != null ? s.EduForm.Notes : null))
                .ForMember(
                    d => d.PatientId,
                    o => o.MapFrom(
                        s => s.Visit.PatientUid))
                .ForMember(
                    d => d.PrintedDate,
                    o => o.MapFrom(
                        s => s.PrintedDateNull))
                .ForMember(
                    d => d.VisitDate,
                    o => o.MapFrom(
                        s => s.Visit.VisitDate))
                .ForMember(
                    d => d.VisitEduFormId,
                    o => o.MapFrom(
                        s => s.VisitEduFormUid))
                .ForMember(
                    d => d.VisitId,
                    o => o.MapFrom(
                        s => s.Visit.VisitUid))
                .ForMember(
                    d => d.IsVisitCompleted,
                    o => o.MapFrom(
                        s => s.Visit.IsCompleted))
                .ForMember(
                    d => d.ReportId,
                    o => o.MapFrom(
                        s => s.ReportUid != System.Guid.Empty ? (System.Guid?)s.ReportUid : null))
                .ForMember(
                    d => d.IsDrugscreeningRequired,
                    o => o.MapFrom(
                        s => false));

            // Only the two Uid-to-Id renames need explicit rules here; any other same-named
            // members are left to AutoMapper's name matching.
            this.CreateMap<UDFAttachmentGroup, FndAttachmentGroupDto>()
                .ForMember(
                    d => d.AttachmentGroupId,
                    o => o.MapFrom(
                        s => s.AttachmentGroupUid))
                .ForMember(
                    d => d.AttachmentTypeId,
                    o => o.MapFrom(
                        s => s.AttachmentTypeUid));
        }
    }
}
