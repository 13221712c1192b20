/*
 * LoadHCCDiseaseConfiguration is the only member taking an ObjectContext, while
 * CalculateDiseaseHCC and the rule, model and category lookups take none, so configuration must be
 * loaded before they are used. The HCCDiseaseResult and DiseaseHCCTotal properties expose results
 * without arguments.
 */
using AppService.Core.Models.HCCDisease;
using cyviRix.FrameworkBO.HCCDisease;
using Neo.Core;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IHCCDiseaseCalculator
    {
        AppService.Core.Models.HCCDisease.HCCDiseaseResult HCCDiseaseResult { get; }
        double DiseaseHCCTotal { get; }

        void LoadHCCDiseaseConfiguration(ObjectContext objectContext);
        HCCDiseaseResult CalculateDiseaseHCC(List<HCC_Dto> dxList, int year);
        Rule FindRule(string category);
        string HCCModelDescription(int hccModelCat);
        string GetCategoryName(int hccModelCat, string defaultName);
    }
}
