/*
 * Names API event kinds with explicit integer values, so each member keeps its number if members
 * are reordered or new ones are inserted between them.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// The enum is not marked [Flags], so its values are plain codes. Combining them bitwise lands
    /// on other members: MessageFromPatient | FormSubmission is 1 | 2 = 3, which is
    /// DemographicUpdate.
    /// </summary>
    public enum ApiEventType
    {
        /// <summary>
        /// Values run without gaps from 1 to 64. default(ApiEventType) is 0, which no member names,
        /// so an unset value can be told apart from every real event.
        /// </summary>
        MessageFromPatient = 1,
        FormSubmission = 2,
        DemographicUpdate = 3,
        SocialHxUpdate = 4,
        FamilyHxUpdate = 5,
        MedicalHxUpdate = 6,
        MessageToPatientFromPortal = 7,
        MedRefillRequest = 8,
        PendingReferralRequest = 9,
        SearchAppointmentSlots = 10,
        AppointmentCancelRequest = 11,
        AppointmentRescheduleRequest = 12,
        AppointmentRequest = 13,
        AllergyUpdate = 14,
        SignedOffResult = 15,
        CdaVdt = 16,
        GenericAppointmentRequest = 17,
        NewCdaDocument = 18,
        LiveAppointmentRequest = 19,
        PaymentsMadeOnline = 20,
        /// <summary>
        /// The IncludeUnaccepted members, 21 to 25, are separate codes and not flags added to their
        /// counterparts: DemographicUpdate is 3, while DemographicUpdateIncludeUnaccepted is 21.
        /// </summary>
        DemographicUpdateIncludeUnaccepted = 21,
        SocialHxUpdateIncludeUnaccepted = 22,
        FamilyHxUpdateIncludeUnaccepted = 23,
        MedicalHxUpdateIncludeUnaccepted = 24,
        AllergyUpdateIncludeUnaccepted = 25,
        AccountAuthenticationRequest = 26,
        PinGeneration = 27,
        SurveySubmission = 28,
        NotifyResultsRequest = 29,
        DocumentRequest = 30,
        PasscodeGeneration = 31,
        LoadPatientOnDemand = 32,
        NotifyAppointmentConfirmationRequest = 33,
        AccountSelfRegistered = 34,
        ActivityRequest = 35,
        Intake = 36,
        FormRequest = 37,
        SavePatient = 38,
        PatientPayment = 39,
        MostRecentDataMappingTermValues = 40,
        AppointmentStatus = 41,
        LoadPatientOnDemandWithForce = 42,
        LoadReferenceDataOnDemand = 43,
        CheckVendorCommunicationStatus = 44,
        PatientAccountReset = 45,
        StatementRequest = 46,
        NotifyAppointmentCancellationRequest = 47,
        NotifyAppointmentCancellationDirect = 48,
        PatientEHealthCheckIn = 49,
        InsuranceCardData = 50,
        PrimaryIdentificationData = 51,
        VirtualVisitSummary = 52,
        CreateOnDemandeHealthAppointment = 53,
        TwoWayTextTranscript = 54,
        DirectTrustMessageFromPortal = 55,
        AddPatientToWaitlist = 56,
        RemovePatientFromWaitlist = 57,
        PatientIntakePayment = 58,
        FormDeliverySubmissionReschedule = 59,
        FamilyPortalMessageThreadTranscript = 60,
        PatientIntakeHoldingPayment = 61,
        IntakeInsuranceSendToPm = 62,
        InsuranceEligibilityResult = 63,
        /// <summary>
        /// New members can take 65 onward without reaching All at 1002. Casting an undefined int
        /// such as 65 still compiles and runs, and Enum.IsDefined returns false for it.
        /// </summary>
        PersonDataLoadReset = 64,

        //Helper 1000+
        All = 1002
    }
}
