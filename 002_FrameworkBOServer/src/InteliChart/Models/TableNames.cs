/*
 * Gives compile-checked spellings for table names; each value matches its identifier. The values
 * are const, so C# copies them into every referencing assembly at compile time, and changing one
 * takes effect there only after that assembly is rebuilt. They are plain case-sensitive strings,
 * which fit string parameters such as the tableName arguments of
 * IForceResendOfSavePayload.ForceResend.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public static class TableNames
    {
        /// <summary>
        /// The 40 constants are kept in alphabetical order, with blank lines splitting them into
        /// five groups.
        /// </summary>
        public const string Account = "Account";
        public const string AccountResponsibleParty = "AccountResponsibleParty";
        public const string Appointment = "Appointment";
        public const string Attachment = "Attachment";
        public const string CommunicationPreference = "CommunicationPreference";
        
        /// <summary>
        /// The names without a List prefix and those with it sit in one sorted run, so a new
        /// constant can be placed by its spelling alone.
        /// </summary>
        public const string ImmunizationHistory = "ImmunizationHistory";
        public const string InsurancePlan = "InsurancePlan";
        public const string ListAppointmentStatus = "ListAppointmentStatus";
        public const string ListAppointmentType = "ListAppointmentType";
        public const string ListAttachmentType = "ListAttachmentType";
        public const string ListCalendar = "ListCalendar";
        public const string ListEthnicity = "ListEthnicity";
        public const string ListLaboratory = "ListLaboratory";
        public const string ListRace = "ListRace";
        public const string ListServiceSite = "ListServiceSite";

        public const string MedicationSIG = "MedicationSIG";
        public const string ObservationOrder = "ObservationOrder";
        public const string ObservationValue = "ObservationValue";
        public const string Patient = "Patient";
        /// <summary>
        /// The PatientCP_ names keep their underscore; the value is the exact string, so dropping
        /// the underscore would give a different name.
        /// </summary>
        public const string PatientCP_CarePlan = "PatientCP_CarePlan";
        public const string PatientCP_GoalHistory = "PatientCP_GoalHistory";
        public const string PatientCP_HealthConcernHistory = "PatientCP_HealthConcernHistory";
        public const string PatientFamilyHistoryDisease = "PatientFamilyHistoryDisease";
        public const string PatientHistory = "PatientHistory";
        public const string PatientHistoryDetail = "PatientHistoryDetail";

        public const string PatientMedicalDeviceHistory = "PatientMedicalDeviceHistory";
        public const string PatientProblemDiagnosisHistory = "PatientProblemDiagnosisHistory";
        public const string PatientReferral = "PatientReferral";
        public const string PersonInsurancePlan = "PersonInsurancePlan";
        public const string PracticeSettings = "PracticeSettings";
        public const string Provider = "Provider";
        public const string RelPatientMedication = "RelPatientMedication";
        public const string StatementBatchDetail = "StatementBatchDetail";

        /// <summary>
        /// UserPRM keeps its upper-case suffix exactly, since string equality is case-sensitive by
        /// default.
        /// </summary>
        public const string UserPRM = "UserPRM";
        public const string Visit = "Visit";
        public const string VisitCC = "VisitCC";
        public const string VisitComment = "VisitComment";
        public const string VisitDiagnosis = "VisitDiagnosis";
        public const string VisitPlanDiagnosis = "VisitPlanDiagnosis";
        public const string VisitProcedure = "VisitProcedure";
    }
}
