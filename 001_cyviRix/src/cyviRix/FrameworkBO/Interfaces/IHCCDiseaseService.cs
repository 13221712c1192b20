/*
 * Declares HCC work for a patient: loading problem-diagnosis history and turning history rows and
 * visit diagnoses into HCC_Dto items. It also computes totals and per-disease values, builds
 * reports, and adds or denies suspected conditions. Several calls take restrictedVisitUids, a list
 * of visit Guids whose meaning is set by the implementation.
 */
using AppService.Core.Models.HCCDisease;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IHCCDiseaseService
    {
        IEntityObjectList<PatientProblemDiagnosisHistory> LoadPatientProblemDiagnosisHistoryForHCC(
            ObjectContext objectContext, List<Guid> restrictedVisitUids, Guid patientUid, DateTime? asOfDate);

        double CurrentYearHCCDiseaseTotal(
            ObjectContext objectContext, List<Guid> restrictedVisitUids, Guid patientUid, Guid userId);

        HCC_Dto GetHCCFromPatientProblemDiagnosisHistory(PatientProblemDiagnosisHistory ppdh, Visit visit);

        HCC_Dto GetHCCFromVisitDiagnosis(VisitDiagnosis visitDx);

        /// <summary>
        /// Takes a user Guid and an asOfDate, whereas HCCResultReport below takes a visit date and
        /// no user.
        /// </summary>
        HCCDiseaseReportDto HCCResultReportRestricted(ObjectContext objectContext, List<Guid> restrictedVisitUids,
            Guid patientId, Guid visitId, Guid userId, DateTime asOfDate, bool showHccModelCat);

        /// <summary>The report as of the visit date, for no particular user.</summary>
        HCCDiseaseReportDto HCCResultReport(ObjectContext objectContext, List<Guid> restrictedVisitUids,
            Guid patientId, Guid visitId, DateTime visitDate, bool showHccModelCat);

        /// <summary>
        /// Builds the report from a history list the caller has already loaded, for example with
        /// LoadPatientProblemDiagnosisHistoryForHCC, instead of taking restrictedVisitUids.
        /// </summary>
        HCCDiseaseReportDto HCCResultReportHistory(ObjectContext objectContext, IEntityObjectList<PatientProblemDiagnosisHistory> ppdhList, 
            Guid patientUid, Guid visitId, Guid userId, DateTime asOfDate, bool showHccModelCat);

        /// <summary>
        /// Takes a single ICD-10 code string for the patient and returns its value as a double.
        /// </summary>
        double HCCDiseaseValueForDisease(ObjectContext objectContext, 
            Guid patientUid, string icd10);

        /// <summary>
        /// Suspected conditions are added from IMO term DTOs and denied with a reason DTO; both
        /// calls return a bool.
        /// </summary>
        bool AddSuspected(
            ObjectContext objectContext, Guid patientId, Guid userId, System.Collections.Generic.IList<AppService.Core.Models.IMO.ImoProblem.Results.ImoTermDto> imoTermDtos);

        bool DenySuspected(
            ObjectContext objectContext, Guid patientId, Guid userId, HCCSuspectedDeniedReasonDto deniedReasonDto);
    }
}
