/*
 * Narrows the base find-control search for history groups. The base class builds the qualifier
 * from the behavior, columns and search input, and this service then appends fixed conditions to
 * it on every search. No state is held beyond what the base constructor stores.
 */
using AppService.Core.Models.FindControl;
using AppService.Frameworks.Core.Mappers;
using cyviRix.Prm.BusinessObject;
using Neo.Core.Qualifiers;

namespace cyviRix.FrameworkBO.FindControl
{
    public class FindControlFNDHistoryGroupService : FindControlBaseService
    {
        public FindControlFNDHistoryGroupService(ListFindControlBehavior findControlBehavior, 
            IAutoTypeMapper<ListFindControlBehavior, FindControlUIBehaviorDto> uiBehaviorMapper) 
            : base(findControlBehavior, uiBehaviorMapper) { }

        protected override DynamicQualifier CreateSearchQualifier(ListFindControlBehavior find, bool isRequiredSearch, FindControlColumnsConfigDto cols, FindControlSearchDto searchDto)
        {
            var searchQualifier = base.CreateSearchQualifier(find, isRequiredSearch, cols, searchDto);

            // Runs after the base qualifier is complete, so these conditions are added on top of
            // whatever search text and parameters the base produced.
            AppendFNDHistoryGroupSearchParameters(searchQualifier);

            return searchQualifier;
        }

        protected void AppendFNDHistoryGroupSearchParameters(DynamicQualifier dq)
        {
            // Keeps only active groups, then excludes seven system history groups one at a time;
            // adding or removing a system group means adding or removing a NotEqual line here.
            dq.AppendCondition(HistoryGroup.ColumnNames.Inactive, DynamicQualifier.ComparisonType.Equal, false);
            dq.AppendCondition(HistoryGroup.ColumnNames.HistoryGroupUid, DynamicQualifier.ComparisonType.NotEqual, SystemGuid.HistoryGroupAddressHistory);
            dq.AppendCondition(HistoryGroup.ColumnNames.HistoryGroupUid, DynamicQualifier.ComparisonType.NotEqual, SystemGuid.HistoryGroupDrugAllergy);
            dq.AppendCondition(HistoryGroup.ColumnNames.HistoryGroupUid, DynamicQualifier.ComparisonType.NotEqual, SystemGuid.HistoryGroupEnvironmentAllergy);
            dq.AppendCondition(HistoryGroup.ColumnNames.HistoryGroupUid, DynamicQualifier.ComparisonType.NotEqual, SystemGuid.HistoryGroupFoodAllergy);
            dq.AppendCondition(HistoryGroup.ColumnNames.HistoryGroupUid, DynamicQualifier.ComparisonType.NotEqual, SystemGuid.HistoryGroupProblemDiagnosis);
            dq.AppendCondition(HistoryGroup.ColumnNames.HistoryGroupUid, DynamicQualifier.ComparisonType.NotEqual, SystemGuid.HistoryGroupObservationHistory);
            dq.AppendCondition(HistoryGroup.ColumnNames.HistoryGroupUid, DynamicQualifier.ComparisonType.NotEqual, SystemGuid.HistoryGroupMedicationHistory);
        }
    }
}
