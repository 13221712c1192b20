/*
 * Declares the nested enumerations the English text formatter uses to name what it formats. Style
 * picks the kind of record being formatted, FieldNames lists the values that can be asked for, and
 * the private UnPublishedFields holds further names used inside the class. None of the three sets
 * explicit values, so each member's number is its position counted from zero, and no member
 * carries data or behavior of its own. Because the class is partial, every other part of
 * EnglishTextFormatter can use these types, while UnPublishedFields cannot be reached from outside
 * the class.
 */
using cyviRix.Framework.Service;

namespace cyviRix.FrameworkBO.Util
{
    /// <summary>
    /// The English Text Formatter service.
    /// </summary>
    public partial class EnglishTextFormatter : SecuredSyncTask
    {
        /// <summary>
        /// Supported formatting styles.
        /// </summary>
        public enum Style
        {
            /// <summary>
            /// NotSet is 0, which is also default(Style), so a Style field or array element that is
            /// never assigned reads as NotSet. Unknown below shares the value 0, so a switch over
            /// Style cannot have case labels for both. Enum.ToString or Enum.GetName on 0 may
            /// return either name, so code should compare Style values rather than their name
            /// strings.
            /// </summary>
            NotSet,
            /// <summary>
            /// Values follow position: AccountResponsible is 1, Appointment 2, and so on up to
            /// VisitProcedure at 9. Inserting a member above another shifts every later number,
            /// which changes the result for any code that stores a Style as an integer or casts one
            /// from an integer.
            /// </summary>
            AccountResponsible,
            Appointment,
            Message,
            /// <summary>
            /// Style.Message has value 4 and is a different member from UnPublishedFields.Message,
            /// which has value 16. The shared name works only because each enum is its own scope,
            /// so code that uses both has to qualify which one it means.
            /// </summary>
            Patient,
            PatientWithMessages,
            /// <summary>
            /// Style.Provider is 6, while UnPublishedFields.Provider is 38, so the matching names
            /// do not imply matching numbers.
            /// </summary>
            Provider,
            Visit,
            VisitRPN,
            /// <summary>
            /// VisitProcedure, at 9, is the highest distinct value; Unknown adds a second name for
            /// 0 rather than a new value, so Enum.GetValues returns 0 twice.
            /// </summary>
            VisitProcedure,
            /// <summary>
            /// The name some paths use for NotSet: no style chosen, as when a Server method is
            /// called directly instead of through Start.
            /// </summary>
            Unknown = NotSet
        }

