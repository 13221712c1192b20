namespace AppService.Core.Models.Visits
{
    public enum DetailsTypes
    {
        Action,
        ActionError,
        VisitProcAction,
        VisitProcActionDebug,
        VisitProcAdd,
        VisitProcDelete
    }
}
