/*
 * Request bodies for saving clinical data, with one class per kind of record, and almost all of
 * them derive from VendorIdBase. Most members are public fields rather than properties. Nearly
 * every date and vendor id is a string, so these types check no date or Guid format. Coded values
 * travel as SystemCodeDto objects, and list members start as empty lists. Only
 * SaveAppointmentStatusDto carries Required attributes; the other classes place no constraint on
 * which fields are present.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;


namespace FrameworkBO.Server.InteliChart.Models
{
    public class SaveAppointmentStatusDto : VendorIdBase
    {   
        /// <summary>
        /// Required marks the status id, Name, VendorPracticeId and VendorModifyDate; Description
        /// is the one member left unmarked.
        /// </summary>
        [Required]
        public string VendorAppointmentStatusId;
        
        [Required]
        public string Name;
        
        public string Description;
        
        [Required]
        public string VendorPracticeId;
      
        [Required]
        public string VendorModifyDate;
    }

    /// <summary>
    /// Save body for an assessment: a description plus vendor ids for assessment, person, practice,
    /// provider and encounter, with the modify date as text.
    /// </summary>
    public class SaveAssessmentDto : VendorIdBase
    {
        public string Description;    
        public string VendorAssessmentId;             
        public string VendorPersonId;             
        public string VendorPracticeId;              
        public string VendorProviderId;            
        public string VendorEncounterId;           
        public string VendorModifyDate;                    
    }

    /// <summary>
    /// Save body for a care plan; care team members and problems are nested lists, and each starts
    /// empty.
    /// </summary>
    public class SaveCarePlanDto : VendorIdBase
    {        
        public string VendorPersonId;        
        public string VendorPracticeId;         
        public string VendorEncounterId;          
        public string VendorCarePlanId;          
        public string VendorCarePlanModifyDateTime;      
        public string VendorPrimaryCareProviderId;
      
        /// <summary>
        /// Initialized at declaration, so adding members needs no null check, although a caller can
        /// still replace the list with null.
        /// </summary>
        public IList<SaveCarePlan_CareTeamMemberDto> CareTeamMember = new List<SaveCarePlan_CareTeamMemberDto>();
       
        public IList<SaveCarePlan_CareProblemDto> Problems = new List<SaveCarePlan_CareProblemDto>();    
    }

    /// <summary>
    /// Adds the vendor document Guid to the payload parameters. Unlike the other classes here, it
    /// does not derive from VendorIdBase and it uses a property instead of a field.
    /// </summary>
    public class SaveDocumentCreatePayloadParameters : IcCreatePayloadParameters
    {
        public Guid VendorDocumentId { get; set; }
    }

    /// <summary>
    /// Shares most member names with AttachmentMetaData_OutOfDate_DTO, but the dates here are
    /// strings and the size, deletion and rule-bypass values are nullable.
    /// </summary>
    public class SaveDocumentMetaDataDto : VendorIdBase
    {
        public string VendorPersonId;
        public string VendorPracticeId;
        public string VendorEncounterId;
        public string VendorDocumentId;
        public string FileName;
        public string FileDescription;
        public string ApplicationType;
        /// <summary>
        /// Nullable, so an omitted size stays null and is distinct from 0; the same holds for
        /// IsDeleted and BypassDocumentRules compared with false.
        /// </summary>
        public int? Size;             
        public bool? IsDeleted;
        public bool? BypassDocumentRules;     
        public string VendorModifyDate;
        public string SignOffDate;          
        /// <summary>
        /// An integer type set beside DocumentCode; the two are independent, so either can be set
        /// without the other.
        /// </summary>
        public Nullable<int> DocumentType;
        public SystemCodeDto DocumentCode;
    }

    /// <summary>
    /// Save body for a goal; GoalDate and VendorModifyDate are text.
    /// </summary>
    public class SaveGoalDto : VendorIdBase
    {
       public string Description;       
       public string GoalDate;       
       public string VendorGoalId;
      
       public string VendorPersonId;
      
       public string VendorPracticeId;
      
       public string VendorProviderId;
       
       public string VendorEncounterId;

       public string VendorModifyDate;   
    }

    /// <summary>
    /// Save body for a health concern; ConcernType is a nullable int, so an absent type is distinct
    /// from 0.
    /// </summary>
    public class SaveHealthConcernDto: VendorIdBase
    {
       public string Description;      
       public Nullable<int> ConcernType;       
       /// <summary>
       /// VendorEntityId and VendorHealthConcernId are separate strings, and nothing here links
       /// them.
       /// </summary>
       public string VendorEntityId;      
       public string VendorHealthConcernId;       
       public string ReportedDate;
     
       public string VendorPersonId;
      
       public string VendorPracticeId;
      
       public string VendorProviderId;
       
       public string VendorEncounterId;
      
       public string VendorModifyDate;    
    }

    /// <summary>
    /// Save body for an imaging result; the test code travels as a single SystemCodeDto, and the
    /// observation and modify dates are text.
    /// </summary>
    public class SaveImagingResultDto : VendorIdBase
    {        
        public string VendorImagingResultId;      
        public string VendorPersonId;     
        public string VendorPracticeId;      
        public string VendorEncounterId;    
        public string VendorModifyDate;
        public string VendorOrderingProviderId; 
        public SystemCodeDto TestCode;       
        public string TestDescription;     
        public string ObservationDate;     
        public string ResultNarrative;     
        public string ResultFlags;    
        public string VendorLaboratoryId;
    }

    /// <summary>
    /// Save body for an immunization. Most values, including Sequence and ImmunizationDateHasTime,
    /// are strings. The provider, encounter and location ids are nullable Guids, while
    /// CdaActStatusType and ImmunizationStatus are non-nullable ints that default to 0 when
    /// omitted.
    /// </summary>
    public class SaveImmunizationDto : VendorIdBase
    {       
       public string VendorPersonId;       
       public string VendorPracticeID;      
       public string VendorImmunizationId;      
       public string ImmunizationDate;         
       public string ImmunizationDateHasTime;    
       public string Name;      
       public string Sequence;      
       public string Comments;      
       public string Amount;      
       public string LotNumber;      
       public string ExpirationDate;      
       public string MfgName;       
       public string Route;      
       public string Site;
       public string SNOMEDConcept;
       public string SNOMEDNumber;    
       public string CVXCode;      
       public Nullable<Guid> VendorProviderId;      
       public Nullable<Guid> VendorEncounterId;      
       public Nullable<Guid> VendorLocationId;         
       public int CdaActStatusType;      
       public string VendorModifyUserId;      
       public string VendorModifyDate;
       public int ImmunizationStatus;  
       public SystemCodeDto ImmunizationCode;
       /// <summary>
       /// Nullable, so a missing refusal code stays null rather than 0.
       /// </summary>
       public Nullable<int> RefusalCode;
    }

    /// <summary>
    /// Save body for an insurance policy; amounts and dates are held as text.
    /// </summary>
    public class SaveInsurancePolicyDto : VendorIdBase
    {       
        public string VendorPersonId;
        
        public string VendorPracticeId;
        
        public string VendorInsurancePolicyId;
        
        public string VendorPayerId;
        
        public string GroupName;
        
        public string GroupNumber; 
        
        public string PolicyNumber; 
        
        public string PlanNumber; 
        
        public string CoPayAmount;
        
        public string NameOnCard;   
        
        public string EffectiveDate;
        
        public string ExpirationDate;               
        
        /// <summary>
        /// IsActive, IsAvailable and IsPrimary are non-nullable bools that read false when not set,
        /// so a missing value cannot be told apart from an explicit false.
        /// </summary>
        public bool IsActive;               
        
        public bool IsAvailable;
        
        public bool IsPrimary;             
      
        public string VendorModifyDate;
    }

    /// <summary>
    /// Save body for one lab result row that mixes order-level ids and numbers with result-level
    /// value, units, range and flags; ResultCode is a SystemCodeDto.
    /// </summary>
    public class SaveLabDto : VendorIdBase
    {       
     
        public string VendorPersonId;
        
        public string VendorPracticeId;
        
        public string VendorLabMasterId;
        
        public string VendorOrderingProviderId;
        
        public string VendorAttendingProviderId;
        
        public string VendorEncounterId;
        
        public string PlacerOrderNumber;
        
        public string FillerOrderNumber;
        
        public string ReportedDate;
        
        public string SourceBatteryId;
        
        public string SourceBatteryDescription;
        
        public string LabCode;
        
        public string LabCodeSystem;
        
        public string ReviewDate;
       
        public string ReviewVendorUserId;
     
        public string VendorModifyDate;
       
        public string VendorLabDetailId;
        
        public SystemCodeDto ResultCode;
      
        public string VendorLaboratoryId;
        
        public string Value;
     
        /// <summary>
        /// The only non-string scalar in this class; it defaults to 0 when not set.
        /// </summary>
        public int SequenceNumber;
        
        public string ObsDescription;
        
        public string ObsDate;
        
        public string Units;
        
        public string Range;
      
        public string Flags;

        
        public string Note;
    }

    /// <summary>
    /// Save body for a completed lab order; it has the same fields as SaveLabOrderPendingDto.
    /// </summary>
    public class SaveLabOrderCompleteDto : VendorIdBase
    {          
        
        public string VendorModifyUserId;
        
        public string VendorModifyDate;
       
        public string VendorLabOrderId;
        
        public string VendorEncounterId;
        
        public string Description;
       
        public string Code;
        
        public string CodeSystem;
        
        public string ScheduleDate;
        
        public string VendorPersonId;
    }

    /// <summary>
    /// Same fields as SaveLabOrderCompleteDto but a separate type, so a change to one does not
    /// reach the other.
    /// </summary>
    public class SaveLabOrderPendingDto : VendorIdBase
    {   
        
        public string VendorModifyUserId;
       
        public string VendorModifyDate;
      
        public string VendorLabOrderId;
       
        public string VendorEncounterId;
      
        public string Description;
     
        public string Code;
    
        public string CodeSystem;
       
        public string ScheduleDate;
       
        public string VendorPersonId;
    }

    /// <summary>
    /// Matches the pending and complete order bodies except that it has no VendorModifyUserId.
    /// </summary>
    public class SaveLabOrderScheduledDto : VendorIdBase
    {      
        
        public string VendorModifyDate;
        
        public string VendorLabOrderId;
       
        public string VendorEncounterId;
      
        public string Description;
        
        public string Code;
       
        public string CodeSystem;
       
        public string ScheduleDate;
      
        public string VendorPersonId;       
    }

    /// <summary>
    /// Save body for a treatment plan; EntityType is a non-nullable TreatmentPlanEntityType, so it
    /// takes the enum's zero value when omitted.
    /// </summary>
    public class SavePlanOfTreatmentDto : VendorIdBase
    {     
        
        public string Description;
        
        public string PerformDate;
        
        public string VendorTreatmentPlanId;
        
        public TreatmentPlanEntityType EntityType;
        
        public string VendorEntityId;
        
        public string VendorPersonId;
       
        public string VendorPracticeId;
       
        public string VendorProviderId;
       
        public string VendorEncounterId;
        
        public string VendorModifyDate;
    }

    /// <summary>
    /// Save body for a device identifier; Inactive is a string, as in
    /// PatientMedicalDeviceHistory_OutOfDate_DTO, and DeviceCode is a SystemCodeDto.
    /// </summary>
    public class SaveUniqueDeviceIdentifierDto : VendorIdBase
    {
        
        public string VendorUniqueDeviceIdentifier;
        
        public string SigningAuthority;
        
        public string VendorPersonId;
        
        public string VendorPracticeId;
        
        public string VendorProviderId;
        
        public string VendorEncounterProcedureId;
        
        public string Description;
        
        public SystemCodeDto DeviceCode;
        
        public string ScopingEntity;
        
        public string VendorModifyDate;
        
        public string Inactive;
    }

    /// <summary>
    /// Save body for vital signs tied to one encounter id, with the observations held in the
    /// VitalSigns list, which starts empty.
    /// </summary>
    public class SaveVitalSignsByTypeDto : VendorIdBase
    {       
        public string VendorPersonId;        
        public string VendorPracticeId;
        public string VendorVitalSignsId;        
        public string VendorEncounterId;
        public string VendorModifyDate;
        public string ReportedDate;
        /// <summary>
        /// Typed as a concrete List, whereas SaveCarePlanDto's nested lists are typed as IList.
        /// </summary>
        public List<VitalSignObservationDto> VitalSigns = new List<VitalSignObservationDto>();
    }
}
