/*
 * Lists, as one enum nested in the partial VisitContentSource class, every visit field a template
 * can name. The members are kept in ordinal, case-sensitive order, which is why DXWithCodes comes
 * before DxAddendumNotes and RXWithTracking before RenderingProviderDirectAddress.
 */
namespace FrameworkBO.Util.DataFormatters
{
    public partial class VisitContentSource
    {
        /// <summary>
        /// Names of the visit fields a template can hold; each name is the element the source writes.
        /// </summary>
        public enum FieldNames
        {
            /// <summary>
            /// No member has an explicit value, so each one's number is its position counting from
            /// zero: ABNProceduresSpanish is 1 and ActivitySinceLastVisit is 2. Adding a name
            /// anywhere but the end renumbers every later member, which matters wherever these
            /// values are kept as integers rather than as names.
            /// </summary>
            ABNProcedures, ABNProceduresSpanish, ActivitySinceLastVisit, ActivlanleRiationBeforeVisit,
            ActivlanleRiationBeforeVisitShort, ActivlanleRiationBeforeVisitShortWithAssociations,
            ActivlanleRiationBeforeVisitWithAssociations, ArticulatedPlanText, ArticulatedPlanTextAddendumNotes,
            AssessmentForms, Attachment, AttachmentGroup, AttachmentsToVisitList, CCAddendumNotes, CCComment,
            CCCommentAddendumNotes, CCHPI, CCHPIClause, CCPhrase, CCPhraseNotes, ClinicalNoteType, Column, DSMIVDX,
            DSMIVDXWithCodes, DX, DXAssociationParagraph, DXCodesOnly, DXComment, DXCommentAddendumNotes, DXWithCodes,
            DxAddendumNotes, EndTime, FaxToPatient, FaxToPrimaryCareProvider, FaxToReferralProvider,
            FaxToReferringProvider, FormattedList, FormattedText, GeneralComment, HPIAddendumNotes, HPIComment,
            HPICommentAddendumNotes, Header, Historian, InternalNotes, InternalNotesAddendumNotes, MedicalDecisionMaking,
            MedicationDiscontinuedInVisit, NextAppointmentsList, NextAppointmentsListAll, ObservationValue,
            /// <summary>
            /// Many fields come in families that share a prefix: a base field, a Comment field and
            /// AddendumNotes variants. PE, PEComment, PECommentAddendumNotes and PEAddendumNotes
            /// are one example, so a new family member has to be added under each of its names.
            /// </summary>
            ObservationValues, OtherCC, PE, PEAbnormalParagraph, PEAddendumNotes, PEComment, PECommentAddendumNotes,
            PatientInstruction, PatientInstructionAddendumNotes, PatientMedicationSummary, PlanComment,
            PlanCommentAddendumNotes, PlanParagraph, ROSAddendumNotes, ROSComment, ROSCommentAddendumNotes, ROSParagraph,
            ROSParagraphComplaintsOnly, ROSParagraphDeniesOnly, RX, RXAdministeredDetail, RXComment,
            RXCommentAddendumNotes, RXDetail, RXNoAssociation, RXShort, RXShortWithAssociation, RXWithTracking,
            ReferToProviders, ReferralProvidersList, ReimbursementRuleServicesCodesAndReasons,
            ReimbursementRuleServicesParagraph, RenderingProviderDirectAddress, ResultTracking,
            ResultsAssociatedThisVisit, ResultsAssociatedThisVisitFullComments, ReturnVisitTime,
            ReviewOfHistoryParagraph, Row, RxAddendumNotes, SOAddendumNotes, SODxAssociations, SOResults,
            SPAddendumNotes, SPDxAssociations, SPEandMComment, SPResults, ServicesOrdered, ServicesOrderedByGroup,
            ServicesOrderedComment, ServicesOrderedCommentAddendumNotes, ServicesOrderedHistory,
            ServicesOrderedWithCodeByGroup, ServicesOrderedWithCodes, ServicesPerformed, ServicesPerformedByGroup,
            ServicesPerformedComment, ServicesPerformedCommentAddendumNotes, ServicesPerformedHistory,
            ServicesPerformedWithCodeByGroup, ServicesPerformedWithCodes, StartTime, VisitAccountEligibilityFund,
            VisitAccountFundType, VisitAccountName, VisitAccountPatientBalance, VisitAccountRegion,
            VisitAccountTotalBalance, VisitAccountType, VisitActionItem, VisitApprovalStatus, VisitAttachments,
            VisitCompletedDate, VisitConfidentialNote, VisitCosignSignature, VisitCosignStatus, VisitDate,
            VisitProviderSignature, VisitReferredTo, VisitSavedDate, VisitServiceSiteDirectAddress, VisitServiceSiteName,
            VisitServiceSitePhones, VisitStatus, VitalsAddendumNotes, VitalsBMI, VitalsBloodPressure,
            /// <summary>
            /// Each numbered blood pressure reading is its own member, so a fifth reading would
            /// need a new name here.
            /// </summary>
            VitalsBloodPressure2, VitalsBloodPressure3, VitalsBloodPressure4, VitalsComment, VitalsCommentAddendumNotes,
            VitalsHeadCircumference, VitalsHeight, VitalsRespirationRate, VitalsSittingHeartRate, VitalsSpO2,
            /// <summary>
            /// The last member has no trailing comma. A name added after it keeps every earlier
            /// number unchanged.
            /// </summary>
            VitalsStandingHeartRate, VitalsSupineHeartRate, VitalsTemperature, VitalsWeight
        }
    }
}
