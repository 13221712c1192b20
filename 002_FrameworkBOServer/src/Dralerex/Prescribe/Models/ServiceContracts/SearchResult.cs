/*
 * One page of items plus a total count.
 */
using System.Collections.Generic;

namespace Dralerex.Prescribe.Models.ServiceContracts
{
    public class SearchResult<T>
    {
        public List<T> Items { get; set; }

        public int TotalCount { get; set; }
    }
}
