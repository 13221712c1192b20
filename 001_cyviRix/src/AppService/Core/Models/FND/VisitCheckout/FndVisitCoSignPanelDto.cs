/*
 * Co-sign panel state: whether co-signature is mandatory, an optional provider id, and the co-sign
 * options.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.FND.VisitCheckout
{
    public class FndVisitCoSignPanelDto
    {
        public bool MandatoryCosignature { get; set; }
        public Guid? ProviderId { get; set; }
        public List<FndVisitCoSignDto> VisitCoSign { get; set; }
    }
}
