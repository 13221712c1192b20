namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Numbers name entity kinds in delete payloads; keep them fixed.
    /// </summary>
    public enum DeletableRegistryEntityEnum
    {
        Allergy = 1,
        Appointment = 2,
        Encounter = 3,
        EncounterDiagnosis = 4,
        EncounterProcedure = 5,
        FamilyHistory = 6,
        Immunization = 7, // ImmunizationHistory OR PatientVaccination (PatientHistory)
        InsurancePolicy = 8,
        LabDetail = 9,
        LabMaster = 10,
        MedicalHistory = 11,
        Medication = 12,
        SocialHistory = 13,
        /// <summary>
        /// Carries an observation order uid, not a vital sign row.
        /// </summary>
        VitalSigns = 14, // Actually this is ObservationOrderUid don't worry about it
        EncounterReason = 15,
        PatientEducation = 16, //DataMapping
        Vaccination = 17, // table: ImmunizationHistory
        EncounterFunctionalStatus = 18, //Datamapping .. encountercarecontext
        EncounterInstructionsClinical = 19, //datamapping
        EncounterInstructionsDischarge = 20, //datamapping
        EncounterInstructionsDecisionAid = 21, // datamapping
        EncounterCareTeamConsultingProvider = 22, // datamapping
        EncounterCareTeamPrimaryCareProvider = 23, // datamapping
        EncounterCareTeamReferringProvider = 24, // datamapping
        EncounterCareTeamMember = 25, // datamapping
        EncounterCarePlan = 26,
        EncounterCognitiveStatus = 27,
        UniqueDeviceIdentifier = 28, // PatientImplants, PatientMedicalDeviceHistory
        HealthConcern = 29,
        Goal = 30,
        TreatmentPlan = 31,
        Assessment = 32,
        ImagingResult = 33,
        FunctionalStatus = 34,
        CognitiveStatus = 35,
        HealthObservation = 36, // ObservationOrder/ObservationValue/LabResults
        Activities = 37, // Used by EncounterCarePlan
        Meals = 38,  // Used by EncounterCarePlan
        AdministeredMedications = 39, // Used by EncounterCarePlan
        /// <summary>
        /// Entries 40 to 42 stand for "no known" records, not normal rows.
        /// </summary>
        AllergyNoKnown = 40, // Allergy (three forms of NoKnown as defined below).
        MedicationNoKnown = 41, // Medication (three forms of NoKnown as defined below).
        ProblemNoKnown = 42, // Problem (three forms of NoKnown as defined below).
        /// <summary>
        /// Problem is keyed by diagnosis workup id.
        /// </summary>
        Problem = 43, // Diagnosis WorkupId (3 Possible)
        StatementDocumentInfo = 44, //Preliminary Hospital details from statement charges
        PathologyResult = 45, // Result details that are not part of 'lab results'
    }



}
