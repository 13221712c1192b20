/*
 * Limits history configuration searches to records with a published version. Before handing off to
 * the base implementation, it adds a HasPublishedVersion = "1" search parameter. If the caller
 * already supplied any parameter for that column, the caller's value, such as "0" or a negated
 * one, is used unchanged. The parameter is added to the caller's own DTO list.
 */
using System.Linq;
using AppService.Core.Models.FindControl;
using FrameworkBO.Server.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core.Qualifiers;

namespace FrameworkBO.Server.FindControl
{
    public class FindControlHistoryConfigurationService : FindControlBaseService
    {
        public FindControlHistoryConfigurationService(FindControlBaseServiceDependencies dependencies) : base(dependencies)
        {
        }

        protected override void AppendAdditionalSearchParameters(ListFindControlBehavior find, DynamicQualifier qualifier,
            FindControlAdditionalSearchParametersDto additionalSearchParameters,
            FindControlColumnsConfigDto cols)
        {
            if (additionalSearchParameters.AdditionalSearchParameters.All(x => x.ColumnName != "HasPublishedVersion"))
            {
                additionalSearchParameters.AdditionalSearchParameters.Add(new FindControlSearchParameterItemDto
                {
                    ColumnName = "HasPublishedVersion",
                    Negate = false,
                    Value = "1"
                });
            }
            base.AppendAdditionalSearchParameters(find, qualifier, additionalSearchParameters, cols);
        }
    }
}