        /// <summary>
        /// The unpublished fields.
        /// </summary>
        private enum UnPublishedFields
        {
            /// <summary>
            /// Values run from ActiveProblem at 0 to CCHPI at 77, 78 members in all. Singular and
            /// plural pairs such as ActiveProblem and ActiveProblems are separate members with
            /// adjacent values, 0 and 1, so code that handles one does not cover the other.
            /// </summary>
            ActiveProblem,
            ActiveProblems,
            AttachmentGroup,
            Attachment,
            CaseModuleInitialPE,
            CCAddendumNotes,
            ChangedMedication,
            ChangedMedications,
            Column,
            DxAddendumNotes,
            Header,
            HealthMaintenanceRule,
            HealthMaintenanceRules,
            HPIAddendumNotes,
            MedicalHistories,
            /// <summary>
            /// UnPublishedFields.MedicalHistory is 15, while FieldNames.MedicalHistory is 95.
            /// Casting 15 to FieldNames gives PatientSecondaryAddressCity, and casting 95 to
            /// UnPublishedFields gives an undefined value without an error, because C# does not
            /// range-check enum casts.
            /// </summary>
            MedicalHistory,
            Message,
            MessageAA,
            MessageAAAttachment,
            MessageApproved,
            MessageERxRefillRequest,
            MessageNote,
            MessageRejected,
            MessageRx,
            MessageRxRefill,
            Messages,
            MessageTC,
            ObservationValue,
            ObservationValues,
            PatientCaseEduForm,
            PatientCaseEduForms,
            PatientCaseModule,
            PatientHistoryComments,
            PatientPhoto,
            PatientResultTracking,
            PEAddendumNotes,
            Pharmacy,
            Phone,
            Provider,
            ProviderMainPhone,
            ProviderDEA,
            RenderingProviderMainPhone,
            ResponseComment,
            ROSAddendumNotes,
            Row,
            RxAddendumNotes,
            RxNoAssociation,
            Rx,
            SOAddendumNotes,
            SODxAssociation,
            SODxAssociations,
            SPAddendumNotes,
            SPDxAssociation,
            SPDxAssociations,
            StandingOrder,
            StandingOrders,
            SurgicalHistories,
            /// <summary>
            /// UnPublishedFields.SurgicalHistory is 57, while FieldNames.SurgicalHistory is 97,
            /// another name shared across the two enums with unrelated numbers.
            /// </summary>
            SurgicalHistory,
            TextLine,
            VisitApprovalProviderSignature,
            VisitAttachments,
            VisitProviderSignature,
            SPEandMComment,
            ReferToProvidersList,
            ReferToProviders,
            ReferToProvider,
            ProviderNotes,
            /// <summary>
            /// The two encoded signature members are 67 and 68, far from VisitProviderSignature at
            /// 61 and VisitApprovalProviderSignature at 59, so related names do not have adjacent
            /// numbers here either.
            /// </summary>
            VisitApprovalProviderSignatureEncoded,
            VisitProviderSignatureEncoded,
            MessageAuthorization,
            ServiceCode,
            AuthorizationDetail,
            AssociatedCode,
            Complaints,
            Complaint,
            ComplaintHPIs,
            ComplaintHPI,
            /// <summary>
            /// CCHPI is the last member, at 77. Appending new members after it keeps every existing
            /// number unchanged, whereas inserting one earlier shifts all the members that follow
            /// it.
            /// </summary>
            CCHPI
        }

