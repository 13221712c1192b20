/*
 * Holds the settings of a visit-note filter as plain settable values, with no behaviour of its
 * own. It carries a filter and user id, on/off flags grouped by person role and by approval,
 * visit, superbill and visit-type status, an appointment status and calendar id, a date range, and
 * lists of Guid ids.
 */
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.EventDrivenData.Filters
{

    public class EDDVisitNoteFilterValues
    {
        public Guid FilterId { get; set; } 
        public Guid UserId { get; set; } 
        /// <summary>
        /// Each person role has its own Me and Other flag, and they are independent booleans, so
        /// both, either or neither may be set.
        /// </summary>
        public Boolean ProviderMe { get; set; }
        public Boolean ProviderOther{ get; set; }
        public Boolean RenderingProviderMe{ get; set; }
        public Boolean RenderingProviderOther{ get; set; }
        public Boolean LastModifiedMe{ get; set; }
        public Boolean LastModifiedOther{ get; set; }
        public Boolean CosignProviderMe{ get; set; }
        public Boolean CosignProviderOther{ get; set; }
        public Boolean OriginatingProviderMe{ get; set; }
        public Boolean OriginatingProviderOther{ get; set; }
        /// <summary>
        /// Each status group has an All flag beside its specific flags, and nothing in this class
        /// keeps them consistent.
        /// </summary>
        public Boolean ApprovalStatusAll{ get; set; }
        public Boolean ApprovalStatusApproved{ get; set; }
        public Boolean ApprovalStatusWaiting{ get; set; }
        public Boolean VisitIncomplete{ get; set; }
        public Boolean VisitComplete{ get; set; }
        public Boolean VisitAll { get; set; }
        public Boolean SuperbillStatusReadyToSubmit{ get; set; }
        public Boolean SuperbillStatusNotReady{ get; set; }
        public Boolean SuperbillStatusReadyToReview{ get; set; }
        public Boolean SuperbillStatusAll{ get; set; }
        public Boolean StandardVisit{ get; set; }
        public Boolean RefillVisit{ get; set; }
        public Boolean PrivateVisit{ get; set; }
        public Boolean LabVisit{ get; set; }
        public Boolean StrikeOutVisit { get; set; }
        public Boolean VisitsAll { get; set; }
        public Boolean VisitHasAppt { get; set; }
        public Boolean VisitNoAppt { get; set; }
        public Guid AppointmentStatusUid { get; set; }
        public Guid CalendarUid { get; set; }
        /// <summary>
        /// Unless assigned, both dates keep DateTime.MinValue.
        /// </summary>
        public DateTime VisitStartDate { get; set; }
        public DateTime VisitEndDate { get; set; }
        /// <summary>
        /// The id lists are public fields that start as empty lists rather than null, so callers
        /// can add to them at once, though any caller may replace one.
        /// </summary>
        public List<Guid> Provider = new List<Guid>() ;
        public List<Guid> RenderingProvider = new List<Guid>() ;
        public List<Guid> LastModifiedUser = new List<Guid>() ; 
        public List<Guid> CosignProvider = new List<Guid>() ;  
        public List<Guid> OriginatingProvider = new List<Guid>() ; 
        public List<Guid> ClinicalNoteType = new List<Guid>() ; 
        public List<Guid> Patient = new List<Guid>();
        public List<Guid> ServiceSite = new List<Guid>();
        public List<Guid> TranscriptonStatus = new List<Guid>();
    }
}
