/*
 * Holds the names of 22 stored procedures for the EHI extract as one shared static list: the first
 * fourteen carry a Deconversion prefix and the last eight do not.
 */
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.EHIExtract
{
    public class DataDeconversionService
    {
        #region Stored Procedures
        /// <summary>
        /// The field is static and not readonly, so every caller in the process sees the same list,
        /// and it can be replaced or changed at run time. Entries keep the order written here.
        /// </summary>
        public static List<string> StoredProcedures = new List<string>()
        {
            "EHIExtract_Deconversion_Vitals",
            "EHIExtract_Deconversion_ActivlanleRiation",
            "EHIExtract_Deconversion_Allergies",
            "EHIExtract_Deconversion_FamilyHistory",
            "EHIExtract_Deconversion_Immunization",
            "EHIExtract_Deconversion_MedicalHistory",
            "EHIExtract_Deconversion_ProblemList",
            "EHIExtract_Deconversion_Results",
            "EHIExtract_Deconversion_SocialHistory",
            "EHIExtract_Deconversion_VisitComment",
            "EHIExtract_Deconversion_ResponsibleParty",
            "EHIExtract_Deconversion_PatientInsurance",
            "EHIExtract_Deconversion_PatientDemographics",
            "EHIExtract_Deconversion_AppointmentInformation",
            "EHIExtract_AuditTrail",
            "EHIExtract_Employment",
            "EHIExtract_PatientLedger",
            "EHIExtract_Contacts",
            "EHIExtract_ResponseReport",
            "EHIExtract_PatientReferrals",
            "EHIExtract_Providers",
            "EHIExtract_Eligibility",
        };
        #endregion
    }
}
