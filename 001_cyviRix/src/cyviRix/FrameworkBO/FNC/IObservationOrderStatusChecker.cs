using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.FNC
{
    /// <summary>
    /// Questions about an observation (lab) order's state: removable, shipped, cancellable.
    /// </summary>
    public interface IObservationOrderStatusChecker
    {
        bool CanRemove(ObservationOrder objObservationOrder);
        ObservationOrder GetObservationOrderIfNotPerformedLabOrder(Visit visit, VisitProcedure visitProcedure);
        bool HasShipped(ObservationOrder oo);
        bool DoesLabAllowCancelOrders(ObservationOrder oo);
    }
}
