/*
 * Narrows find control searches over history groups by extending the base search qualifier.
 * CreateSearchQualifier builds the base qualifier first and then appends extra conditions, so
 * every search through this service carries them on top of the caller's criteria.
 */
using AppService.Core.Models.FindControl;
using FrameworkBO.Server.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core.Qualifiers;

namespace FrameworkBO.Server.FindControl
{
    public class FindControlFNDHistoryGroupService : FindControlBaseService
    {
        public FindControlFNDHistoryGroupService(FindControlBaseServiceDependencies dependencies) : base(dependencies)
        {
        }

        protected override DynamicQualifier CreateSearchQualifier(ListFindControlBehavior find, bool isRequiredSearch,
            FindControlColumnsConfigDto cols, FindControlSearchDto searchDto,
            Neo.Core.IEntityMap entityMap)
        {
            DynamicQualifier dq = base.CreateSearchQualifier(find, isRequiredSearch, cols, searchDto, entityMap);
            AppendFNDHistoryGroupSearchParameters(dq);
            return dq;
        }

        /// <summary>
        /// Appends a condition that Inactive is false and eight NotEqual conditions on
        /// HistoryGroupUid, one for each listed system history group uid.
        /// </summary>
        protected void AppendFNDHistoryGroupSearchParameters(DynamicQualifier dq)
        {
            dq.AppendCondition("Inactive", DynamicQualifier.ComparisonType.Equal, false);

            dq.AppendCondition("HistoryGroupUid", DynamicQualifier.ComparisonType.NotEqual, SystemGuid.HistoryGroupAddressHistory);
            dq.AppendCondition("HistoryGroupUid", DynamicQualifier.ComparisonType.NotEqual, SystemGuid.HistoryGroupDrugAllergy);
            dq.AppendCondition("HistoryGroupUid", DynamicQualifier.ComparisonType.NotEqual, SystemGuid.HistoryGroupEnvironmentAllergy);
            dq.AppendCondition("HistoryGroupUid", DynamicQualifier.ComparisonType.NotEqual, SystemGuid.HistoryGroupFoodAllergy);
            dq.AppendCondition("HistoryGroupUid", DynamicQualifier.ComparisonType.NotEqual, SystemGuid.HistoryGroupProblemDiagnosis);
            dq.AppendCondition("HistoryGroupUid", DynamicQualifier.ComparisonType.NotEqual, SystemGuid.HistoryGroupObservationHistory);
            dq.AppendCondition("HistoryGroupUid", DynamicQualifier.ComparisonType.NotEqual, SystemGuid.HistoryGroupMedicationHistory);
            dq.AppendCondition("HistoryGroupUid", DynamicQualifier.ComparisonType.NotEqual, SystemGuid.HistoryGroupFamilyHistory);
        }
    }
}
