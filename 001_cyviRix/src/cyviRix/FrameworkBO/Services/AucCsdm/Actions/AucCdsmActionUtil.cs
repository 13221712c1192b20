/*
 * Provides a one-line text form of the three identifiers of a CDSM report request and a
 * serializable set of audit fields for a CDSM action. FormatIdText reads only the nested
 * RequestIds holder, and neither type keeps any shared state.
 */
using FluentValidation.Results;
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Security.Policy;

namespace cyviRix.FrameworkBO.Services.AucCsdm.Actions
{
    public static class AucCdsmActionUtil
    {
        /// <summary>
        /// Labels each identifier and joins them with a trailing space, so ids "A", "B" and "C"
        /// give "VisitProcedureUid A CustomerUUId B SessionUUId C ". A null property shows as empty
        /// text after its label, but a null requestIds throws.
        /// </summary>
        public static string FormatIdText(RequestIds requestIds)
        {
            return $"VisitProcedureUid {requestIds.VisitProcedureId} CustomerUUId {requestIds.CustomerUUId} SessionUUId {requestIds.SessionUUId} ";
        }

        public class RequestIds
        {
            public string VisitProcedureId { get; set; }
            public string CustomerUUId { get; set; }
            public string SessionUUId { get; set; }

        }
    }

    /// <summary>
    /// Serializable lets serializers that honour the attribute write this type, and it covers every
    /// public field of the audit record.
    /// </summary>
    [Serializable]
    public class AucCdsmAuditDetails
    {
        public string CustomerId { get; set; }
        public string SessionId { get; set; }
        public string PatientName { get; set; }
        public string PatientExternalId { get; set; }
        public Guid PatientUid { get; set; }
        /// <summary>
        /// The list starts empty so action names can be appended without a null check, though the
        /// public setter can still replace it.
        /// </summary>
        public List<string> Actions { get; set; } = new List<string>();
        public string ProviderName { get; set; }
        public Guid ProviderUid { get; set; }
        public string VisitDate { get; set; }
        public string SelectedCode { get; set; }
        public string SelectedServiceText { get; set; }
        public string SelectedIndicationText { get; set; }
        public string SelectedModifier { get; set; }
        public string GCode { get; set; }
        public string AppropriatenessScore { get; set; }
        /// <summary>
        /// Being nullable, a missing consultation time stays distinct from DateTime.MinValue.
        /// </summary>
        public DateTime? ConsultationDateTime { get; set; }
        public bool IsPerformed { get; set; }
        public bool VisitIsCompleted { get; set; }
        public bool StrikeoutLabOrder { get; set; }
        public Guid VisitUid { get; set; }
        public Guid VisitProcedureUid { get; set; }
        public Guid OrigVisitProcedureUid { get; set; }
        public Guid UserUid { get; set; }
        public string Login { get; set; }
        public string OrigVisitProcedureCode { get; set; }
        public string OrigVisitProcedureDescription { get; set; }
        public string AddedVisitProcedureCode { get; set; }
        public string AddedVisitProcedureDescription { get; set; }        
    }
}
