/*
 * Provider find control for prescriptions. When the caller passes CanSignRx = "1" as an additional
 * search parameter, it adds IsEmrProvider and CanSignRx conditions on the business object. Results
 * are sorted by last name.
 */
using System.Linq;
using Neo.Core;
using Neo.Core.Qualifiers;
using cyviRix.Prm.BusinessObject;
using AppService.Core.Models.FindControl;

namespace FrameworkBO.Server.FindControl
{
    public class FindControlRxProviderService : FindControlBaseService
    {
        public FindControlRxProviderService(
			FindControlBaseServiceDependencies dependencies
        ) : base(dependencies)
        {
        }

        protected override DynamicQualifier CreateSearchQualifier(
            ListFindControlBehavior find,
            bool isRequiredSearch,
            FindControlColumnsConfigDto cols,
            FindControlSearchDto searchDto,
            IEntityMap entityMap
        )
        {
            var dq = base.CreateSearchQualifier(find, isRequiredSearch, cols, searchDto, entityMap);

            // A null parameter set skips the filter. A match needs the exact string "1", so values
            // such as "true" or "0" add nothing.
            var canSignRx = searchDto.AdditionalSearchParameters?.AdditionalSearchParameters.FirstOrDefault(x =>
                x.ColumnName == "CanSignRx" && x.Value == "1");

            if (canSignRx != null)
            {
                dq.AppendCondition(
                    "BusinessObject.IsEmrProvider",
                    DynamicQualifier.ComparisonType.Equals,
                    true
                );

                dq.AppendCondition(
                    "BusinessObject.CanSignRx",
                    DynamicQualifier.ComparisonType.Equals,
                    true
                );
            }
	        
            return dq;
        }

        protected override PropertyComparer[] SortOrders(FindControlColumnsConfigDto cols)
        {
            // default sorted by LastName
            return new[]
            {
                new PropertyComparer("LastName", SortDirection.Ascending),
            };
        }
    }
}
