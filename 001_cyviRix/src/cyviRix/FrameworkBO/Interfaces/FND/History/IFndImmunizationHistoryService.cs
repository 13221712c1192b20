/*
 * Declares the immunization history contract. It covers reading a vaccine card, either full or
 * incomplete, saving and deleting history records, vaccine lookups by procedure or by vaccine
 * type, and a check on whether an immunization may be removed.
 */
using AppService.Core.Models.FND.History;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using cyviRix.Framework.Reporting;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.FND.History
{
    public interface IFndImmunizationHistoryService
    {
        CommandResult<VaccineCardDto> GetImmunizationHistory(ObjectContext objectContext, Guid patientId, Guid visitId,
            int maxPediatricAge, Guid? pediatricVaccAdminId, Guid? adultVaccAdminId);

        /// <summary>
        /// visitId is nullable here and in the delete, so callers can make these calls without a
        /// visit. The caller also supplies restrictedVisits and isHistorical.
        /// </summary>
        CommandResult<UpdateImmunizationHistoryResponseDto> UpdateImmunizationHistory(ObjectContext objectContext, Guid patientId, Guid? visitId, CurrentUserDto userDto,
            ImmunizationHistoryDto[] updateDtos, List<Guid> restrictedVisits, bool isHistorical);

        CommandResult<bool> DeleteImmunizationHistory(ObjectContext objContext, Guid patientId, Guid? visitId, CurrentUserDto userDto, ImmunizationHistoryDeleteDto deleteDto);

        CommandResult<ProcedureTypeofVaccineDto> GetProcedureTypeofVaccines(ObjectContext objectContext, Guid procedureId);

        CommandResult<List<Guid>> GetVaccines(ObjectContext objContext, Guid typeofVaccineId);

        CommandResult<VaccineCardDto> GetIncompleteImmunizationHistory(ObjectContext objectContext, Guid patientId, Guid visitId,
            int maxPediatricAge, Guid? pediatricVaccAdminId, Guid? adultVaccAdminId);
        /// <summary>
        /// This member returns a plain bool instead of a CommandResult. The explanation comes back
        /// through the failureMsg out parameter.
        /// </summary>
        bool CanRemoveImmunization(ObjectContext context, Guid immunizationHistoryId, Guid? currentVisitId, out string failureMsg);
    }
}
