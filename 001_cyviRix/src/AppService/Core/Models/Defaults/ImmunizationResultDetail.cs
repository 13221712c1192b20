/*
 * Reports the outcome of an immunization operation: a success flag, an error description, and the
 * history both as a list of business objects and as one DTO.
 */
using System.Collections.Generic;
using AppService.Core.Models.FND.History;
using cyviRix.Prm.BusinessObject;

namespace AppService.Core.Models.Defaults
{
    public class ImmunizationResultDetail
    {
        public string ErrorDescription { get; set; }
        public List<ImmunizationHistory> ImmzHist { get; set; }
        public ImmunizationHistoryDto ImmzHistDto { get; set; }
        public bool Success { get; set; }
    }
}
