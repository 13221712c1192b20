/*
 * Declares a factory that picks an IHdGetSortListHandler for a given HdSortTypes value.
 */
using AppService.Core.Models.HomeDashboard.Sorting;

namespace cyviRix.FrameworkBO.HomeDashboard.Sorting.Handlers.Interfaces
{
    public interface IHdGetSortListHandlerFactory
    {
        IHdGetSortListHandler Create(HdSortTypes SortType);
    }
}
