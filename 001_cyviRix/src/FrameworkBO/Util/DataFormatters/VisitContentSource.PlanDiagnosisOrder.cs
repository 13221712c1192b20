/*
 * Resolves a visit plan diagnosis's display order, borrowing it from a matching plan tab diagnosis
 * when its own order is zero.
 */
using System.Collections.Generic;
using FrameworkBO;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Services.Plan.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FrameworkBO.Util.DataFormatters
{
    public partial class VisitContentSource : ContentSourceBase
    {
        private int GetDisplayOrderForVisitPlanDiagnosis(VisitPlanDiagnosis vpd,
            List<PlanTabDiagnosis> plans)
        {
            // Zero means unset; a null plans list also returns it unchanged.
            if (vpd.DisplayOrder != 0 || plans == null)
            {
                return vpd.DisplayOrder;
            }

            // Takes the first non-history plan whose Uid matches.
            var matchingSubHeadingOrder = plans.Find(p => !p.FromHistory && p.Uid == vpd.VisitDiagnosisUid);
            return matchingSubHeadingOrder != null ? matchingSubHeadingOrder.DisplayOrder : vpd.DisplayOrder;
        }
    }
}
