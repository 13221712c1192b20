/*
 * Supplies waiting-list sort orderings by delegating to the shared sort service, and turns an
 * array of property comparers into a comma-separated ORDER BY style string. Priority and
 * StartDateTime are wrapped in COALESCE with named parameters, so a query that uses the string
 * must bind @nNullPriority and @dtNullStartDateTime.
 */
using System.Text;
using System.Threading.Tasks;
using AppService.Core.Models.HomeDashboard.Sorting;
using cyviRix.FrameworkBO.Interfaces.HomeDashboard.Sorting;
using cyviRix.FrameworkBO.Interfaces.HomeDashboard.WaitingList;
using Neo.Core;

namespace cyviRix.FrameworkBO.HomeDashboard.WaitingList
{
    public class HdWaitingListSortOrderService : IHdWaitingListSortOrderService
    {
        public readonly IHdSortService _hdSortService;

        public HdWaitingListSortOrderService(
            IHdSortService hdSortService)
        {
            _hdSortService = hdSortService;
        }

        public Task<PropertyComparer[]> GetSortOrderingsAsync(ObjectContext objectContext, HdSortOrderings requestedSortOrderings = null)
        {
            return _hdSortService.GetSortingOptionsAsync(objectContext, HdSortTypes.WaitingList, requestedSortOrderings);
        }

        public string SortOrderingsToString(PropertyComparer[] SortOrderings)
        {
            // Null input yields null, while an empty array yields an empty string.
            if (SortOrderings == null) { return null; }

            StringBuilder requestedSortingStringBuilder = new StringBuilder();
            foreach (var requestedSortOrder in SortOrderings)
            {
                // A comma goes before every entry but the first; for example, Priority ascending
                // then Name descending gives "COALESCE (Priority, @nNullPriority) ASC,Name DESC".
                if (requestedSortingStringBuilder.Length > 0)
                {
                    requestedSortingStringBuilder.Append(",");
                }

                string sortOrderName = GetSortOrderNameFromProperty(requestedSortOrder.Property);
                // Any direction other than Ascending is written as DESC.
                requestedSortingStringBuilder.Append(sortOrderName + (requestedSortOrder.SortDirection == SortDirection.Ascending ? " ASC" : " DESC"));

            }
            return requestedSortingStringBuilder.ToString();
        }


        private string GetSortOrderNameFromProperty(string property)
        {
            string sortOrder = property;
            // Only these two names are rewritten, so their null values sort as the bound parameter
            // value; any other property is returned unchanged.
            switch (property)
            {
                case "Priority":
                    sortOrder = $"COALESCE ({property}, @nNullPriority)";
                    break;
                case "StartDateTime":
                    sortOrder = $"COALESCE ({property}, @dtNullStartDateTime)";
                    break;
            }
            return sortOrder;
        }
    }
}
