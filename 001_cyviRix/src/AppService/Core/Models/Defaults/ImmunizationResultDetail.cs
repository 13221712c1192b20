using System.Collections.Generic;
using cyviRix.Prm.BusinessObject;

namespace AppService.Core.Models.Defaults
{
    public class ImmunizationResultDetail
    {
        public string ErrorDescription { get; set; }
        public List<ImmunizationHistory> ImmzHist { get; set; }
        public AppService.Core.Models.FND.History.ImmunizationHistoryDto ImmzHistDto { get; set; }
        public bool Success { get; set; }
    }
}
