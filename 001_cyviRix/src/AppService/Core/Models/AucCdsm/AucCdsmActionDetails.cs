/*
 * Two detail lists, both starting empty, and an error text; HasDetails is a plain property, not
 * derived from the lists.
 */
using System.Collections.Generic;
namespace AppService.Core.Models.AucCdsm
{
    public class AucCdsmActionDetails
    {
        public List<AucCdsmActionDetail> DebugDetails { get; set; } = new List<AucCdsmActionDetail>();
        public List<AucCdsmActionDetail> Details { get; set; } = new List<AucCdsmActionDetail>();
        public string Error { get; set; }
        public bool HasDetails { get; set; }
    }
}
