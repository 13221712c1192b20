/*
 * One mapping entry that links a map item to a find-table item, with substitution text, a target
 * name and a short display order.
 */
using System;

namespace AppService.Core.Models.FindControl
{
    public class FcMapItemDto
    {
        public short DisplayOrder { get; set; }
        public Guid FindTableToItemUid { get; set; }
        public string MapItemToName { get; set; }
        public Guid MapItemUid { get; set; }
        public string SubstitutionText { get; set; }
    }
}
