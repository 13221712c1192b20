using Neo.Core;

namespace FrameworkBO.EventDrivenData.Interfaces
{
    /// <summary>A data-change filter of an API client: its values, and whether a change event passes it.</summary>
    public interface IEDDFilter<T>
    {
        T GetFilterValues();
        bool IsDataEventApplyToFilter(EDDChangeEventDetails eventDetails, ObjectContext objContext = null);
    }
}
