/*
 * Provider find control. It narrows the base search by the inactive flag, sorts by last name, and
 * builds its own fetch specification that joins UserPRM on PersonUid. CreateSearchFetchSpec sets
 * the row limit, then takes the qualifier and sort order from the two overrides and attaches the
 * join.
 */
using System;
using AppService.Core.Models.FindControl;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.FindControl
{
    public class FindControlInternalProvidersService : FindControlBaseService
    {
        public FindControlInternalProvidersService(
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

            // The check is exact equality: ShowInactive false returns only active providers, and
            // true returns only inactive ones.
            dq.AppendCondition("Inactive", DynamicQualifier.ComparisonType.Equals, searchDto.ShowInactive);

            return dq;
        }

        protected override PropertyComparer[] SortOrders(FindControlColumnsConfigDto cols)
        {
            // provider list is default sorted by LastName
            return new[]
            {
                new PropertyComparer("LastName", SortDirection.Ascending),
            };
        }

        protected override FetchSpecification CreateSearchFetchSpec(
            ListFindControlBehavior find,
            ObjectFactory factory,
            bool isRequiredSearch,
            FindControlColumnsConfigDto cols,
            FindControlSearchDto searchDto
            )
        {
            var fs = new FetchSpecification(factory.EntityMap);
 
            // One row beyond the limit is fetched; for example, MaxRows 50 gives a FetchLimit of
            // 51. A MaxRows of zero or less sets no limit.
            if (find.MaxRows > 0)
                fs.FetchLimit = find.MaxRows + 1;

            if (searchDto.MaxRowsOverride.HasValue)
            {
                if (searchDto.MaxRowsOverride.Value > 0)
                    fs.FetchLimit = searchDto.MaxRowsOverride.Value + 1;
            }

            // construct the qualifier string
            var dq = CreateSearchQualifier(find, isRequiredSearch, cols, searchDto, factory.EntityMap);

            var join = Qualifier.Format("ViewProvider.PersonUid = UserPRM.PersonUid");

            fs.Qualifier = dq.Qualifer;
            fs.SortOrderings = SortOrders(cols);
            fs.Joins = new[]
            {
                new FetchSpecification.FetchSpecificationJoin( "UserPRM", join, false )
            };

            return fs;
        }
    }
}
