/*
 * Paging request extended with a sort field and sort order, both given as strings.
 */
namespace Dralerex.Prescribe.Models.ServiceContracts
{
    public class SortedSearchRequest : SearchRequest
    {
        public string SortBy { get; set; }

        public string SortOrder { get; set; }
    }
}
