/*
 * Deletes one procedure from a visit for the current user according to a delete request, returning
 * a DeletedVisitProcedure directly rather than a CommandResult.
 */
using cyviRix.FrameworkBO.FNC;
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using AppService.Core.Models.VisitProcedures;
using AppService.Frameworks.Validation;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IVisitProcedureDeletion
    {
        DeletedVisitProcedure DeleteVisitProcedure(
            ObjectContext objectContext,
            CurrentUserDto currentUser,
            Visit visit,
            VisitProcedure visitProcedure,
            VisitProcedureDeleteRequestDto requestDto);
    }
}
