/*
 * Row shape for the Visit table monitor. SqlTableDependency maps each column to the property of
 * the same name when it builds the model for an inserted or deleted Visit row. Identifiers are
 * Guid, dates DateTime, flags bool and free text string, so each property's type has to be
 * compatible with its column. The model carries the visit's links to patient, account,
 * appointment, providers, site and templates, plus its completion and billing flags.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace FrameworkBO.Server.EventDrivenData.TableModels
{
    public class VisitTableModel 
    {
        public Guid VisitUid { get; set; }
        public Guid ClinicalNoteTypeUid { get; set; }
        public Guid AppointmentUid { get; set; }
        public Guid PatientCaseUid { get; set; }
        public Guid PatientUid { get; set; }
        public Guid AccountUid { get; set; }
        public bool SuperbillRequired { get; set; }
        public DateTime VisitDate { get; set; }
        public bool IsCompleted { get; set; }
        public Guid ProviderUid { get; set; }
        public Guid ProviderCareTypeUid { get; set; }
        public Guid RenderingProviderUid { get; set; }
        public Guid ProviderSignatureUid { get; set; }
        public Guid ServiceSiteUid { get; set; }
        public Guid ServiceSiteTypeUid { get; set; }
        public Guid FinancialCenterUid { get; set; }
        public Guid SupervisingProviderUid { get; set; }
        public bool Emergency { get; set; }
        public string AuthorizationCode { get; set; }
        public Guid ReferredByProviderUid { get; set; }
        public DateTime ReferringDate { get; set; }
        public Guid PETemplateUid { get; set; }
        public Guid OriginalPETemplateUid { get; set; }
        /// <summary>
        /// Declared as Int16, the 16-bit integer type that corresponds to a SQL Server smallint
        /// column.
        /// </summary>
        public Int16 CosignStatusID { get; set; }
        public Guid VoiceAttachmentUid { get; set; }
        public Guid CaseTypePhaseUid { get; set; }
        public DateTime CompletedDate { get; set; }
        public bool ABN { get; set; }
        public Guid VisitTypeUid { get; set; }
        public DateTime DefaultStartTime { get; set; }
        public DateTime DefaultEndTime { get; set; }
        public DateTime DFTQueuedDateTime { get; set; }
        public Guid HistorianUid { get; set; }
        public bool PatientDeclinedClinicalSummary { get; set; }
        /// <summary>
        /// String and string are the same type in C#, so the mixed spellings in this class change
        /// nothing.
        /// </summary>
        public String HistorianRepName { get; set; }
        public Guid LastSavedByUid { get; set; }
        public Guid LastModifiedByUid { get; set; }
        /// <summary>
        /// LastModifiedDate also appears in the Appointment and Message models, giving each
        /// monitored row a modification time.
        /// </summary>
        public DateTime LastModifiedDate { get; set; }
        public bool SavedByBillingProvider { get; set; }
        public bool SavedByRenderingProvider { get; set; }
        public bool IsEM { get; set; }
        public bool HasPerformedProcedure { get; set; }
        public String VisitActionItem { get; set; }
        public bool Inactive { get; set; }
        public String Notes { get; set; }
    }
}
