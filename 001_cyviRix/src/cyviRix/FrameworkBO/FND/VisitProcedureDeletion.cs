using AppService.Core.Models.VisitProcedures;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.FND
{
    /// <summary>
    /// Removes a visit procedure through the visit procedure service; null when the procedure is not the visit's.
    /// </summary>
    public class VisitProcedureDeletion : IVisitProcedureDeletion
    {
        private readonly IVisitProcedureService _visitProcedureService;

        public VisitProcedureDeletion(IVisitProcedureService visitProcedureService)
        {
            _visitProcedureService = visitProcedureService;
        }

        public DeletedVisitProcedure DeleteVisitProcedure(ObjectContext objectContext, CurrentUserDto currentUser, Visit visit, VisitProcedure visitProcedure, VisitProcedureDeleteRequestDto requestDto)
        {
            return _visitProcedureService.DeleteVisitProcedure(objectContext, currentUser, visit, visitProcedure, requestDto).deletedVisitProcedure;
        }
    }
}
