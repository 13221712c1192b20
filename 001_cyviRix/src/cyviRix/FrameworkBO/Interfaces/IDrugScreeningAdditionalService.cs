using AppService.Core.Models.Medication;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// This is an informal service that obtains additional information needed for drug screening. It does not do the actual drug screening.
    /// </summary>
    public interface IDrugScreeningAdditionalService
    {
        /// <summary>
        /// The Guid overload takes ids for visit and diagnosis; the other overload takes already
        /// loaded Visit and VisitDiagnosis.
        /// </summary>
        CommandResult<DrugScreeningResultDto> GetMedicalConditionScreeningResultFromVisitDiagnosis(
            ObjectContext objectContext, CurrentUserDto user, Guid patientId, Guid visitId, Guid visitDiagnosisId);

        CommandResult<DrugScreeningResultDto> GetMedicalConditionScreeningResultFromVisitDiagnosis(
            ObjectContext objectContext, CurrentUserDto user, Visit visit, VisitDiagnosis visitDiagnosis);

        /// <summary>
        /// Screens drugs against one allergy history item for the visit and returns the result
        /// wrapped as a CommandResult.
        /// </summary>
        CommandResult<DrugScreeningResultDto> GetAllergyDrugScreeningResults(
            ObjectContext objectContext, CurrentUserDto user, Visit visit, PatientHistoryDetail allergyItem);
    }
}
