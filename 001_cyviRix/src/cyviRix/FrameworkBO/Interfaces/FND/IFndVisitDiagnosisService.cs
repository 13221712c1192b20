/*
 * Visit diagnosis operations: listing for a visit, saving display order, and deleting by id with
 * the current user.
 */
using AppService.Core.Models.FND.FndVisitDiagnosis;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Context;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.FND
{
    public interface IFndVisitDiagnosisService
    {
        CommandResult<IList<FndVisitDiagnosisDto>> GetVisitDiagnosisList(ObjectContext context, Guid patientId, Guid visitId);
        /// <summary>
        /// Takes a list of diagnosis DTOs and returns a list in a CommandResult.
        /// </summary>
        CommandResult<IList<FndVisitDiagnosisDto>> UpdateVisitDiagnosisDisplayOrder(ObjectContext context, IList<FndVisitDiagnosisDto> fndVisitDiagnoses);

        CommandResult<bool> DeleteVisitDiagnosis(ObjectContext objectContext, CurrentUserDto user, Guid visitDiagnosisId);
    }
}
