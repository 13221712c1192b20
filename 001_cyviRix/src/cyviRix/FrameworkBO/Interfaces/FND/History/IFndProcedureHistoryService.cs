/*
 * Declares the procedure history contract: a list read, a detail read narrowed by grouping id, an
 * update and a delete. Each is scoped by patient, visit and a caller-supplied list of restricted
 * visits.
 */
using AppService.Core.Models.FND.History;
using AppService.Core.Models.Users;
using AppService.Frameworks.Validation;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.FND.History
{
    public interface IFndProcedureHistoryService
    {
        CommandResult<IList<PatientProcedureHistoryDto>> GetContain(ObjectContext objectContext, Guid patientId, Guid visitId, List<Guid> restrictedVisitUids, Guid historyGroupId);

        CommandResult<IList<PatientProcedureHistoryDto>> GetProcedureHistoryDetail(ObjectContext objectContext, Guid patientId, Guid visitId,
            List<Guid> restrictedVisitUids, Guid historyGroupId, Guid groupingId);

        /// <summary>
        /// The update takes a single DTO, not a list as the family history update does.
        /// </summary>
        CommandResult<bool> UpdateProcedureHistory(ObjectContext objectContext, Guid patientId, Guid visitId, List<Guid> restrictedVisitUids,
            PatientProcedureHistoryDto updateDto);

        /// <summary>
        /// Only the delete takes a CurrentUser; the other members receive no user.
        /// </summary>
        CommandResult<bool> DeleteProcedureHistory(ObjectContext objectContext, Guid patientId, Guid visitId,
            List<Guid> restrictedVisitUids, CurrentUser currentUser, PatientProcedureHistoryDeleteDto deleteDto);
    }
}
