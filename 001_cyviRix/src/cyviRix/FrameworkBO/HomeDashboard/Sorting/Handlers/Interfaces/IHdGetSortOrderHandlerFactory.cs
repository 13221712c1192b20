/*
 * Declares a factory that picks an IHdGetSortOrderHandler for a given HdSortTypes value.
 */
using AppService.Core.Models.HomeDashboard.Sorting;

namespace cyviRix.FrameworkBO.HomeDashboard.Sorting.Handlers.Interfaces
{
    public interface IHdGetSortOrderHandlerFactory
    {
        IHdGetSortOrderHandler Create(HdSortTypes SortType);
    }
}
