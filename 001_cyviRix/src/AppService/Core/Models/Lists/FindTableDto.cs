/*
 * Find table with its folder, title, string ID and item list, which defaults to null.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.Lists
{
    public class FindTableDto
    {
        public string FindTableFolder { get; set; }
        public List<FindTableItemDto> FindTableItems { get; set; }
        public string Id { get; set; }
        public string Title { get; set; }
    }
}
