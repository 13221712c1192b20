/*
 * Builds the fetch specification for an internal provider find. It takes the base search qualifier
 * and narrows it by an optional Inactive parameter. Results are sorted by last name and joined to
 * UserPRM on PersonUid. CreateSearchFetchSpec calls the overridden CreateSearchQualifier and
 * SortOrders to assemble the final specification.
 */
using cyviRix.Prm.BusinessObject;
using AppService.Core.Models.FindControl;
using Neo.Core;
using Neo.Core.Qualifiers;
using System.Linq;
using AppService.Frameworks.Core.Mappers;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories;
using AppService.Core.Models;
using cyviRix.Framework.Util;

namespace cyviRix.FrameworkBO.FindControl
{
    /// <summary>
    /// Service to handle the selection of internal physician providers based on users delegation 
    /// permissions into the dbo.Provider view
    /// </summary>
    public class FindControlInternalProvidersService : FindControlBaseService
    {
        private readonly IDelegateSecurityService _delegateSecurityService;

        public FindControlInternalProvidersService(ListFindControlBehavior findControlBehavior, IAutoTypeMapper<ListFindControlBehavior, FindControlUIBehaviorDto> uiBehaviorMapper, IDelegateSecurityService delegateSecurityService)
            : base(findControlBehavior, uiBehaviorMapper)
        {
            _delegateSecurityService = delegateSecurityService;
        }

        protected override Neo.Core.Qualifiers.DynamicQualifier CreateSearchQualifier(ListFindControlBehavior find, bool isRequiredSearch, FindControlColumnsConfigDto cols, FindControlSearchDto searchDto)
        {
            var qua = base.CreateSearchQualifier(find, isRequiredSearch, cols, searchDto);
            // Only the first additional parameter named Inactive is used, and its absence leaves
            // the base qualifier unchanged.
            var inactive = searchDto.AdditionalSearchParameters.AdditionalSearchParameters.FirstOrDefault(x => x.ColumnName == "Inactive");
            if (inactive != null)
            {
                // Only "0" means active. Any other value, such as "1" or an empty string, filters
                // for inactive rows.
                var inactiveFlag = (inactive.Value == "0" ? false : true);
                qua.AppendCondition("Inactive", DynamicQualifier.ComparisonType.EqualTo, inactiveFlag);
            }
            return qua;
        }

        /// <summary>
        /// The column configuration is ignored, and providers always sort by LastName ascending.
        /// </summary>
        protected override PropertyComparer[] SortOrders(FindControlColumnsConfigDto cols)
        {
            var sortOrders = new[]
            {
                new PropertyComparer("LastName", SortDirection.Ascending)
            };

            return sortOrders;
        }

        protected override FetchSpecification CreateSearchFetchSpec(ListFindControlBehavior find, Neo.Framework.ObjectFactory factory, bool isRequiredSearch, FindControlColumnsConfigDto cols, FindControlSearchDto searchDto)
        {
            var fs = new FetchSpecification(factory.EntityMap);

            if (find.MaxRows > 0)
            {
                // One row beyond the limit is requested, e.g. MaxRows 50 gives a fetch limit of
                // 51. A limit of zero or less leaves FetchLimit unset.
                fs.FetchLimit = find.MaxRows + 1;
            }
            if (searchDto.MaxRowsOverride.HasValue)
            {
                if (searchDto.MaxRowsOverride.Value > 0)
                {
                    // A positive override replaces the behavior's limit, e.g. an override of 10
                    // gives 11 even when MaxRows is 50.
                    fs.FetchLimit = searchDto.MaxRowsOverride.Value + 1;
                }
            }

            var conditions = CreateSearchQualifier(find, isRequiredSearch, cols, searchDto);
            // Rows are joined to UserPRM on PersonUid, so the match depends on a provider's person
            // having a user record.
            var join = Qualifier.Format("ViewProvider.PersonUid = UserPRM.PersonUid");

            // The qualifier, the sort order and the join are all set on the same specification
            // that carries the fetch limit.
            fs.Qualifier = conditions.Qualifer;
            fs.SortOrderings = SortOrders(cols);
            fs.Joins = new[] { new FetchSpecification.FetchSpecificationJoin("UserPRM", join, false) };

            return fs;
        }
    }
}
