/*
 * Changes how additional search parameters become conditions. Several values for the same column
 * are matched with OR, while different columns are combined with AND. Each value's condition is
 * typed by trying to parse it, and values that parse as no type become prefix matches. The rest of
 * the qualifier is built by the base class.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Neo.Core;
using PrmBO = cyviRix.Prm.BusinessObject;
using Neo.Core.Qualifiers;
using AppService.Core.Models.FindControl;


using AppService.Frameworks.Core.Mappers;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.FindControl
{

    public class FindControlFilterByMultipleValuesService : FindControlBaseService
    {
        public FindControlFilterByMultipleValuesService(ListFindControlBehavior findControlBehavior, IAutoTypeMapper<ListFindControlBehavior, FindControlUIBehaviorDto> uiBehaviorMapper)
         : base(findControlBehavior, uiBehaviorMapper)
        {
        }

        protected override DynamicQualifier CreateSearchQualifier(ListFindControlBehavior find, bool isRequiredSearch, FindControlColumnsConfigDto cols, FindControlSearchDto searchDto)
        {
            var fcSearch = new FindControlSearchDto();
            fcSearch.SearchText = searchDto.SearchText;
            fcSearch.Prepopulate = searchDto.Prepopulate;
            fcSearch.RequiredSearchParameters = searchDto.RequiredSearchParameters;

            var searchQualifier = base.CreateSearchQualifier(find, isRequiredSearch, cols, searchDto);

            return searchQualifier;
        }

        protected override void AppendAdditioalSearchParameters(DynamicQualifier qualifier, IList<FindControlSearchParameterItemDto> additionalSearchParameters, FindControlColumnsConfigDto cols)
        {

            // Grouping by ColumnName gives one OR group per column, e.g. Status=1, Status=2,
            // Name=Sm gives (Status = 1 OR Status = 2) AND (Name LIKE 'Sm%').
            var groupedSearchParams = additionalSearchParameters.GroupBy(param => param.ColumnName);

            qualifier.BeginGroupCondition(DynamicQualifier.ConjunctorType.And);
            foreach (var param in groupedSearchParams)
            {
                // A group is opened and closed for each column, even if every value in it is
                // skipped below.
                qualifier.BeginGroupCondition(DynamicQualifier.ConjunctorType.Or);
                foreach (var item in param)
                {
                    // Null or empty values add no condition.
                    if (!string.IsNullOrEmpty(item.Value))
                    {
                        // Only columns present in the configured columns can be searched; a
                        // parameter naming any other column is ignored.
                        foreach (var col in cols.Columns)
                        {
                            if (col.ColumnName == item.ColumnName)
                            {
                                var isValueProcessed = false;
                                // Values are typed in a fixed order: Guid, then bool, then int.
                                // The first successful parse wins, so "true" becomes a bool
                                // equality and "42" an int equality.
                                if (Guid.TryParse(item.Value, out var guid))
                                {
                                    qualifier.AppendCondition(item.ColumnName, DynamicQualifier.ComparisonType.Equal, guid);
                                    isValueProcessed = true;
                                }
                                if(!isValueProcessed && bool.TryParse(item.Value, out var bln))
                                {
                                    qualifier.AppendCondition(item.ColumnName, DynamicQualifier.ComparisonType.Equal, bln);
                                    isValueProcessed = true;
                                }
                                if (!isValueProcessed && int.TryParse(item.Value, out var number))
                                {
                                    qualifier.AppendCondition(item.ColumnName, DynamicQualifier.ComparisonType.Equal, number);
                                    isValueProcessed = true;
                                }

                                if (isValueProcessed)
                                {
                                    break;
                                }

                                // A value that parses as none of the three types is matched as a
                                // prefix, so "Sm" becomes LIKE 'Sm%'.
                                qualifier.AppendCondition(item.ColumnName, DynamicQualifier.ComparisonType.Like, item.Value + "%");
                                // Stops at the first matching column, so a column listed twice in
                                // the configuration cannot add the condition twice.
                                break;
                            }
                        }
                    }
                }
                qualifier.EndGroupCondition();
            }
            qualifier.EndGroupCondition();
        }
    }
}
