/*
 * Search result page that also maps string keys to integer indexes and records a starting index.
 */
using System.Collections.Generic;

namespace Dralerex.Prescribe.Models.ServiceContracts
{
    public class IndexedSearchResult<T> : SearchResult<T>
    {
        public IDictionary<string, int> Indexes { get; set; }

        public int StartingIndex { get; set; }
    }
}