        /// <summary>
        /// The supported field names.
        /// </summary>
        public enum FieldNames
        {
            #region Patient
            /// <summary>
            /// FieldNames starts at 0 with PatientFirstName and ends with VisitCompletedDate at
            /// 478, 479 members in all. The #region blocks only group lines for the editor and do
            /// not affect values, so the fields for one subject are spread across the numbering.
            /// For example, PatientFirstName is 0, PatientMiddleInitial 170 and PatientSuffix 411.
            /// </summary>
            PatientFirstName,
            PatientMiddleName,
            PatientLastName,
            PatientFullName,
            PatientLastCommaFirstName,
            PatientPrimaryAddressLine1,
            PatientPrimaryAddressLine2,
            PatientPrimaryAddressCity,
            PatientPrimaryAddressState,
            PatientPrimaryAddressZip,
            PatientPrimaryAddressFormatted,
            PatientSecondaryAddressLine1,
            PatientSecondaryAddressLine2,
            PatientSecondaryAddressCity,
            PatientSecondaryAddressState,
            PatientSecondaryAddressZip,
            PatientSecondaryAddressFormatted,
            PatientExternalID,
            PatientDOB,
            PatientAge,
            PatientGender,
            PatientMedicalRecordNumber,
            PatientSSN,
            PatientCellPhone,
            PatientFaxPhone,
            PatientHomePhone,
            PatientPagerPhone,
            PatientRxPhone,
            /// <summary>
            /// PatientWorkPhone, at 28, closes the first patient block, but later blocks add
            /// patient members at 170 to 172, 182 to 188 and 411, so a range test such as value
            /// &lt;= PatientWorkPhone would miss them.
            /// </summary>
            PatientWorkPhone,
            #endregion
            #region Provider
            /// <summary>
            /// ObjectPronoun is 29. The three lowercase pronouns have no Provider prefix although
            /// they sit in the Provider region; their capitalized forms are 231 to 233, exactly 202
            /// higher.
            /// </summary>
            ObjectPronoun,
            SubjectPronoun,
            PossessivePronoun,
            ProviderFirstName,
            ProviderLastName,
            ProviderMiddleName,
            ProviderFullName,
            ProviderLastCommaFirstName,
            ProviderPrimaryAddressLine1,
            ProviderPrimaryAddressLine2,
            ProviderPrimaryAddressCity,
            ProviderPrimaryAddressState,
            ProviderPrimaryAddressZip,
            ProviderPrimaryAddressFormatted,
            ProviderSecondaryAddressLine1,
            ProviderSecondaryAddressLine2,
            ProviderSecondaryAddressCity,
            ProviderSecondaryAddressState,
            ProviderSecondaryAddressZip,
            ProviderSecondaryAddressFormatted,
            #endregion
            #region Refer From
            /// <summary>
            /// ReferFromFirstName is 49, and this block runs to ReferFromSecondaryAddressFormatted
            /// at 65 with the same seventeen-part layout as the provider names and addresses above.
            /// </summary>
            ReferFromFirstName,
            ReferFromLastName,
            ReferFromMiddleName,
            ReferFromFullName,
            ReferFromLastCommaFirstName,
            ReferFromPrimaryAddressLine1,
            ReferFromPrimaryAddressLine2,
            ReferFromPrimaryAddressCity,
            ReferFromPrimaryAddressState,
            ReferFromPrimaryAddressZip,
            ReferFromPrimaryAddressFormatted,
            ReferFromSecondaryAddressLine1,
            ReferFromSecondaryAddressLine2,
            ReferFromSecondaryAddressCity,
            ReferFromSecondaryAddressState,
            ReferFromSecondaryAddressZip,
            ReferFromSecondaryAddressFormatted,
            #endregion
            #region Visit
            /// <summary>
            /// VisitDate is 66, and this block runs to ReturnVisitTime at 94. Comment and paragraph
            /// members for the same section, such as ROSComment and ROSParagraph, are separate
            /// values that can be asked for independently.
            /// </summary>
            VisitDate,
            PatientInfoSentence,
            CCParagraph,
            CCComment,
            HPIComment,
            ROSParagraph,
            ROSComment,
            PEParagraph,
            PEComment,
            DXComment,
            DXParagraph,
            RXComment,
            RxParagraph,
            SOComment,
            ServicesOrderedParagraph,
            ServicesPerformedComment,
            ServicesPerformedParagraph,
            ReviewOfHistoryParagraph,
            PlanComment,
            PlanParagraph,
            VitalsParagraph,
            CurrentMedicationParagraph,
            CCPhrase,
            CCPhraseNotes,
            CCHPIClause,
            OtherCC,
            DateLetterCreated,
            EducationComment,
            ReturnVisitTime,
            #endregion
            #region Histories
            /// <summary>
            /// MedicalHistory is 95, and the histories block spans 95 to 110. The matching List
            /// members begin at 282, so adding a history here without a partner in Lists leaves the
            /// two blocks unmatched.
            /// </summary>
            MedicalHistory,
            InfectionHistory,
            SurgicalHistory,
            FamilyHistory,
            GeneticScreening,
            SocialHistory,
            MedicationHistory,
            FoodAllergy,
            DrugAllergy,
            EnvtAllergy,
            ImmunizationHistory,
            ChildImmunizationHistory,
            MenstrualHistory,
            PregnancyHistory,
            SpecialtyQAndA,
            ActiveDiagnosis,
            #endregion
            /// <summary>
            /// Members outside any region simply continue the count: ContactsNamesLine is 111 and
            /// SPResults 117.
            /// </summary>
            ContactsNamesLine,
            ContactsNamesMultiLine,
            ContactsWithAddress,
            SPHistoryParagraph,
            SOHistoryParagraph,
            SOResults,
            SPResults,
            #region Other
            ProviderSpecialty,
            ReferFromSpecialty,
            #endregion
            #region Account Responsible
            /// <summary>
            /// AccountResponsibleFirstName is 120, and the block repeats the same seventeen name
            /// and address parts used for patient, provider and refer-from.
            /// </summary>
            AccountResponsibleFirstName,
            AccountResponsibleMiddleName,
            AccountResponsibleLastName,
            AccountResponsibleFullName,
            AccountResponsibleLastCommaFirstName,
            AccountResponsiblePrimaryAddressLine1,
            AccountResponsiblePrimaryAddressLine2,
            AccountResponsiblePrimaryAddressCity,
            AccountResponsiblePrimaryAddressState,
            AccountResponsiblePrimaryAddressZip,
            AccountResponsiblePrimaryAddressFormatted,
            AccountResponsibleSecondaryAddressLine1,
            AccountResponsibleSecondaryAddressLine2,
            AccountResponsibleSecondaryAddressCity,
            AccountResponsibleSecondaryAddressState,
            AccountResponsibleSecondaryAddressZip,
            AccountResponsibleSecondaryAddressFormatted,
            #endregion
            #region Titles
            PatientTitle,
            ProviderTitle,
            ReferFromTitle,
            AccountResponsibleTitle,
            #endregion
            #region Emails
            PatientPrimaryEmail,
            PatientSecondaryEmail,
            ProviderPrimaryEmail,
            ProviderSecondaryEmail,
            ReferFromPrimaryEmail,
            ReferFromSecondaryEmail,
            AccountResponsiblePrimaryEmail,
            AccountResponsibleSecondaryEmail,
            #endregion
            #region Provider Phones
            ProviderCellPhone,
            ProviderFaxPhone,
            ProviderHomePhone,
            ProviderPagerPhone,
            ProviderRxPhone,
            ProviderWorkPhone,
            ReferFromCellPhone,
            ReferFromFaxPhone,
            ReferFromHomePhone,
            ReferFromPagerPhone,
            ReferFromRxPhone,
            ReferFromWorkPhone,
            #endregion
            #region Account Responsible Phones
            AccountResponsibleCellPhone,
            AccountResponsibleFaxPhone,
            AccountResponsibleHomePhone,
            AccountResponsiblePagerPhone,
            AccountResponsibleRxPhone,
            AccountResponsibleWorkPhone,
            #endregion
            #region Reimbursement Rules
            /// <summary>
            /// ReimbursementRuleServicesParagraph is 167; the related
            /// ReimbursementRuleServicesCodesAndReasons is 310, so the two are not neighbors.
            /// </summary>
            ReimbursementRuleServicesParagraph,
            #endregion
            #region Account Responsible DOBs and SSNs
            AccountResponsibleDOB,
            AccountResponsibleSSN,
            #endregion
            #region More Patient Pieces
            /// <summary>
            /// These three are 170 to 172. The same pattern of middle initial, AKA first and AKA
            /// last is repeated for provider, refer-from and account responsible at 173 to 181.
            /// </summary>
            PatientMiddleInitial,
            PatientAKAFirstName,
            PatientAKALastName,
            #endregion
            #region More Provider Pieces
            ProviderMiddleInitial,
            ProviderAKAFirstName,
            ProviderAKALastName,
            #endregion
            #region More Refer From Pieces
            ReferFromMiddleInitial,
            ReferFromAKAFirstName,
            ReferFromAKALastName,
            #endregion
            #region More Account Respnsible Pieces
            AccountResponsibleMiddleInitial,
            AccountResponsibleAKAFirstName,
            AccountResponsibleAKALastName,
            #endregion
            #region Additional Patient Pieces
            PatientDeathDate,
            PatientMaritalStatus,
            PatientRace,
            PatientEthnicity,
            PatientLanguage,
            PatientDominantHand,
            PatientIsHispanic,
            #endregion
            #region Insurance Pieces
            /// <summary>
            /// Primary insurance fields are 189 to 197 and secondary 198 to 206, each with the same
            /// nine parts in the same order; their address fields were added separately at 388 to
            /// 399.
            /// </summary>
            PatientPrimaryInsurancePayerPlan,
            PatientPrimaryInsuranceGroupID,
            PatientPrimaryInsuranceMemberID,
            PatientPrimaryInsuranceSubscriber,
            PatientPrimaryInsuranceSubscriberRelationship,
            PatientPrimaryInsuranceAuthorizeAssignment,
            PatientPrimaryInsurancePrimaryCoPay,
            PatientPrimaryInsuranceSpecialistCoPay,
            PatientPrimaryInsuranceOtherCoPay,
            PatientSecondaryInsurancePayerPlan,
            PatientSecondaryInsuranceGroupID,
            PatientSecondaryInsuranceMemberID,
            PatientSecondaryInsuranceSubscriber,
            PatientSecondaryInsuranceSubscriberRelationship,
            PatientSecondaryInsuranceAuthorizeAssignment,
            PatientSecondaryInsurancePrimaryCoPay,
            PatientSecondaryInsuranceSpecialistCoPay,
            PatientSecondaryInsuranceOtherCoPay,
            #endregion
            #region Account Pieces
            AccountName,
            AccountTotalBalance,
            AccountType,
            AccountPatientBalance,
            AccountSendStatement,
            AccountPaymentPlanMinimum,
            #endregion
            #region More Account Responsible
            /// <summary>
            /// These five are 213 to 217; the account-responsible versions of the same employment
            /// fields are 379 to 383.
            /// </summary>
            PatientEmployer,
            PatientEmploymentStatus,
            PatientOccupation,
            PatientEmployedFrom,
            PatientEmployedTo,
            #endregion
            #region Patient Pharmacy Pieces
            PatientPharmacyName,
            PatientPharmacyAddressLine1,
            PatientPharmacyAddressLine2,
            PatientPharmacyAddressCity,
            PatientPharmacyAddressState,
            PatientPharmacyAddressZip,
            PatientPharmacyAddressFormatted,
            PatientPharmacyCellPhone,
            PatientPharmacyFaxPhone,
            PatientPharmacyHomePhone,
            PatientPharmacyPagerPhone,
            PatientPharmacyRxPhone,
            PatientPharmacyWorkPhone,
            #endregion
            #region Capitalized Pronoun Pieces
            /// <summary>
            /// CapitalizedObjectPronoun is 231, and the three capitalized forms keep the object,
            /// subject, possessive order of the lowercase set at 29 to 31.
            /// </summary>
            CapitalizedObjectPronoun,
            CapitalizedSubjectPronoun,
            CapitalizedPossessivePronoun,
            #endregion
            #region Provider Permanent Signature
            ProviderPermanentSignature,
            #endregion
            #region New Codes With Paragraph Formatting Pieces
            /// <summary>
            /// The WithCodes paragraphs are 235 to 237. They are separate values from DXParagraph,
            /// ServicesOrderedParagraph and ServicesPerformedParagraph, not flags combined with
            /// them.
            /// </summary>
            DXWithCodesParagraph,
            ServicesOrderedWithCodesParagraph,
            ServicesPerformedWithCodesParagraph,
            #endregion
            #region Vitals
            /// <summary>
            /// Individual vitals are 238 to 248, while VitalsParagraph is 216 and VitalsComment
            /// 314.
            /// </summary>
            VitalsWeight,
            VitalsHeight,
            VitalsBMI,
            VitalsHeadCircumference,
            VitalsTemperature,
            VitalsRespirationRate,
            VitalsSpO2,
            VitalsSittingHeartRate,
            VitalsStandingHeartRate,
            VitalsSupineHeartRate,
            VitalsBloodPressure,
            #endregion
            #region DX Association
            DXAssociationParagraph,
            #endregion
            PatientInstruction,
            PEAbnormalParagraph,
            #region Rendering Provider
            /// <summary>
            /// RenderingProviderFirstName is 252, and this block of 30 runs to 281. It carries
            /// names, addresses, title, emails, phones, specialty and AKA parts together, unlike
            /// the older provider fields, which are spread over several blocks.
            /// </summary>
            RenderingProviderFirstName,
            RenderingProviderLastName,
            RenderingProviderMiddleName,
            RenderingProviderFullName,
            RenderingProviderLastCommaFirstName,
            RenderingProviderPrimaryAddressLine1,
            RenderingProviderPrimaryAddressLine2,
            RenderingProviderPrimaryAddressCity,
            RenderingProviderPrimaryAddressState,
            RenderingProviderPrimaryAddressZip,
            RenderingProviderPrimaryAddressFormatted,
            RenderingProviderSecondaryAddressLine1,
            RenderingProviderSecondaryAddressLine2,
            RenderingProviderSecondaryAddressCity,
            RenderingProviderSecondaryAddressState,
            RenderingProviderSecondaryAddressZip,
            RenderingProviderSecondaryAddressFormatted,
            RenderingProviderTitle,
            RenderingProviderPrimaryEmail,
            RenderingProviderSecondaryEmail,
            RenderingProviderCellPhone,
            RenderingProviderFaxPhone,
            RenderingProviderHomePhone,
            RenderingProviderPagerPhone,
            RenderingProviderRxPhone,
            RenderingProviderWorkPhone,
            RenderingProviderSpecialty,
            RenderingProviderMiddleInitial,
            RenderingProviderAKAFirstName,
            RenderingProviderAKALastName,
            #endregion
            #region Lists
            /// <summary>
            /// The Lists block spans 282 to 301. A second Lists region further down adds
            /// AttachmentsToVisitList at 345, and DXList and DXWithCodesList arrive later still at
            /// 400 and 401.
            /// </summary>
            CurrentMedicationList,
            MedicalHistoryList,
            InfectionHistoryList,
            SurgicalHistoryList,
            FamilyHistoryList,
            GeneticScreeningList,
            SocialHistoryList,
            MedicationHistoryList,
            FoodAllergyList,
            DrugAllergyList,
            EnvtAllergyList,
            ImmunizationHistoryList,
            ChildImmunizationHistoryList,
            MenstrualHistoryList,
            PregnancyHistoryList,
            SpecialtyQAndAList,
            ActiveDiagnosisList,
            RxList,
            RxListNoAssociations,
            RxParagraphNoAssociations,
            #endregion
            #region Practice
            PracticeName,
            PracticeAddressLine1,
            PracticeAddressLine2,
            PracticeAddressCity,
            PracticeAddressState,
            PracticeAddressZip,
            PracticeAddressFormatted,
            PracticePhone,
            #endregion
            ReimbursementRuleServicesCodesAndReasons,
            HxComment,
            UserDefinedHistory,
            UserDefinedHistoryList,
            VitalsComment,
            #region Primary Care Provider
            /// <summary>
            /// PrimaryCareProviderFirstName is 315, and this block of 30 runs to 344 in the same
            /// order as the rendering provider block.
            /// </summary>
            PrimaryCareProviderFirstName,
            PrimaryCareProviderLastName,
            PrimaryCareProviderMiddleName,
            PrimaryCareProviderFullName,
            PrimaryCareProviderLastCommaFirstName,
            PrimaryCareProviderPrimaryAddressLine1,
            PrimaryCareProviderPrimaryAddressLine2,
            PrimaryCareProviderPrimaryAddressCity,
            PrimaryCareProviderPrimaryAddressState,
            PrimaryCareProviderPrimaryAddressZip,
            PrimaryCareProviderPrimaryAddressFormatted,
            PrimaryCareProviderSecondaryAddressLine1,
            PrimaryCareProviderSecondaryAddressLine2,
            PrimaryCareProviderSecondaryAddressCity,
            PrimaryCareProviderSecondaryAddressState,
            PrimaryCareProviderSecondaryAddressZip,
            PrimaryCareProviderSecondaryAddressFormatted,
            PrimaryCareProviderSpecialty,
            PrimaryCareProviderTitle,
            PrimaryCareProviderPrimaryEmail,
            PrimaryCareProviderSecondaryEmail,
            PrimaryCareProviderCellPhone,
            PrimaryCareProviderFaxPhone,
            PrimaryCareProviderHomePhone,
            PrimaryCareProviderPagerPhone,
            PrimaryCareProviderRxPhone,
            PrimaryCareProviderWorkPhone,
            PrimaryCareProviderMiddleInitial,
            PrimaryCareProviderAKAFirstName,
            PrimaryCareProviderAKALastName,
            #endregion
            #region Lists
            AttachmentsToVisitList,
            #endregion
            #region ROS
            ROSParagraphDeniesOnly,
            ROSParagraphComplaintsOnly,
            #endregion
            #region Refer To
            /// <summary>
            /// ReferToFirstName is 348, and this block of 31 runs to ReferToSuffix at 378. It
            /// includes its own suffix, while the other people's suffix members were added together
            /// at 411 to 416.
            /// </summary>
            ReferToFirstName,
            ReferToLastName,
            ReferToMiddleName,
            ReferToFullName,
            ReferToLastCommaFirstName,
            ReferToPrimaryAddressLine1,
            ReferToPrimaryAddressLine2,
            ReferToPrimaryAddressCity,
            ReferToPrimaryAddressState,
            ReferToPrimaryAddressZip,
            ReferToPrimaryAddressFormatted,
            ReferToSecondaryAddressLine1,
            ReferToSecondaryAddressLine2,
            ReferToSecondaryAddressCity,
            ReferToSecondaryAddressState,
            ReferToSecondaryAddressZip,
            ReferToSecondaryAddressFormatted,
            ReferToSpecialty,
            ReferToTitle,
            ReferToPrimaryEmail,
            ReferToSecondaryEmail,
            ReferToCellPhone,
            ReferToFaxPhone,
            ReferToHomePhone,
            ReferToPagerPhone,
            ReferToRxPhone,
            ReferToWorkPhone,
            ReferToMiddleInitial,
            ReferToAKAFirstName,
            ReferToAKALastName,
            ReferToSuffix,
            #endregion
            #region Additional Account Responsible
            AccountResponsibleEmployer,
            AccountResponsibleEmploymentStatus,
            AccountResponsibleOccupation,
            AccountResponsibleEmployedFrom,
            AccountResponsibleEmployedTo,
            #endregion
            #region Provider Identifiers
            /// <summary>
            /// These four are 384 to 387, and NPI comes before UPIN for both the provider and the
            /// rendering provider.
            /// </summary>
            ProviderIdentifierNPI,
            ProviderIdentifierUPIN,
            RenderingProviderIdentifierNPI,
            RenderingProviderIdentifierUPIN,
            #endregion
            #region More Insurance Fields
            PatientPrimaryInsuranceAddressLine1,
            PatientPrimaryInsuranceAddressLine2,
            PatientPrimaryInsuranceAddressCity,
            PatientPrimaryInsuranceAddressState,
            PatientPrimaryInsuranceAddressZip,
            PatientPrimaryInsuranceAddressFormatted,
            PatientSecondaryInsuranceAddressLine1,
            PatientSecondaryInsuranceAddressLine2,
            PatientSecondaryInsuranceAddressCity,
            PatientSecondaryInsuranceAddressState,
            PatientSecondaryInsuranceAddressZip,
            PatientSecondaryInsuranceAddressFormatted,
            #endregion
            #region New Lists
            DXList,
            DXWithCodesList,
            #endregion
            #region Faxing
            /// <summary>
            /// The four fax members are 402 to 405.
            /// </summary>
            FaxToReferringProvider,
            FaxToReferralProvider,
            FaxToPatient,
            FaxToPrimaryCareProvider,
            #endregion
            #region Active Diagnosis With Ratings
            /// <summary>
            /// ActiveDiagnosisNamesOnly and ActiveDiagnosisListNamesOnly are 406 and 407, separate
            /// from ActiveDiagnosis at 110 and ActiveDiagnosisList at 301.
            /// </summary>
            ActiveDiagnosisNamesOnly, //for listing names of active problems
            ActiveDiagnosisListNamesOnly, //for listing names of active problems
            #endregion
            /// <summary>
            /// MedicalHistoryNamesOnly and its List form are 408 and 409, and NextAppointmentDate
            /// is 410.
            /// </summary>
            MedicalHistoryNamesOnly,
            MedicalHistoryListNamesOnly,
            NextAppointmentDate,
            #region Suffixes
            /// <summary>
            /// Suffixes are 411 to 416, one for each person kind in the same order as the title
            /// members at 137 to 140, followed by the rendering and primary care providers.
            /// </summary>
            PatientSuffix,
            ProviderSuffix,
            ReferFromSuffix,
            AccountResponsibleSuffix,
            RenderingProviderSuffix,
            PrimaryCareProviderSuffix,
            #endregion
            #region Completeness Tags
            /// <summary>
            /// The completeness members are 417 to 442, alternating a plain member and its List
            /// partner, so each plain member is even and each List member is odd.
            /// </summary>
            CompleteSocialHistory,
            CompleteSocialHistoryList,
            CompleteInfectionHistory,
            CompleteInfectionHistoryList,
            CompleteSurgicalHistory,
            CompleteSurgicalHistoryList,
            CompleteFamilyHistory,
            CompleteFamilyHistoryList,
            CompleteGeneticScreening,
            CompleteGeneticScreeningList,
            /// <summary>
            /// CompletlanleRiationHistory is 427 and its List partner 428. Renaming a member
            /// changes the text that ToString returns and that Enum.Parse accepts, as well as every
            /// reference to it in code.
            /// </summary>
            CompletlanleRiationHistory,
            CompletlanleRiationHistoryList,
            CompleteFoodAllergy,
            CompleteFoodAllergyList,
            CompleteDrugAllergy,
            CompleteDrugAllergyList,
            CompleteEnvtAllergy,
            CompleteEnvtAllergyList,
            CompleteImmunizationHistory,
            CompleteImmunizationHistoryList,
            CompleteMenstrualHistory,
            CompleteMenstrualHistoryList,
            CompletePregnancyHistory,
            CompletePregnancyHistoryList,
            CompleteSpecialtyQAndA,
            CompleteSpecialtyQAndAList,
            #endregion
            #region Appointment
            /// <summary>
            /// Appointment fields are 443 to 451. The case fields follow at 454 to 460 and the site
            /// fields at 468 to 474.
            /// </summary>
            AppointmentStartDate,
            AppointmentReason,
            AppointmentDischargeDate,
            AppointmentCheckinDate,
            AppointmentAuthorizationCode,
            AppointmentStatus,
            AppointmentType,
            AppointmentEndDate,
            AppointmentReferringDate,
            #endregion
            #region Contact
            AccountResponsiblePrimaryContact,
            AccountResponsibleSecondaryContact,
            #endregion
            #region Appointment Case
            /// <summary>
            /// The appointment case fields at 454 to 460 and the visit case fields at 461 to 467
            /// have the same seven parts in the same order, so each visit case member is exactly 7
            /// above its appointment case counterpart.
            /// </summary>
            AppointmentCaseNumber,
            AppointmentCaseName,
            AppointmentCaseStartDate,
            AppointmentCaseEndDate,
            AppointmentCaseAuthorizationCode,
            AppointmentCaseTypeName,
            AppointmentCasePhaseName,
            #endregion
            #region VisitCase
            VisitCaseNumber,
            VisitCaseName,
            VisitCaseStartDate,
            VisitCaseEndDate,
            VisitCaseAuthorizationCode,
            VisitCaseTypeName,
            VisitCasePhaseName,
            #endregion
            #region Appointment Site
            AppointmentSiteName,
            AppointmentSiteAddressLine1,
            AppointmentSiteAddressLine2,
            AppointmentSiteAddressCity,
            AppointmentSiteAddressState,
            AppointmentSiteAddressZip,
            AppointmentSiteAddressFormatted,
            #endregion
            /// <summary>
            /// NextAppointmentsList is 475, and ServicesOrderedList and ServicesPerformedList are
            /// 476 and 477.
            /// </summary>
            NextAppointmentsList,
            ServicesOrderedList,
            ServicesPerformedList,
            /// <summary>
            /// VisitCompletedDate is the last member, at 478. The trailing comma after it is legal
            /// C#, and adding members below it keeps every earlier value the same.
            /// </summary>
            VisitCompletedDate,
        }
    }
}
