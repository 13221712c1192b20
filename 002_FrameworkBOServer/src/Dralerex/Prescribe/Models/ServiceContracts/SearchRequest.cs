/*
 * Optional paging inputs: page size and start index, both nullable.
 */
namespace Dralerex.Prescribe.Models.ServiceContracts
{
    public class SearchRequest
    {
        public int? PageSize { get; set; }

        public int? StartIndex { get; set; }
    }
}
